/*
 * Four query result mappings, each turning database rows into named values. TableManager calls
 * UpdateRow for every row with a 1-based row number, the column count and the column names. Each
 * kind filters what it takes: every cell, one column from each row, every cell of one row, or one
 * cell. Each passes values on to UpdateValue with 1-based column numbers, which fills the name
 * template and stores the result. Load reads the kind's attributes and shows warnings; IsValid
 * decides whether TableManager keeps the request.
 */
using System.Xml;
using System.Data.Common;
using TitlePluginsInterfaces.DynamicInfoSources;
using System.Windows.Forms;

namespace ExtSQLDynamicInfoSource
{
/// <summary>
/// Тип запроса - вся таблица
/// </summary>
    class TableRequest : DataRequest
    {
        // загрузка атрибутов таблицы из файла настроек
        public void Load(XmlElement element)
        {
            // A whole-table request needs only the out attribute read by the base.
            base.Load(element);
        }

        // обновление выходных данных из строки таблице БД
        public override void UpdateRow(DbDataReader reader, int nRow, int nCnt, string[] names, GameRuntimeInfo info, bool update)
        {
            // Every cell of every row is written. Example: format "r{row_number}_{column_name}",
            // row 2 with columns id and name gives keys "r2_id" and "r2_name".
            for ( int i = 0; i < nCnt; i++ )
            {
                var value = reader[i].ToString();
                UpdateValue(value, nRow, i + 1, names[i], info, update);
            }
        }
    };

/// <summary>
/// Тип запроса - один столбец из любой строки таблицы
/// </summary>
    class ColumnRequest : DataRequest
    {
        static readonly string s_tagName = "Column";
        /// <summary>
        /// When a name attribute is given it takes precedence over number.
        /// </summary>
        private bool _useName = true;
        private string _name = "";
        private int _number = 0;

