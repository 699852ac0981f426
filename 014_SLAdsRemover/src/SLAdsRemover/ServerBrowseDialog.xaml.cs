/*
 * Lets the user pick a file on a remote server by browsing its folders. Init shows the starting
 * folder, and each Query sends asynchronous browse requests through the ServerConnection: one with
 * no filter for subfolders and, below the top level, one with the filter for files. Replies come
 * back through the static SetBrowseInfo, which hands them to the open dialog. The list shows
 * folders first and files after, mirrored by the Folders and Files lists. Picking a file by double
 * click, Space or the Select button builds the full path and closes the dialog with a true result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using Common;
using SLAppWork;
using WindowHandle = Common.WindowHandle;

namespace SLAdsRemover
{
    public partial class ServerBrowseDialog : Window
    {
        /// <summary>
        /// Shared window record; SetBrowseInfo reads its Instance to find the open dialog, so
        /// results arriving while no dialog is open are dropped.
        /// </summary>
        public static WindowSaveInfo<ServerBrowseDialog> Info = new WindowSaveInfo<ServerBrowseDialog>();
        /// <summary>
        /// The {0} placeholder is filled with the server name in Init.
        /// </summary>
        static TransString mTitle = "#Select file on {0}";
        public ServerConnection Server;
        public string FileName;
        public string Filter;
        /// <summary>
        /// Turned off while the list or file box is filled in code, so the selection, double click
        /// and text handlers ignore the events these changes raise.
        /// </summary>
        bool CanInput = false;
        /// <summary>
        /// Folder currently shown; an empty value means the server's top level.
        /// </summary>
        string fPath;
        string fName;
        /// <summary>
        /// Names in list order: the list holds Folders.Count folder items first, then the files, so
        /// a list index minus Folders.Count gives a file index.
        /// </summary>
        List<string> Folders = new List<string>();
        List<string> Files = new List<string>();

        public ServerBrowseDialog()
        {
            InitializeComponent();
            Owner = WindowHandle.ActiveWindow();
            AppWindows.SetInfo(this, Info);
        }
        
        /// <summary>
        /// Must run after Server, FileName and Filter are set, as Select does; the name part of
        /// FileName pre-fills the name box and its directory is queried first.
        /// </summary>
        void Init()
        {
            Title = mTitle.Format(Server.Sets.Str);
            textFilter.Text = Filter;
            var p = new PathInfo(FileName);
            fName = p.FileName;
            textFile.Text = fName;
            Query(p.Directory);
        }

        /// <summary>
        /// Clears the view and requests a new listing; at the top level only folders are requested,
        /// so no files show there and Select stays disabled.
        /// </summary>
        void Query(string path)
        {
            fPath = path;
            bool top = path.IsEmpty();
            textPath.Text = top ? Server.Sets.Str : path;
            buttonUp.IsEnabled = !top;
            buttonSelect.IsEnabled = false;
            listFiles.Items.Clear();
            Folders.Clear();
            Files.Clear();
            Server.Browse(new BrowseInfo() { Folder = path });
            if (!top)
                Server.Browse(new BrowseInfo() { Folder = path, Filter = Filter });
        }

        /// <summary>
        /// Each branch replaces only its own part of the list, so the folder and file replies of
        /// one Query do not overwrite each other. Example: with 2 folders and 3 files shown, a file
        /// reply removes items 2, 3 and 4 and inserts the new files from index 2.
        /// </summary>
        void _SetBrowseInfo(BrowseInfo info)
        {
            // Drops replies for another server or for a folder the user has already left.
            if (info.Server != Server || info.Folder != fPath)
                return;
            CanInput = false;
            if (info.Filter.IsEmpty())
            {
                for (int i = 0; i < Folders.Count; i++)
                    listFiles.Items.RemoveAt(0);
                int index = 0;
                Folders.Clear();
                foreach (var l in info.Result.SplitLines())
                {
                    string s = l.Trim();
                    if (!s.IsEmpty())
                    {
                        Folders.Add(s);
                        FileItem item = new FileItem(true);
                        item.Label.Content = s;
                        listFiles.Items.Insert(index, item);
                        index++;
                    }
                }
            }
            else
            {
                int index = Folders.Count;
                for (int i = 0; i < Files.Count; i++)
                    listFiles.Items.RemoveAt(index);
                Files.Clear();
                foreach (var l in info.Result.SplitLines())
                {
                    string s = l.Trim();
                    if (!s.IsEmpty())
                    {
                        Files.Add(s);
                        var item = new FileItem(false);
                        item.Label.Content = s;
                        listFiles.Items.Insert(index, item);
                        index++;
                    }
                }
                // The name box may already hold one of the new names, so Select is re-checked
                // here.
                CheckOk();
            }
            CanInput = true;
        }

        void CheckOk()
        {
            buttonSelect.IsEnabled = Files.Contains(textFile.Text);
        }

        /// <summary>
        /// Runs the dialog modally; filename changes only when the user confirms, and false is
        /// returned on cancel or close.
        /// </summary>
        public static bool Select(ServerConnection server, ref string filename, string filter)
        {
            var dlg = new ServerBrowseDialog() { Server = server, FileName = filename, Filter = filter };
            dlg.Init();
            if (dlg.ShowDialog() != true)
                return false;
            filename = dlg.FileName;
            return true;
        }

        public static void SetBrowseInfo(BrowseInfo info)
        {
            if (Info.Instance == null)
                return;
            Info.Instance._SetBrowseInfo(info);
        }

        private void buttonUp_Click(object sender, RoutedEventArgs e)
        {
            // Moves fPath to its parent; when there is none, returns to the server's top level.
            if (PathInfo.MakeParentDirectory(ref fPath))
                Query(fPath);
            else Query(null);
        }

        private void listFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!CanInput)
                return;
            // Folder items give a negative index and are ignored; they are opened by double click.
            int index = listFiles.SelectedIndex - Folders.Count;
            if (index < 0)
                return;
            CanInput = false;
            // Filled with CanInput off so TextChanged skips CheckOk; Select is enabled directly
            // because the name comes from the file list.
            textFile.Text = Files[index];
            CanInput = true;
            buttonSelect.IsEnabled = true;
        }

        private void listFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!CanInput)
                return;
            int index = listFiles.SelectedIndex;
            if (index < 0)
                return;
            // A folder opens a deeper listing, joined with a backslash except at the top level,
            // where the folder name alone is the path. Example: fPath data plus folder logs gives
            // data\logs.
            if (index < Folders.Count)
                Query(fPath.IsEmpty() ? Folders[index] : fPath + '\\' + Folders[index]);
            else
            {
                FileName = fPath + '\\' + Files[index - Folders.Count];
                DialogResult = true;
            }
        }

        private void listFiles_KeyDown(object sender, KeyEventArgs e)
        {
            // Space acts like a double click on the selected item; that handler does not read its
            // event argument.
            if (e.Key == Key.Space)
                listFiles_MouseDoubleClick(sender, null);
        }

        private void buttonSelect_Click(object sender, RoutedEventArgs e)
        {
            // The typed name is used as is; CheckOk enables Select only when it matches a listed
            // file.
            FileName = fPath + '\\' + textFile.Text;
            DialogResult = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void textFile_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!CanInput)
                return;
            CheckOk();
        }
    }

    /// <summary>
    /// List entry for a file or folder; the folder icon is created for both but hidden for files,
    /// and Hidden keeps its space so all names line up.
    /// </summary>
    public class FileItem : ComplexListItem
    {
        public Image Icon;

        public FileItem(bool folder)
        {
            Icon = new Image() { Width = 16, Height = 16 };
            Icon.SetResourceReference(Image.SourceProperty, "Icon_Folder");
            Panel.Insert(0, Icon);
            Icon.Visibility = (folder) ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
