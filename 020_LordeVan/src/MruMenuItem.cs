/*
 * A menu item that keeps a file name next to its text and click handler; the parameterless form
 * starts with an empty name.
 */
using System;
using System.Windows.Forms;

namespace LordeVan {
    class MruMenuItem : ToolStripMenuItem {
        public MruMenuItem() {
            Filename = "";
        }

        public MruMenuItem(string filename, string text, EventHandler onClick)
            : base(text, null, onClick) {
            Filename = filename;
        }

        public string Filename {
            set;
            get;
        }
    }
}
