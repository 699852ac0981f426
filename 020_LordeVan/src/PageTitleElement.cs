using System.Windows.Forms;
using System.Xml;
using System.IO;
using SLTMTitleRunTime;
using AxSLTitlePreviewActiveXLib;

namespace LordeVan
{
    /// <summary>
    /// Управление элементами титра (AXTitlerRegionX и AXTitlerRegionO).
    /// </summary>
    /// <remarks>
    /// Если в шаблоне два или более элемента титра (AXTitlerRegionX или AXTitlerRegionO), 
    /// они используются для воспроизведения одного титра.
    /// </remarks>
    internal class PageTitleElement : TitleElement
    {
        #region Constructor

        /// <summary>
        /// Конструктор класса PageTitleElement.
        /// </summary>
        /// <param name="titleObject">Содержит элемент титра.</param>
        /// <param name="titleElements">Набор AXTitlerRegionX и AXTitlerRegionO, содержащихся в шаблоне.</param>
        /// <param name="task">Задача для AXTitlerRegionO.</param>
        /// <param name="isTaskFile">Флаг, задающий, что <paramref name="task"/> содержит имя файла.</param>
        public PageTitleElement(PageTitleObject titleObject, TitleRegionRunTime[] titleElements,
                                string task, bool isTaskFile)
            : base(titleElements)
        {
            // A task of null, empty or a single space counts as unset; the first region's TaskName
            // is then used instead, so titleElements must hold at least one element in that case.
            TitleObject = titleObject;
            _Task = task;
            IsTaskFile = isTaskFile;

            if (string.IsNullOrEmpty(task) || task == " ")
            {
                string taskName = titleElements[0].TaskName;
                if (!string.IsNullOrEmpty(taskName))
                {
                    // A name that FileInfo rejects leaves the values set from the arguments.
                    try
                    {
                        // A relative name is resolved against the process's current directory. A
                        // name that exists becomes a file task; otherwise the text is kept as a
                        // plain task.
                        FileInfo taskFile = new FileInfo(taskName);
                        if (taskFile.Exists)
                        {
                            _Task = taskFile.FullName;
                            IsTaskFile = true;
                        }
                        else
                        {
                            _Task = taskName;
                            IsTaskFile = false;
                        }
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// Конструктор класса PageTitleElement.
        /// </summary>
        /// <param name="titleObject">Содержит элемент титра.</param>
        /// <param name="xmlElement">XML-узел, из которого будет загружен элемент титра.</param>
        /// <param name="baseDirectory">База относительных путей.</param>
        public PageTitleElement(PageTitleObject titleObject, XmlNode xmlElement, string baseDirectory)
            : base(xmlElement)
        {
            TitleObject = titleObject;
            XmlAttribute taskAttribute = XmlHelper.GetAttributeByName(xmlElement, "Task");
            if (taskAttribute != null)
            {
                string taskName = taskAttribute.Value;
                _Task = taskName;
                // Any IsTaskFile value other than "1", or a missing attribute, keeps the text as a
                // plain task without checking the file system.
                IsTaskFile = false;

                XmlAttribute isTaskFileAttribute = XmlHelper.GetAttributeByName(xmlElement, "IsTaskFile");

                if (isTaskFileAttribute != null && isTaskFileAttribute.Value == "1")
                {
                    try
                    {
                        // Path.Combine ignores baseDirectory when taskName is rooted. For example,
                        // base "D:\Proj" and "tasks\a.xml" give "D:\Proj\tasks\a.xml".
                        FileInfo taskFileInfo = new FileInfo(Path.Combine(baseDirectory, taskName));
                        if (taskFileInfo.Exists)
                        {
                            // The task is kept as a full path so that Save can make it relative
                            // again against whatever base directory it is given.
                            _Task = taskFileInfo.FullName;
                            IsTaskFile = true;
                        }
                        else
                        {
                            // A file task whose file no longer exists becomes unset: IsTaskSet
                            // turns false and Save writes no Task attribute.
                            _Task = null;
                            IsTaskFile = false;
                        }
                    }
                    catch { }
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Объект-владелец PageTitleElement.
        /// </summary>
        public PageTitleObject TitleObject { get; private set; }

        /// <summary>
        /// Задача для AXTitlerRegionO.
        /// </summary>
        /// <remarks>
        /// Если <see cref="IsTaskFile"/> равен <see langword="true"/>, задача задается
        /// полным именем файла.<br/>
        /// Если задача не определена, устанавливается въ значение <see langword="null"/>.
        /// </remarks>
        public override string Task { get { return _Task; } }
        private string _Task;

        /// <summary>
        /// Возвращает <b>true</b>, если <see cref="Task"/> не равна <b>null</b>,
        /// </summary>
        public override bool IsTaskSet { get { return Task != null; } }

        /// <summary>
        /// Флаг, задающий, что <see cref="Task"/> содержит имя файла.
        /// </summary>
        public bool IsTaskFile { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Сохранить состояние в XML-документе.
        /// </summary>
        /// <param name="xmlObject">XML-узел, с которым ассоциирован текущий объект.</param>
        /// <param name="baseDirectory">База для относительных путей.</param>
        /// <returns>XML-узел, представляющий сохраненно состояние.</returns>
        public override XmlNode Save(XmlNode xmlObject, string baseDirectory)
        {
            XmlNode xmlElement = base.Save(xmlObject, baseDirectory);

            // An unset task writes neither attribute, so loading it back leaves Task null.
            if (Task != null)
            {
                if (IsTaskFile)
                {
                    // Делаем относительный путь до файла размещения элемента титра.
                    string relativePath = Utils.GetRelativePath(Task, baseDirectory);
                    // The path is stored relative to baseDirectory so the project can be moved
                    // together with its task files.
                    XmlHelper.AppendAttribute(xmlElement, "Task", relativePath);
                    XmlHelper.AppendAttribute(xmlElement, "IsTaskFile", "1");
                }
                else
                {
                    XmlHelper.AppendAttribute(xmlElement, "Task", Task);
                    XmlHelper.AppendAttribute(xmlElement, "IsTaskFile", "0");
                }
            }

            return xmlElement;
        }

        #endregion
    }
}
