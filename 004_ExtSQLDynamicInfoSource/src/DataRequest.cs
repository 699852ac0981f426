using System;
using System.Xml;
using System.Data.Common;
using TitlePluginsInterfaces.DynamicInfoSources;
using System.Windows.Forms;

namespace ExtSQLDynamicInfoSource
{
/// <summary>
/// Базовый класс для тип запросов к БД
/// Те типы запросов, которые читаются и записываются в файл настроек
/// </summary>
    class DataRequest
    {
        // имена флагов, участвующих в формировании имен выходных данных
        static private readonly string s_rowNumber = "{row_number}";
        static private readonly string s_columnName = "{column_name}";
        static private readonly string s_columnNumber = "{column_number}";
        private string _format;
        private bool _useColumnNumber = false;
        private bool _useColumnName = false;
        private bool _useRowNumber = false;

        /// <summary>
        /// Необходимо ли обновлять имя выхода, содержащее номер столбца
        /// </summary>
        public bool UseColumnNumber => _useColumnNumber;

        /// <summary>
        /// Формат имен выходных данных
        /// </summary>
        public string Format
        {
            get => _format;
            set
            {
                _format = value;
                UpdateFormat();
            }
        }

        /// <summary>
        /// Обновляет выходные данные при изменении формата имен
        /// </summary>
        private void UpdateFormat()
        {
            // Flags are recomputed on every assignment, so each placeholder is substituted only
            // when the current format contains it. A null format would throw here, but
            // GetAttribute returns "" for a missing attribute.
            _useColumnNumber = (_format.IndexOf(s_columnNumber) >= 0);
            _useColumnName = (_format.IndexOf(s_columnName) >= 0);
            _useRowNumber = (_format.IndexOf(s_rowNumber) >= 0);
        }

        // имена атрибутов в файле настроек
        static protected readonly string s_attrFormat = "out";
        static protected readonly string s_attrName = "name";
        static protected readonly string s_attrNumber = "number";
        static protected readonly string s_attrColumnName = "column_name";
        static protected readonly string s_attrColumnNumber = "column_number";
        static protected readonly string s_attrRowNumber = "row_number";

        /// <summary>
        /// Базовая загрузка атрибутов запроса из файла настроек
        /// </summary>
        protected void Load(XmlElement element)
        {
            // An empty format is reported but still stored; IsValid then rejects the request, so
            // the caller drops it.
            Format = element.GetAttribute(s_attrFormat);
            if ( "" == Format )
            {
                MessageBox.Show("Any XML tag with data description must have attribute '" + s_attrFormat + "' !!!",
                    "SQL Config ERROR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Обновление результата работы запроса
        /// Формирует вывод данных при наличии флагов
        /// </summary>
        /// <param name="value">Значение</param>
        /// <param name="row_number">Номер строки таблицы из БД</param>
        /// <param name="column_number">Номер столбца таблицы из БД</param>
        /// <param name="column_name">Имя столбца таблицы из БД</param>
        /// <param name="info">Выходная коллекция данных</param>
        /// <param name="update">Информировать внешний обработчик при изменении данных?</param>
        public void UpdateValue(string value, int row_number, int column_number, string column_name, GameRuntimeInfo info, bool update)
        {
            // Example: format "score_{row_number}_{column_name}" with row 2 and column "Goals"
            // gives the key "score_2_Goals". Each row and column therefore publishes under its own
            // name only if the format contains the matching placeholder; otherwise the cells
            // overwrite one key.
            var out_key = Format;
            if ( _useColumnNumber )
            {
                // Column numbers are 1-based here, because the callers pass the reader index plus
                // one.
                out_key = out_key.Replace(s_columnNumber, column_number.ToString());
            }
            if ( _useColumnName )
            {
                out_key = out_key.Replace(s_columnName, column_name);
            }
            if ( _useRowNumber )
            {
                out_key = out_key.Replace(s_rowNumber, row_number.ToString());
            }
            // The key is passed on whether or not any placeholder was found, so a format without
            // placeholders always writes to the same single key.
            info.UpdateInfo(out_key, value, update);
        }

        /// <summary>
        /// Можно ли считать запрос загруженным корректно ?
        /// </summary>
        public virtual bool IsValid()
        {
            // Only the format is checked here; derived requests add their own column or row checks
            // on top.
            return ( Format != "" );
        }

        /// <summary>
        /// Виртуальный метод - должен быть перегружен производным классом
        /// </summary>
        /// <param name="reader">Вся строка таблицы из БД</param>
        /// <param name="nCnt">Число столбцов в строке</param>
        /// <param name="names">Имена столбцов</param>
        /// <param name="info">Выходная коллекция данных</param>
        /// <param name="update">Информировать внешний обработчик при изменении данных?</param>
        public virtual void UpdateRow(DbDataReader reader, int nRow, int nCnt, string[] names, GameRuntimeInfo info, bool update)
        {
        }
    };
}
