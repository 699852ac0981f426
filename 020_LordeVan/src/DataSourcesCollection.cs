/*
 * Holds the program's data sources and rebuilds them either from an XML node or from an array of
 * source objects, raising DataSourcesChanged after each rebuild or clear. Each source it creates
 * or copies gets its SelectedRowChanged hooked to a private handler, which re-raises it as
 * SelectedRowsChanged with the original sender, so listeners need one subscription for all
 * sources. GetDataSourceById serves both SetDataSources, which uses it to keep existing objects by
 * Id, and outside lookups, with a fallback to the Empty instances of the CSV and directory types.
 * The ICollection members expose the current list for counting, enumeration and copying.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using System.IO;
using LordeVan.DataSources;

namespace LordeVan {
    internal class DataSourcesCollection : ICollection {
        private List<DataSource> _dataSources = new List<DataSource>();
        public event EventHandler DataSourcesChanged;
        public event EventHandler SelectedRowsChanged;

        #region Load/Save
        /// <summary>
        /// Clears the list first, so a null node leaves the collection empty. Child elements named
        /// DataSource, matched case-insensitively, are built according to their Type attribute
        /// (CSV, Directory or Timers, also case-insensitive). Elements of any other type are
        /// skipped. Any exception while reading one element is written to Trace and that element is
        /// dropped, so the method returns true even when every element fails.
        /// </summary>
        internal bool LoadDataSources(XmlNode xmlDataSources, string baseDirectory) {
            _dataSources.Clear();
            if (xmlDataSources != null) {
                foreach ( XmlNode xmlElement in xmlDataSources ) {
                    if (xmlElement.NodeType == XmlNodeType.Element && String.Compare(xmlElement.Name, "DataSource", true) == 0) {
                        try {
                            string type = XmlHelper.GetAttributeByName(xmlElement, "Type").Value;
                            DataSource dataSource = null;
                            if ( String.Compare(type, "CSV", true) == 0) {
                                dataSource = new CSVDataSource(xmlElement, baseDirectory);
                            } else if ( String.Compare(type, "Directory", true) == 0) {
                                dataSource = new DirectoryDataSource(xmlElement, baseDirectory);
                            }else if ( String.Compare(type, "Timers", true) == 0) {
                                dataSource = new TimerDataSource(xmlElement, baseDirectory);
                            }
                            // (1.2.3) сообщаем об изменениях в контениере(пока они одни)
                            if ( dataSource != null ) {
                                _dataSources.Add(dataSource);
                                dataSource.SelectedRowChanged += new EventHandler(_dataSource_SelectedRowChanged); // (1.2.3)
                            }
                        }catch(Exception ex) {
                            Trace.WriteLine("DataSourcesCollection.LoadDataSources: " + ex.Message);
                        }
                    }
                }
            }
            // (1.2.3) Сообщаем кому нужно об изменениях
            if ( DataSourcesChanged != null ) {
                // Raised once after the whole load, even when nothing was added, with null event
                // args.
                DataSourcesChanged(this, null);
            }
            return true;
        }

        /// <summary>
        /// Passes the same node and base directory to each source's Save in list order; the result
        /// is always true.
        /// </summary>
        internal bool SaveDataSources(XmlNode xmlDataSources, string baseDirectory) {
            foreach( DataSource dataSource in _dataSources ) {
                dataSource.Save(xmlDataSources, baseDirectory);
            }
            return true;
        }
        #endregion Load/Save

        internal void Clear() {
            _dataSources.Clear();
            if ( DataSourcesChanged != null ) {
                DataSourcesChanged(this, null);
            }
        }

        /// <summary>
        /// Builds a fresh list that has exactly the array's members in the array's order. A source
        /// whose Id is already known, including the shared Empty instances, is kept as the same
        /// object and refreshed through UpdateData. An unknown one is copied through its type's
        /// copy constructor and subscribed. Sources missing from the array drop out. Example: with
        /// the current list {A, B} and the argument {B', C}, where B' has B's Id, the result is {B
        /// refreshed, copy of C}.
        /// </summary>
        internal void SetDataSources( DataSource[] dataSourcesInfo) {
            // Новый список построим
            List<DataSource> newDataSources = new List<DataSource>();
            if (dataSourcesInfo != null) {
                foreach (DataSource dataSourceInfo in dataSourcesInfo) {
                    // выясним, такой источник данных уже присутствует?
                    DataSource dataSource = GetDataSourceById(dataSourceInfo.Id);
                    if (dataSource == null) {
                        // если нет, то перестроим - скопируем данные
                        if (dataSourceInfo is CSVDataSource) {
                            dataSource = new CSVDataSource(dataSourceInfo as CSVDataSource);
                            dataSource.SelectedRowChanged += new EventHandler(_dataSource_SelectedRowChanged);
                        } else if (dataSourceInfo is DirectoryDataSource) {
                            dataSource = new DirectoryDataSource(dataSourceInfo as DirectoryDataSource);
                            dataSource.SelectedRowChanged += new EventHandler(_dataSource_SelectedRowChanged);
                        } else if (dataSourceInfo is TimerDataSource) {
                            dataSource = new TimerDataSource(dataSourceInfo as TimerDataSource);
                            dataSource.SelectedRowChanged += new EventHandler(_dataSource_SelectedRowChanged);
                        } else {
                            // Source types other than the three known ones are left out of the new
                            // list.
                            continue;
                        }
                    } else {
                        // если есть, то обновим данные в текущем объекте
                        dataSource.UpdateData();
                    }
                    newDataSources.Add(dataSource);
                }
            }
            // Swapped in only after the loop, so every GetDataSourceById call above still searches
            // the old list.
            _dataSources = newDataSources;
            // Нотифицируем подписантов
            if( DataSourcesChanged != null ) {
                DataSourcesChanged(this, null);
            }
        }

        /// <summary>
        /// Linear search of the current list by Id, returning the first match. If nothing matches,
        /// the shared Empty instances of CSVDataSource and DirectoryDataSource are tried, and null
        /// is returned when none fits.
        /// </summary>
        internal DataSource GetDataSourceById(Guid id) {
            foreach (DataSource source in _dataSources) {
                if (source.Id == id) {
                    return source;
                }
            }
            if (CSVDataSource.Empty.Id == id) {
                return CSVDataSource.Empty;
            }
            if (DirectoryDataSource.Empty.Id == id) {
                return DirectoryDataSource.Empty;
            }
            return null;
        }

        /// <summary>
        /// Forwards a single source's row change with that source as sender, so handlers can tell
        /// which source changed.
        /// </summary>
        private void _dataSource_SelectedRowChanged(object sender, EventArgs e) {
            if ( SelectedRowsChanged != null ) {
                SelectedRowsChanged(sender, e);
            }
        }

        /// <summary>
        /// True when any source's Name equals the given name under ordinal, case-sensitive string
        /// equality.
        /// </summary>
        internal bool Contais(string name) {
            foreach (DataSource source in _dataSources) {
                if (source.Name == name) {
                    return true;
                }
            }
            return false;
        }

        #region ICollection implementation
        /// <summary>
        /// Writes the sources into the array from index upward; an array too short makes
        /// Array.SetValue throw partway through.
        /// </summary>
        public void CopyTo(Array array, int index) {
            foreach( DataSource source in _dataSources ) {
                array.SetValue(source, index++);
            }
        }

        public int Count {
            get {
                return _dataSources.Count;
            }
        }

        /// <summary>
        /// No internal locking is done, and SyncRoot is simply the collection itself.
        /// </summary>
        public bool IsSynchronized {
            get {
                return false;
            }
        }

        public object SyncRoot {
            get {
                return this;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return _dataSources.GetEnumerator();
        }
        #endregion ICollection implementation

    }
}
