/*
 * Holds the special buttons in the order they are added. Load only updates shortcuts of buttons
 * already added, so FillSpecBtnsRepository must run first. Save writes every button, including
 * those without a shortcut.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using TitlePluginsInterfaces;

namespace SLBasketballFIBAReferee.Models
{
    /// <summary>
    /// The special buttons and their shortcuts, kept in an XML file; BeginEdit/EndEdit/CancelEdit keep
    /// or restore the shortcuts around the configuration dialog.
    /// </summary>
    public class SpecialButtonsRepository
    {
        private static readonly string s_root = "SpecialButtons";
        private static readonly string s_button = "SpecialButton";
        private static readonly string s_name = "Name";

        private readonly List<SpecialButtonModel> _buttons = new List<SpecialButtonModel>();
        /// <summary>
        /// Non-null only between BeginEdit and EndEdit or CancelEdit.
        /// </summary>
        private Dictionary<SpecialButtonModel, ShortCutKey> _backup;

        public IReadOnlyCollection<SpecialButtonModel> SpecialButtons => _buttons;

        public void Add(SpecialButtonModel model)
        {
            _buttons.Add(model);
        }

        /// <summary>
        /// Sets the shortcuts of the buttons the file names; other buttons keep theirs.
        /// </summary>
        public void Load(string fileName)
        {
            var doc = new XmlDocument();
            doc.Load(fileName);
            foreach (XmlElement element in doc.DocumentElement.GetElementsByTagName(s_button))
            {
                // Names in the file with no matching button are skipped. With duplicate button
                // names, only the first one receives the shortcut.
                SpecialButtonModel model = _buttons.FirstOrDefault(b => b.Name == element.GetAttribute(s_name));
                if (model == null)
                    continue;
                var shortCut = new ShortCutKey();
                // A fresh ShortCutKey is read from each element, so buttons do not share a
                // shortcut object.
                shortCut.Load(element);
                model.SetShortCut(shortCut);
            }
        }

        public void Save(string fileName)
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement(s_root);
            doc.AppendChild(root);
            foreach (SpecialButtonModel model in _buttons)
            {
                XmlElement element = doc.CreateElement(s_button);
                element.SetAttribute(s_name, model.Name);
                model.ShortCut.Save(element);
                root.AppendChild(element);
            }
            // Creates the folder first so that saving to a folder that does not exist yet does not
            // fail.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            doc.Save(fileName);
        }

        public void BeginEdit()
        {
            // Records the ShortCutKey object each button holds at this moment. CancelEdit restores
            // those same objects.
            _backup = _buttons.ToDictionary(b => b, b => b.ShortCut);
        }

        public void EndEdit()
        {
            _backup = null;
        }

        public void CancelEdit()
        {
            // CancelEdit does nothing when no edit is open, for example after EndEdit or a second
            // cancel.
            if (_backup == null)
                return;
            foreach (var pair in _backup)
                pair.Key.SetShortCut(pair.Value);
            _backup = null;
        }
    }
}
