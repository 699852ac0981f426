namespace TelvaVo
{
    using System;
    using System.Windows.Forms;

    static class Program
    {
        /// <summary>
        /// Opens the main window; MainForm.This is the instance the schedule tabs hand their list
        /// events to.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainForm.This = new MainForm();
            Application.Run(MainForm.This);
        }
    }
}
