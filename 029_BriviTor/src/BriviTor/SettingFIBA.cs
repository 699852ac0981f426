using System;
using System.Windows.Forms;

namespace BriviTor
{
    /// <summary>
    /// Settings of the FIBA live statistics: the box-score XML file, single pass, and whether to load
    /// the teams and rosters from it.
    /// </summary>
    public class SettingFIBA : SettingDialog
    {
        private readonly TextBox file;
        private readonly CheckBox single, load;

        public SettingFIBA() : base("FIBA statistics")
        {
            file = Add("Box-score file:", new TextBox());
            var browse = Add("", new Button { Text = "..." });
            browse.Click += (s, e) =>
            {
                using (var dlg = new OpenFileDialog { Filter = "XML (*.xml)|*.xml|All files (*.*)|*.*", FileName = file.Text })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK) file.Text = dlg.FileName;
                }
            };
            single = Add("", new CheckBox { Text = "Single pass" });
            load = Add("", new CheckBox { Text = "Load teams and players from the file" });
        }

        public string FileName { get => file.Text; set => file.Text = value; }
        public bool Single { get => single.Checked; set => single.Checked = value; }
        public bool LoadFromFile { get => load.Checked; set => load.Checked = value; }
    }
}
