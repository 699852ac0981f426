/*
 * The descriptive and configuration members of a title plugin: name, description, full-screen and
 * run-time-config flags, XAML file, config dialogs, XML save and load, and current project path.
 */
using System.Windows;
using System.Xml;

namespace TitlePluginsInterfaces.Interfaces
{
    public interface ITitlePluginExt
    {
        string Name { get; }

        string Description { get; }

        bool FullScreenTitle { get; }

		bool SupportedRunTimeConfig { get; }


		void GetXamlFile(out string fileName);

		void ShowConfigDialog(Window owner, out bool bOk);

        void ShowRunTimeConfigDialog(Window owner, bool bOnStart, out bool bOk);

        void Save(XmlElement objElement);

		void Load(XmlElement objElement);

		void SetCurrentProjectPath(string projPath);
	}
}
