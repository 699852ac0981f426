/*
 * Builds the main window: a grid of ListBox columns holding one ChannelView per process in
 * ServersManager.Instance.Processes, filled column by column. Manager callbacks refresh the
 * matching views or rebuild the grid, and a repeating AppTimer drives ServersManager.Tick. Column
 * count and compact mode come from Settings; changing either updates the grid and saves. Up and
 * Down swap the selected process with its neighbour, and closing the window only minimizes it
 * unless the Exit button confirmed the exit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SLAppWork;
using SLCommonWork;

namespace SLAdsRemover
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
    public partial class MainWindow : Window
    {
        public static WindowSaveInfo<MainWindow> Info = new WindowSaveInfo<MainWindow>();
        static Settings Sets = Settings.Instance;

        /// <summary>
        /// False while the code itself rebuilds columns or sets their selection, so
        /// column_SelectionChanged ignores those changes.
        /// </summary>
        bool CanInput;
        List<ListBox> Columns;
        /// <summary>
        /// Views[k] shows Processes[k]: ShowProcesses adds them in the same order, so an index into
        /// one list is an index into the other.
        /// </summary>
        List<ChannelView> Views;
        ChannelView Selected;

        /// <summary>
        /// Set only by buttonExit_Click, so Window_Closing lets that close go through.
        /// </summary>
        bool pExit;



        //======================================================================================================
        // Инициализация при старте

        public MainWindow()
        {
            InitializeComponent();

            //---------------------------

            Info.TitleVal = TransString.Untranslatable(AppInfo.DefaultTitle);
            AppWindows.SetInfo(this, Info);

            //---------------------------

            Columns = new List<ListBox>();
            Views = new List<ChannelView>();

            ShowGrid();

            //--------------------------

            Log.Init();
            Log.Mess("Program started");

            ServersManager.Instance.Init();
            ServersManager.Instance.ServerChanged = ServerChanged;
            ServersManager.Instance.ProcessChanged = ProcessChanged;
            ServersManager.Instance.BrowseResult = BrowseResult;
            ServersManager.Instance.ProcessesChanged = ProcessesChanged;

            // Rebuilds the views now that the manager is initialised; the ShowProcesses call
            // inside ShowGrid ran before Init.
            ShowProcesses();

            // Repeats Tick with a 0.03 interval for as long as the program runs.
            AppTimer.DoForever(Tick, 0.03);
        }

        void ServerChanged(ServerConnection server)
        {
            SettingsWindow.ServerChanged(server);

            foreach (var view in Views)
            {
                // Only views whose process belongs to the changed server refresh their info.
                if (view.Process.Server == server) view.ShowInfo();
            }
        }

        void ProcessChanged(Process process)
        {
            foreach (var view in Views)
            {
                if (view.Process == process) view.ShowConfig();
            }
        }

        void BrowseResult(BrowseInfo info)
        {
            ServerBrowseDialog.SetBrowseInfo(info);
        }

        void ProcessesChanged()
        {
            ShowProcesses();
        }



        //======================================================================================================
        // Работа с отображением

        void ShowGrid()
        {
            CanInput = false;

            // Previews are requested only when the full view is shown, not in compact mode.
            ServersManager.Instance.SetNeedPreview(!Sets.General.CompactView.Val);
            menuCompact.IsChecked = Sets.General.CompactView.Val;

            int n = Sets.General.Columns.Val;

            menuColumns1.IsChecked = (n == 1);
            menuColumns2.IsChecked = (n == 2);
            menuColumns3.IsChecked = (n == 3);
            menuColumns4.IsChecked = (n == 4);
            menuColumns5.IsChecked = (n == 5);
            menuColumns6.IsChecked = (n == 6);

            //--------------------------

            Columns.Clear();
            gridColumns.Children.Clear();

            gridColumns.Columns = n;

            for (int i = 0; i < n; i++)
            {
                var column = new ListBox();
                column.SetResourceReference(ListBox.ItemContainerStyleProperty, "Style_ToggleItemContainer");
                ScrollViewer.SetVerticalScrollBarVisibility(column, ScrollBarVisibility.Visible);
                column.SelectionChanged += column_SelectionChanged;

                Columns.Add(column);

                Grid.SetColumn(column, i);
                gridColumns.Children.Add(column);
            }

            // Rebuilding the columns drops every old view, so the processes are laid out again and
            // the selection is cleared.
            ShowProcesses();
        }

        void column_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selection changes made by ShowSelected or during a rebuild.
            if (!CanInput) return;

            var column = (ListBox)sender;
            ShowSelected((ChannelView)column.SelectedItem);
        }

        void ShowSelected(ChannelView view)
        {
            Selected = view;

            if (Selected == null)
            {
                buttonUp.IsEnabled = false;
                buttonDown.IsEnabled = false;
            }
            else
            {
                // Up is enabled when the view has a predecessor, Down when it is not the last one.
                int n = Views.IndexOf(view);
                buttonUp.IsEnabled = (n > 0);
                buttonDown.IsEnabled = (n >= 0 && n < Views.Count - 1);

                // Each ListBox keeps its own selection. Setting them fires SelectionChanged, so
                // input is blocked while the other columns are cleared and only one item stays
                // selected across the grid.
                CanInput = false;

                foreach (var column in Columns)
                {
                    if (column.Items.Contains(view)) column.SelectedItem = view;
                    else column.SelectedItem = null;
                }

                CanInput = true;
            }
        }

        void ShowProcesses()
        {
            Selected = null;
            CanInput = false;

            int nProcess = ServersManager.Instance.Processes.Count;
            int nColumn = Columns.Count;
            // Rows in the first column, rounded up: 7 processes in 3 columns give (7+2)/3 = 3.
            int nLine = (nProcess + nColumn - 1) / nColumn;

            bool IsCompact = Sets.General.CompactView.Val;

            Views.Clear();
            int k = 0;

            foreach (var column in Columns)
            {
                column.Items.Clear();

                while (column.Items.Count < nLine)
                {
                    if (k >= nProcess) return;

                    var view = new ChannelView();
                    view.Process = ServersManager.Instance.Processes[k];
                    // Views stay hidden until Reveal shows them all together.
                    view.Visibility = Visibility.Hidden;
                    view.SetCompact(IsCompact);
                    view.ShowConfig();

                    Views.Add(view);
                    column.Items.Add(view);

                    k++;
                }

                nColumn--;
                // The remaining processes are split over the remaining columns: for 7 in 3
                // columns, after 3 are placed (4+1)/2 = 2, then (2+0)/1 = 2, so the columns hold
                // 3, 2 and 2.
                if (nColumn > 0) nLine = (nProcess - k + nColumn - 1) / nColumn;
            }

            CanInput = true;

            // Queued through AppTimer.DoOnce instead of being shown at once.
            AppTimer.DoOnce(Reveal);
        }

        void Reveal()
        {
            foreach (var view in Views) view.Visibility = Visibility.Visible;
        }

        void SetCompacted()
        {
            bool IsCompact = Sets.General.CompactView.Val;

            foreach (var view in Views) view.SetCompact(IsCompact);
        }



        //======================================================================================================

        void Tick()
        {
            ServersManager.Instance.Tick();
        }



        //======================================================================================================
        // События интерфейса

        private void Tools_Click(object sender, RoutedEventArgs e)
        {
            ToolBox.ShowBox();
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            BeltaDex.Show();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (pExit) return;

            // Closing the window only minimizes it and cancels the close.
            WindowState = WindowState.Minimized;
            e.Cancel = true;
        }

        private void buttonExit_Click(object sender, RoutedEventArgs e)
        {
            if (!MyBox.ConfirmCloseProgram()) return;

            // The manager is shut down before the exit is logged and the window is closed.
            ServersManager.Instance.Exit();

            Log.Mess("Program finished");

            pExit = true;
            Close();
        }

        private void menuSettings_Click(object sender, RoutedEventArgs e)
        {
            SettingsWindow.Info.Create();
        }

        private void menuColumns_Click(object sender, RoutedEventArgs e)
        {
            // Any other sender falls back to 3 columns.
            Sets.General.Columns.Val =
                (sender == menuColumns1 ? 1 :
                (sender == menuColumns2 ? 2 :
                (sender == menuColumns3 ? 3 :
                (sender == menuColumns4 ? 4 :
                (sender == menuColumns5 ? 5 :
                (sender == menuColumns6 ? 6 : 3))))));

            ShowGrid();

            AppWork.Save();
        }

        void SwapChannels(int a, int b)
        {
            // The views keep their places; each is bound again to the process now at its index and
            // redrawn.
            ServersManager.Instance.SwapProcesses(a, b);

            Views[a].Process = ServersManager.Instance.Processes[a];
            Views[a].ShowConfig();
            Views[a].ShowInfo();

            Views[b].Process = ServersManager.Instance.Processes[b];
            Views[b].ShowConfig();
            Views[b].ShowInfo();
        }

        private void buttonUp_Click(object sender, RoutedEventArgs e)
        {
            if (Selected == null) return;

            // The process's ViewOrder value is used as its index in Views and in the manager's
            // process list.
            int n = Selected.Process.Sets.ViewOrder.Val;
            if (n < 1) return;

            SwapChannels(n, n - 1);
            // The selection follows the moved process to its new position.
            ShowSelected(Views[n - 1]);

            AppWork.Save();
        }

        private void buttonDown_Click(object sender, RoutedEventArgs e)
        {
            if (Selected == null) return;

            int n = Selected.Process.Sets.ViewOrder.Val;
            if (n >= Views.Count) return;

            SwapChannels(n, n + 1);
            ShowSelected(Views[n + 1]);

            AppWork.Save();
        }

        private void menuCompact_Click(object sender, RoutedEventArgs e)
        {
            Sets.General.CompactView.Val = !Sets.General.CompactView.Val;
            menuCompact.IsChecked = Sets.General.CompactView.Val;

            // Only the existing views are switched. The grid is not rebuilt, so the preview
            // request is updated here.
            ServersManager.Instance.SetNeedPreview(!Sets.General.CompactView.Val);
            // Existing views switch mode in place, so the current selection survives.
            SetCompacted();

            AppWork.Save();
        }
    }
}
