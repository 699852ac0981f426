/*
 * Contract for a window that shows a XAML title. It loads the XAML and sets text blocks singly or
 * from a name-to-text map. It sets images and image brushes by key from files, keeps text block
 * dependency pairs, and exposes its user control.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace TitlePluginsInterfaces
{
    public interface ITitleWindow
    {
        void AddTxtBlockDependencyPair(TextBlockDependencyPair dependencyPair);

        void ClearTxtBlockDependencies();

        void SetTextBlockText(string name, string value);

        void SetSeveralTextBlocksText(Dictionary<string, string> textBlocks);

        void SetImageBrush(string key, string fileName);

        void SetImage(string key, string fileName);

        void LoadXaml(string fileName);

        void GetUserControl(out UserControl ctrlWnd);

        /// <summary>
        /// Fills the caller's list with elements the XAML lacks and gives back an overall
        /// PluginState.
        /// </summary>
        void CheckXaml(string fileName, List<AbsentElementDesc> absentElements, out PluginState state);
    }
}
