using System;
using System.Windows.Forms;

namespace BriviTor
{
    /// <summary>
    /// Settings of the archive the teams are imported from: address, login, password and the photo
    /// folder, kept encrypted in the settings (LoadFile.Encode). Sourcer is the address.
    /// </summary>
    public class SettingForm : SettingDialog
    {
        private readonly TextBox path, login, password, photo;

        public SettingForm() : base("Archive")
        {
            string[] saved = LoadFile.Decode();
            path = Add("Address:", new TextBox { Text = saved[0] });
            login = Add("Login:", new TextBox { Text = saved[1] });
            password = Add("Password:", new TextBox { Text = saved[2], UseSystemPasswordChar = true });
            photo = Add("Photo folder:", new TextBox { Text = saved[3] });
            FormClosed += (s, e) =>
            {
                if (DialogResult == DialogResult.OK) LoadFile.Encode(path.Text, login.Text, password.Text, photo.Text);
            };
        }

        public string Sourcer => path.Text;
        public string Login => login.Text;
        public string Password => password.Text;
    }
}