        // загрузка атрибутов таблицы из файла настроек
        public void Load(XmlElement element)
        {
            base.Load(element);

            _name = element.GetAttribute(s_attrName);
            // A missing or non-numeric number becomes 0, meaning not set.
            if ( !int.TryParse(element.GetAttribute(s_attrNumber), out _number) )
                _number = 0;
            _useName = (_name != "");
            // The request is still built after this warning; IsValid then rejects it, so
            // TableManager drops it.
            if ( "" == _name && _number <= 0 )
            {
                MessageBox.Show("XML tag <" + s_tagName + "> must have attribute '" + s_attrName + "' or '" + s_attrNumber + "' !!!",
                    "SQL Config ERROR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Можно ли считать запрос загруженным корректно ?
        /// </summary>
        public override bool IsValid()
        {
            if ( !base.IsValid() )
                return false;
            if ( _name != "" )
                return true;
            if ( _number > 0 )
                return true;
            return false;
        }

        // обновление выходных данных из ответа БД
        public override void UpdateRow(DbDataReader reader, int nRow, int nCnt, string[] names, GameRuntimeInfo info, bool update)
        {
            // No row filter: the chosen column is written once for each row, so a format without
            // {row_number} keeps only the last row's value.
            if ( _useName )
            {
                var value = reader[_name].ToString();
                int column_number = 0;
                // The position is searched only when the format uses {column_number}; otherwise 0
                // is passed and never substituted. An exact string match is used, and 0 remains if
                // no name matches.
                if ( UseColumnNumber )
                {
                    for ( int i = 0; i < nCnt; i++ )
                    {
                        if ( names[i] == _name )
                        {
                            column_number = i + 1;
                            break;
                        }
                    }
                }
                UpdateValue(value, nRow, column_number, _name, info, update);
            }
            else
            {
                // The configured number is 1-based, and it must not exceed the result's column
                // count.
                var value = reader[_number - 1].ToString();
                UpdateValue(value, nRow, _number, names[_number - 1], info, update);
            }
        }
    };

/// <summary>
/// Тип запроса - одна строка таблицы
/// </summary>
    class RowRequest : DataRequest
    {
        static readonly string s_tagName = "Row";
        private int _number = 0;

        // загрузка атрибутов таблицы из файла настроек
        public void Load(XmlElement element)
        {
            base.Load(element);

            // The row number is required and must be positive.
            if ( !int.TryParse(element.GetAttribute(s_attrNumber), out _number) )
                _number = 0;
            if ( _number <= 0 )
            {
                MessageBox.Show("XML tag <" + s_tagName + "> must have attribute '" + s_attrNumber + "' !!!",
                    "SQL Config ERROR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Можно ли считать запрос загруженным корректно ?
        /// </summary>
        public override bool IsValid()
        {
            if ( !base.IsValid() )
                return false;
            if ( _number <= 0 )
                return false;
            return true;
        }

        // обновление выходных данных из строки таблице БД
        public override void UpdateRow(DbDataReader reader, int nRow, int nCnt, string[] names, GameRuntimeInfo info, bool update)
        {
            // Rows are counted from 1, so number 1 is the first row read; if the result has fewer
            // rows, nothing is written.
            if ( nRow != _number )
                return;

            for ( int i = 0; i < nCnt; i++ )
            {
                var value = reader[i].ToString();
                UpdateValue(value, nRow, i + 1, names[i], info, update);
            }
        }
    };

/// <summary>
/// Тип запроса - одно ячейка в указанной строке с указанным столбцом
/// </summary>
    class CellRequest : DataRequest
    {
        static readonly string s_tagName = "Cell";
        private bool _useName = true;
        private string _columnName = "";
        private int _columnNumber = 0;
        private int _rowNumber = 0;

        // загрузка атрибутов/параметров из файла настроек
        public void Load(XmlElement element)
        {
            base.Load(element);

            _columnName = element.GetAttribute(s_attrColumnName);
            if ( !int.TryParse(element.GetAttribute(s_attrColumnNumber), out _columnNumber) )
                _columnNumber = 0;
            if ( !int.TryParse(element.GetAttribute(s_attrRowNumber), out _rowNumber) )
                _rowNumber = 0;
            // Column name takes precedence over column number, as in ColumnRequest.
            _useName = (_columnName != "");
            if ( "" == _columnName && _columnNumber <= 0 )
            {
                MessageBox.Show("XML tag <" + s_tagName + "> must have attribute '" + s_attrColumnName + "' or '" + s_attrColumnNumber + "' !!!",
                    "SQL Config ERROR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Returns early, so a missing row number goes unreported when the column is also
                // missing; IsValid still rejects both cases.
                return;
            }
            if ( _rowNumber <= 0 )
            {
                MessageBox.Show("XML tag <" + s_tagName + "> must have attribute '" + s_attrRowNumber + "' !!!",
                    "SQL Config ERROR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Можно ли считать запрос загруженным корректно ?
        /// </summary>
        public override bool IsValid()
        {
            if ( !base.IsValid() )
                return false;
            if ( _rowNumber <= 0 )
                return false;
            if ( _columnName != "" )
                return true;
            if ( _columnNumber > 0 )
                return true;
            return false;
        }

        // обновление выходных данных из строки таблице БД
        public override void UpdateRow(DbDataReader reader, int nRow, int nCnt, string[] names, GameRuntimeInfo info, bool update)
        {
            // Only the configured row is used; every other row passes through untouched.
            if ( nRow != _rowNumber )
                return;

            if ( _useName )
            {
                var value = reader[_columnName].ToString();
                int column_number = 0;
                if ( UseColumnNumber )
                {
                    for ( int i = 0; i < nCnt; i++ )
                    {
                        if ( names[i] == _columnName )
                        {
                            column_number = i + 1;
                            break;
                        }
                    }
                }
                UpdateValue(value, nRow, column_number, _columnName, info, update);
            }
            else
            {
                // 1-based column number converted to the reader's 0-based index.
                var value = reader[_columnNumber - 1].ToString();
                UpdateValue(value, nRow, _columnNumber, names[_columnNumber - 1], info, update);
            }
        }
    };
}
