using System;
using System.Windows.Forms;

namespace BriviTor
{
    /// <summary>
    /// Settings of the JSON live statistics: address, login, password, single pass and clearing the
    /// old figures. An empty address is filled from, and a confirmed one kept in, the PathToStat setting.
    /// </summary>
    public class SettingKHLStat : SettingDialog
    {
        private readonly TextBox uri, login, password;
        private readonly CheckBox single, clear;

        public SettingKHLStat() : base("JSON statistics")
        {
            uri = Add("Address:", new TextBox());
            login = Add("Login:", new TextBox());
            password = Add("Password:", new TextBox { UseSystemPasswordChar = true });
            single = Add("", new CheckBox { Text = "Single pass" });
            clear = Add("", new CheckBox { Text = "Clear the statistics first" });
            Shown += (s, e) =>
            {
                if (string.IsNullOrEmpty(URI))
                {
                    string[] saved = LoadFile.LoadStatPath();
                    URI = saved[0];
                    Login = saved[1];
                    Password = saved[2];
                }
            };
            FormClosed += (s, e) =>
            {
                if (DialogResult == DialogResult.OK) LoadFile.SaveStatPath(URI, Login, Password);
            };
        }

        public string URI { get => uri.Text; set => uri.Text = value; }
        public string Login { get => login.Text; set => login.Text = value; }
        public string Password { get => password.Text; set => password.Text = value; }
        public bool Single { get => single.Checked; set => single.Checked = value; }
        public bool ClearStat { get => clear.Checked; set => clear.Checked = value; }
    }
}
