namespace LorriTix
{
    #region public class TableRowDesc
    /// <summary>
    /// Экземпляр класса описывает состояние элемента в выпадающем списке команд.
    /// </summary>
    public class TableRowDesc
    {
        /// <summary>
        /// Номер в команде
        /// </summary>
        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }
        /// <summary>
        /// Имя игрока/описания питательной зоны, например Team11 (команда1) или Team12 (команда2)
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Первичный ключ строки
        /// </summary>
        public int PrimaryKey
        {
            get { return _primaryKey; }
            set { _primaryKey = value; }
        }
        // PRIVATE /////////////////////////////////////////////////////////////////////////////////////////
        private int _number = 10;// Стандартно - минимальное значение номера игрока
        private string _name = string.Empty;
        /// <summary>
        /// -1 marks a row with no primary key; roster rows get their key through the constructors.
        /// </summary>
        private int _primaryKey = -1;

        // PUBLIC //////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Конструктор. Экземпляр класса создается при загрузке XML-файла, где описаны
        /// имена Team11 и Team12 для команд, и непосредственно при загрузке состава команд.
        /// Aтрибут pK задается только для команд состава
        /// </summary>
        public TableRowDesc(string name, int pk)
        {
            // Number is left at its default, so such rows still show "10 " before the name in
            // DisplayMember.
            _primaryKey = pk; _name = name;
        }
        public TableRowDesc(string name, int pk, int number)
        {
            _primaryKey = pk; _name = name; _number = number;
        }
        /// <summary>
        /// Переопределим ToString
        /// </summary>
        /// <returns>Имя игрока в строке</returns>
        public override string ToString()
        {
            // Returns the bare name, without the number, so text built from ToString differs from
            // DisplayMember.
            return _name;
        }
        /// <summary>
        ///  Отображаемое имя в списке команд
        /// </summary>
        public string DisplayMember
        {
            // Number and name joined by one space, e.g. number 7 and name "Team11" give "7
            // Team11"; an empty name leaves "7 " with a trailing space.
            get { return _number.ToString() + " " + _name; }
        }
    }
    #endregion
}
