using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;

using SLTMTitleCommon;
using SLTMTitleRunTime;

namespace LordeVan
{
    /// <summary>
    /// Класс для работы с группами регионов из шаблона
    /// </summary>
    class TemplateTitleElement : TitleElement
    {
        //------------------------------------------------ Открытые модификаторы класса ------------------------------------------------

        /// <summary>
        /// Объект титрования элемента
        /// </summary>
        public TemplateTitleObject TitleObject { get; private set; }
        
        /// <summary>
        /// Источник данных
        /// </summary>
        public DataSource DataSource { get; private set; }

        /// <summary>
        /// Колонка текущего источника данных
        /// </summary>
        public int SourceColumn { get; private set; }

        public TemplateTitleElement(TemplateTitleObject titleObject, TitleRegionRunTime[] titleElements)
            : base(titleElements)
        {
            this.TitleObject = titleObject;
        }

        /// <summary>
        /// Binding is read only when both a DataSource attribute and an integer Column are present;
        /// otherwise DataSource stays null and SourceColumn 0. A malformed id makes new Guid throw.
        /// </summary>
        public TemplateTitleElement(TemplateTitleObject titleObject, XmlNode xmlElement)
            : base(xmlElement)
        {
            this.TitleObject = titleObject;
            
            XmlAttribute source = XmlHelper.GetAttributeByName(xmlElement, "DataSource");
            int column;
            if (source != null && XmlHelper.GetIntAttribute(xmlElement, "Column", out column))
            {
                this.SourceColumn = column;
                this.DataSource = MainForm.Project.DataSources.GetDataSourceById(new Guid(source.Value));
                // Elements bound to a timer source are marked as timers, named after the element.
                if (this.DataSource != null && this.DataSource is DataSources.TimerDataSource)
                {
                    IsTimer = true;
                    TimerName = Name;
                    // Registered as SetTask does, so a loaded project's timer regions follow
                    // their timers.
                    if (!MainForm.Project._TimerElements.ContainsKey(this.DataSource.Id))
                        MainForm.Project._TimerElements.Add(this.DataSource.Id, this);
                }
            }
        }

        public override string Task 
        {
            get 
            {
                // A single space is returned when unbound, when no row is selected, or when a
                // stored column is outside the row, e.g. column 5 of a 3-field row.
                if (this.DataSource == null || this.DataSource.SelectedRow == null ||
                    SourceColumn < 0 || SourceColumn >= this.DataSource.SelectedRow.Length)
                {
                    return " ";
                }
                return this.DataSource.SelectedRow[SourceColumn]; 
            }
        }

        /// <summary>
        /// Свойство позволяет проверить установки текста для данного элемента
        /// </summary>
        public override bool IsTaskSet
        {
            get
            {
                // This is true also for the shared Empty placeholders, so an unbound CSV or
                // directory element still counts as set.
                return this.DataSource != null;
            }
        }

        /// <summary>
        /// Функция установки задания для отображения
        /// </summary>
        /// <param name="dataSource">Источник данных</param>
        /// <param name="column">Выбранная колонка в этом источнике</param>
        public bool SetTask(DataSource dataSource, int column)
        {
            // Null unbinds. CSV and directory sources are swapped for a shared Empty placeholder
            // whose columns grow to at least the old count and never shrink.
            if (dataSource == null)
            {
                if (this.DataSource is CSVDataSource)
                {
                    if (CSVDataSource.Empty.Columns == null || CSVDataSource.Empty.Columns.Length < this.DataSource.Columns.Length)
                        CSVDataSource.Empty.Columns = (ColumnDescription[])this.DataSource.Columns.Clone();
                    this.DataSource = CSVDataSource.Empty;
                }
                else if (this.DataSource is DirectoryDataSource)
                {
                    if (DirectoryDataSource.Empty.Columns == null || DirectoryDataSource.Empty.Columns.Length < this.DataSource.Columns.Length)
                        DirectoryDataSource.Empty.Columns = (ColumnDescription[])this.DataSource.Columns.Clone();
                    this.DataSource = DirectoryDataSource.Empty;
                }
                else
                {
                    this.DataSource = null;
                }
                this.SourceColumn = 0;
                if (IsTimer)
                {
                    foreach (KeyValuePair<Guid, TitleElement> valuePair in MainForm.Project._TimerElements)
                    {
                        if (valuePair.Value == this)
                        {
                            // The loop breaks right after Remove, because enumerating further
                            // after changing the dictionary would throw.
                            MainForm.Project._TimerElements.Remove(valuePair.Key);
                            break;
                        }
                    }
                }
            }
            else
            {
                // An out-of-range column returns false and keeps the previous binding.
                if (column < 0 || column >= dataSource.GetHeadersCount())
                    return false;

                this.DataSource = dataSource;
                this.SourceColumn = column;
                // As on load, an element bound to a timer source is a timer. The timer map is keyed
                // by source id, so only the first timer element bound to a source is registered.
                if (dataSource is DataSources.TimerDataSource)
                {
                    IsTimer = true;
                    TimerName = Name;
                    if (!MainForm.Project._TimerElements.ContainsKey(dataSource.Id))
                        MainForm.Project._TimerElements.Add(dataSource.Id, this);
                }
            }
            return true;
        }

        /// <summary>
        /// Функция сохранения объекта в xml
        /// </summary>
        /// <param name="xmlObject">Узел xml в который записывается объект</param>
        public override XmlNode Save(XmlNode xmlObject, string baseDirectory)
        {
            XmlNode xmlNode = base.Save(xmlObject, baseDirectory);

            // A placeholder binding is saved too, under the placeholder's own id.
            if (this.DataSource != null)
            {
                XmlHelper.AppendAttribute(xmlNode, "DataSource", this.DataSource.Id.ToString());
                XmlHelper.AppendAttribute(xmlNode, "Column", this.SourceColumn.ToString());
            }
            return xmlNode;
        }
    }
}
