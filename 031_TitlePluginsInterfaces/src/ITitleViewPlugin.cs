using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace TitlePluginsInterfaces
{
    /// <summary>
    /// View-only plugin. It shares name, description, project path, config dialog and XML Save/Load
    /// with ITitlePlugin, but has no FIFO, start or stop, or animation events.
    /// </summary>
    public interface ITitleViewPlugin
    {
        /// <summary>Plugin name</summary>
        string Name { get; }

        /// <summary>Plugin description</summary>
        string Description { get; }

        /// <summary>
        /// Метод передает информацию о текущем активном проекте
        /// </summary>
        void SetCurrentProjectPath(string projPath);


        /// <summary>
        /// Метод заполнения вьюхи по плагину
        /// </summary>
        void FillView();


        /// <summary>
        /// Метод возвращает окошко для отобраения по плагину
        /// </summary>
        void GetView(out UserControl ctrl);


        /// <summary>
        /// Метод отображения на экран окна диалога конфигурирования плагина
        /// </summary>
        void ShowConfigDialog(Window owner, out bool bOk);


        /// <summary>
        /// Метод сохраняет параметры плагина в XML узле
        /// </summary>
        void Save(XmlElement objElement);


        /// <summary>
        /// Метод загружает параметры плагина из XML узла
        /// </summary>
        void Load(XmlElement objElement);
    }
}
