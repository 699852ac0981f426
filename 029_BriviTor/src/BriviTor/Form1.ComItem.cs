/*
 * A nested class pairs an integer order with a name; ToString returns only the name, so WinForms
 * list controls holding these items display the name.
 */
using Community.CsharpSqlite.SQLiteClient;
using Newtonsoft.Json;
using System.Windows.Forms;

namespace BriviTor
{
    public partial class Form1 : Form
    {
        private class ComItem
        {
            public ComItem(int Ord, string Name)
            {
                // The parameters share the properties' names, so this. is needed to set the
                // properties.
                this.Ord = Ord; this.Name = Name;
            }

            public int Ord { get; set; }
            public string Name { get; set; }
            public override string ToString()
            {
                return Name;
            }
        }
    }
}
