/*
 * Shows players in two list views: one for team id "0", one for every other team id. Both are
 * filtered views over one shared player collection. SetViewsParameters builds the columns: one
 * text column per enabled model column, then one checkbox column per registered type, whose cells
 * mark a player as used for that type. Each list keeps, per type, a selected count, a FreePlayers
 * flag and a BlockColumn flag. Checkbox commands update the count and clear FreePlayers once the
 * type's maximum is reached. Header clicks sort a list, mouse-down marks it as active, and the
 * update button calls the plugin's FillView and then restores each selection by player number.
 */
namespace PlayerViewPluginNS {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Markup;
    using TablesManagerNS;
    using TitlePluginsInterfaces;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for PlayerViewWindow.xaml
    /// </summary>
    public partial class PlayerViewWindow : UserControl {
        /// <summary>
        /// Team id whose players go to the first list; every other id, including null, goes to the
        /// second.
        /// </summary>
        private static readonly string s_team1Id = "0";
        /// <summary>
        /// Number of leading XAML columns kept when the dynamic columns are rebuilt; every column
        /// after this index is removed.
        /// </summary>
        private static readonly int s_baseColumnCount = 1;
        /// <summary>
        /// Opacity of the list view that is not the active one.
        /// </summary>
        private static readonly double s_inactiveTeamOpacity = 0.5;
        /// <summary>
        /// Maps a column's header text to the property name used for sorting; a header not in here
        /// does not sort.
        /// </summary>
        private readonly Dictionary<string, string> _columnToProperty = new Dictionary<string, string>();
        /// <summary>
        /// Maximum number of checked players per registered type, keyed by the type id as a string.
        /// </summary>
        private readonly Dictionary<string, int> _columnMaxCheckBox = new Dictionary<string, int>();
        private readonly ObservableCollection<TeamInfo> _teams = new ObservableCollection<TeamInfo>();
        private readonly ObservableCollection<PlayerInfo> _players = new ObservableCollection<PlayerInfo>();
        /// <summary>
        /// Count of columns before the first checkbox column. A checkbox column's index minus this
        /// value gives the type index, so CreateColumns must set it before the checkbox columns are
        /// added.
        /// </summary>
        private int _infoColumnCount;
        /// <summary>
        /// List view last made active, on load or by a mouse-down.
        /// </summary>
        private ListView _selectedListView = null;

        public ListView SelectedListView {
            get {
                return this._selectedListView;
            }
        }
        public ObservableCollection<TeamInfo> Teams {
            get {
                return this._teams;
            }
        }
        public ObservableCollection<PlayerInfo> Players {
            get {
                return this._players;
            }
        }
        public PlayerViewPlugin Plugin {
            get; set;
        }

        /// <summary>
        /// Each CollectionViewSource yields its own view over the same player collection, so the
        /// two lists filter and sort independently while sharing the same PlayerInfo objects.
        /// </summary>
        public PlayerViewWindow() {
            this.InitializeComponent();
            // Entry for the number column, so sorting works before SetViewsParameters has run.
            this._columnToProperty.Add("№", "Number");
            // Holds the XAML column count until CreateColumns resets it.
            this._infoColumnCount = (this.LstTeam1Players.View as GridView).Columns.Count;
            ListCollectionView lsViewTeam1 = new CollectionViewSource() { Source = this._players }.View as ListCollectionView;
            if (lsViewTeam1 != null) {
                lsViewTeam1.Filter = delegate (object item) {
                    PlayerInfo p = item as PlayerInfo;
                    return (p != null) && (PlayerViewWindow.s_team1Id == p.TeamId);
                };
            }
            this.LstTeam1Players.ItemsSource = lsViewTeam1;

            ListCollectionView lsViewTeam2 = new CollectionViewSource() { Source = this._players }.View as ListCollectionView;
            if (lsViewTeam2 != null) {
                lsViewTeam2.Filter = delegate (object item) {
                    PlayerInfo p = item as PlayerInfo;
                    return (p != null) && (PlayerViewWindow.s_team1Id != p.TeamId);
                };
            }
            this.LstTeam2Players.ItemsSource = lsViewTeam2;
        }

        /// <summary>
        /// Order matters: CreateColumns must run before SetViewsParametersInternal, because each
        /// checkbox column stores its own index as its command parameter and
        /// RequeryCommand_Executed subtracts _infoColumnCount from it. Example: 1 base column plus
        /// 2 enabled model columns gives _infoColumnCount 3, so the first type's checkbox sits at
        /// index 3, which is type index 0. The order of registeredTypes defines the type index
        /// everywhere, and it must not be null.
        /// </summary>
        public void SetViewsParameters(List<TypeDesc> registeredTypes, PlayerViewPluginModel pluginModel) {
            if (pluginModel == null) {
                throw new ArgumentNullException("pluginModel");
            }

            this.CreateColumnToProperty(pluginModel);
            this.CreateColumns(this.LstTeam1Players.View as GridView, pluginModel);
            this.CreateColumns(this.LstTeam2Players.View as GridView, pluginModel);

            this.SetViewsParametersInternal(registeredTypes, this.LstTeam1Players.View as GridView);
            this.SetViewsParametersInternal(registeredTypes, this.LstTeam2Players.View as GridView);
            this.SetPlayerViewParameters(registeredTypes, this.LstTeam1Players);
            this.SetPlayerViewParameters(registeredTypes, this.LstTeam2Players);

            // Players added after this call do not get PluginCount set here.
            foreach (var p in this._players) {
                p.PluginCount = registeredTypes.Count;
            }

            this.SetColumnParameters(registeredTypes);
        }

        /// <summary>
        /// Rebuilds the header-to-property map: the number column plus each enabled model column's
        /// GUI name mapped to its database column name. Two enabled columns with the same GUI name,
        /// or one named "№", make Add throw ArgumentException.
        /// </summary>
        private void CreateColumnToProperty(PlayerViewPluginModel pluginModel) {
            this._columnToProperty.Clear();
            this._columnToProperty.Add("№", "Number");
            foreach (var cl in pluginModel.Columns) {
                if (cl.UseColumn) {
                    this._columnToProperty.Add(cl.GUIColumnName, cl.DatabaseColumnName);
                }
            }
        }

        /// <summary>
        /// Drops every column after the base ones, then adds one text column per enabled model
        /// column, bound to the player's Params entry for its database column name, and counts
        /// these into _infoColumnCount. A null grid view leaves _infoColumnCount as it was.
        /// </summary>
        private void CreateColumns(GridView gridView, PlayerViewPluginModel pluginModel) {
            if (gridView == null) {
                return;
            }
            //remove dynamic columns:
            while (gridView.Columns.Count > s_baseColumnCount) {
                gridView.Columns.RemoveAt(s_baseColumnCount);
            }
            this._infoColumnCount = s_baseColumnCount;
            foreach (var cl in pluginModel.Columns) {
                if (cl.UseColumn) {
                    GridViewColumn gridColumn = new GridViewColumn();
                    gridColumn.Header = cl.GUIColumnName;
                    gridColumn.DisplayMemberBinding = new Binding(String.Format("Params[{0}]", cl.DatabaseColumnName));
                    gridView.Columns.Add(gridColumn);
                    ++this._infoColumnCount;
                }
            }
        }

        /// <summary>
        /// Checks unchecked players for one type in both lists; each list is held to the type's
        /// maximum separately.
        /// </summary>
        public void SelectAllPlayers(TypeDesc type, int typeIndex) {
            this.SelectAllPlayers(this.LstTeam1Players, type, typeIndex);
            this.SelectAllPlayers(this.LstTeam2Players, type, typeIndex);
        }

        /// <summary>
        /// Duplicate type ids make Add throw ArgumentException.
        /// </summary>
        private void SetColumnParameters(List<TypeDesc> registeredTypes) {
            this._columnMaxCheckBox.Clear();
            for (int i = 0; i < registeredTypes.Count; ++i) {
                this._columnMaxCheckBox.Add(registeredTypes[i].TypeId.ToString(), registeredTypes[i].MaxSelectedPlayers);
            }
        }

        /// <summary>
        /// Adds one checkbox column per registered type, in registeredTypes order. The cell
        /// template is parsed from XAML text so that the type index i and the column's own index
        /// can be written into its bindings and CommandParameter. The header grid holds a block
        /// checkbox in its first column and the type's friendly name in its second.
        /// </summary>
        private void SetViewsParametersInternal(List<TypeDesc> registeredTypes, GridView gridView) {
            if (gridView != null) {
                for (int i = 0; i < registeredTypes.Count; ++i) {
                    try {
                        StringBuilder cellTemplateStr = new StringBuilder();
                        cellTemplateStr.Append("<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' xmlns:local='clr-namespace:PlayerViewPluginNS;assembly=PlayerViewPlugin'>");
                        cellTemplateStr.Append("<DataTemplate.Resources>");
                        cellTemplateStr.Append("<local:BoolAndBoolMultiConverter x:Key='MultiConverter' />");
                        cellTemplateStr.Append("</DataTemplate.Resources>");
                        cellTemplateStr.Append("<CheckBox IsChecked='{");
                        // Checkbox state is bound two-way to the player's flag for type i.
                        cellTemplateStr.Append(String.Format("Binding Path=UsedForPlugins[{0}], UpdateSourceTrigger=PropertyChanged, Mode=TwoWay", i));
                        // Columns.Count before the Add below equals this column's index once it is
                        // added.
                        cellTemplateStr.Append(String.Format("}}' Command='local:DataCommands.Requery' CommandParameter='{0}' >", gridView.Columns.Count));
                        cellTemplateStr.Append("<CheckBox.IsEnabled>");
                        // The enabled state combines the list's FreePlayers[i], the box's own
                        // IsChecked and the list's BlockColumn[i] through
                        // BoolAndBoolMultiConverter.
                        cellTemplateStr.Append(@"<MultiBinding Converter='{StaticResource MultiConverter}'>");
                        cellTemplateStr.Append(String.Format(@"<Binding Path='FreePlayers[{0}]' RelativeSource='{{RelativeSource Mode=FindAncestor, AncestorType={{x:Type local:PlayerListView}}}}' />", i));
                        cellTemplateStr.Append(@"<Binding Path='IsChecked' RelativeSource='{RelativeSource Self}' />");
                        cellTemplateStr.Append(String.Format(@"<Binding Path='BlockColumn[{0}]' RelativeSource='{{RelativeSource Mode=FindAncestor, AncestorType={{x:Type local:PlayerListView}}}}' />", i));
                        cellTemplateStr.Append(@"</MultiBinding>");
                        cellTemplateStr.Append("</CheckBox.IsEnabled>");
                        cellTemplateStr.Append("</CheckBox>");
                        cellTemplateStr.Append("</DataTemplate>");

                        var headerPanel = new System.Windows.Controls.Grid();
                        headerPanel.ColumnDefinitions.Add(new ColumnDefinition());
                        headerPanel.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

                        // Tag carries the type id that RequeryCommand_Executed uses as the counter
                        // key.
                        TextBlock tb = new TextBlock() { Text = registeredTypes[i].FriendlyName, Margin = new Thickness(5), Tag = registeredTypes[i].TypeId };
                        Grid.SetColumn(tb, 1);
                        headerPanel.Children.Add(tb);

                        var cb = new System.Windows.Controls.CheckBox();
                        cb.VerticalAlignment = VerticalAlignment.Center;
                        cb.Margin = new Thickness(5);
                        // Tag holds the type index, read back as the BlockColumn index by
                        // LstViewPlayerHeaderCheckboxClicked.
                        cb.Tag = i.ToString();
                        cb.ToolTip = "Block column";
                        headerPanel.Children.Add(cb);
                        cb.Click += new RoutedEventHandler(this.LstViewPlayerHeaderCheckboxClicked);

                        GridViewColumn tempColumn = new GridViewColumn() {
                            Header = headerPanel,
                            CellTemplate = (DataTemplate)XamlReader.Parse(cellTemplateStr.ToString())
                        };
                        gridView.Columns.Add(tempColumn);
                    }
                    catch (Exception ex) {
                        // A failure for one type shows a message and skips its column; the loop
                        // continues with the next type.
                        System.Windows.MessageBox.Show(ex.Message, "Player view plug-in", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Resets one list's per-type state to one entry per registered type, in the same order:
        /// zero selected, free and not blocked. FreePlayers and BlockColumn are indexed by type
        /// index; the counter is keyed by type id string.
        /// </summary>
        private void SetPlayerViewParameters(List<TypeDesc> registeredTypes, PlayerListView listView) {
            listView.FreePlayers.Clear();
            listView.SelectedPlayersCount.Clear();
            listView.BlockColumn.Clear();
            foreach (var t in registeredTypes) {
                listView.SelectedPlayersCount[t.TypeId.ToString()] = 0;
                listView.FreePlayers.Add(true);
                listView.BlockColumn.Add(false);
            }
        }

        /// <summary>
        /// Walks the items in view order, after filtering and sorting, and checks unchecked players
        /// until countSelected reaches the maximum. Only players checked in this call count;
        /// players already checked are neither counted nor unchecked. Example: with max 2 and three
        /// unchecked players, the first two are checked, and the third pass sees 2 &gt;= 2, sets
        /// FreePlayers false and returns. If the items run out first, FreePlayers is left
        /// unchanged.
        /// </summary>
        private void SelectAllPlayers(PlayerListView lstView, TypeDesc type, int typeIndex) {
            int countSelected = 0;
            foreach (var item in lstView.Items) {
                if (countSelected >= type.MaxSelectedPlayers) {
                    lstView.FreePlayers[typeIndex] = false;
                    return;
                }
                var playerInfo = item as PlayerInfo;
                // Players with no UsedForPlugins list, or already checked for this type, are
                // skipped.
                if ((playerInfo != null) && (playerInfo.UsedForPlugins != null) && (playerInfo.UsedForPlugins[typeIndex] == false)) {
                    playerInfo.UsedForPlugins[typeIndex] = true;
                    ++countSelected;
                    ++lstView.SelectedPlayersCount[type.TypeId.ToString()];
                }
            }
        }

        /// <summary>
        /// Sets BlockColumn for the header checkbox's type in the PlayerListView that contains it,
        /// found by walking up the visual tree. An unparsable Tag gives index 0, an indeterminate
        /// checkbox changes nothing, and any exception is ignored.
        /// </summary>
        private void LstViewPlayerHeaderCheckboxClicked(object sender, RoutedEventArgs e) {
            try {
                System.Windows.Controls.CheckBox cb = sender as System.Windows.Controls.CheckBox;
                if (cb != null) {
                    DependencyObject parent = cb;
                    while (parent != null && !(parent is PlayerListView)) {
                        parent = VisualTreeHelper.GetParent(parent);
                    }
                    if (parent != null) {
                        int columnIndex = 0;
                        int.TryParse(cb.Tag.ToString(), out columnIndex);
                        PlayerListView listView = parent as PlayerListView;
                        if (cb.IsChecked.HasValue) {
                            listView.BlockColumn[columnIndex] = cb.IsChecked.Value;
                        }
                    }
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Sorts the clicked list by a column whose header text is in _columnToProperty. Clicking
        /// the column the list is already sorted by reverses the direction; otherwise sorting
        /// starts ascending. The number column uses PlayerComparerByNumber as CustomSort and other
        /// columns a single SortDescription. Each click clears both, so only one kind applies.
        /// </summary>
        private void LstViewPlayerHeaderClicked(object sender, RoutedEventArgs e) {
            GridViewColumnHeader column = e.OriginalSource as GridViewColumnHeader;
            ListView listView = sender as ListView;
            if (listView != null && (column != null) && column.Column != null && (column.Column.Header != null)
                && this._columnToProperty.ContainsKey(column.Column.Header.ToString())) {
                string propertyName = this._columnToProperty[column.Column.Header.ToString()];
                //remove sortdescriptions (if exists)
                ListCollectionView lsView = listView.ItemsSource as ListCollectionView;
                if (lsView != null) {
                    ListSortDirection sortDir = ListSortDirection.Ascending;
                    if ((lsView.SortDescriptions.Count == 1) && (string.Compare(propertyName, lsView.SortDescriptions[0].PropertyName, true) == 0)) {
                        sortDir = lsView.SortDescriptions[0].Direction == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                    } else if (lsView.CustomSort != null) {
                        PlayerComparerByNumber comparer = lsView.CustomSort as PlayerComparerByNumber;
                        if (comparer != null) {
                            sortDir = comparer.Direction == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                        }
                    }
                    lsView.SortDescriptions.Clear();
                    lsView.CustomSort = null;
                    if (string.Compare(propertyName, "Number", true) == 0) {
                        //add custom comparer - know how to sort 20 after 19
                        lsView.CustomSort = new PlayerComparerByNumber(sortDir);
                    } else {
                        lsView.SortDescriptions.Add(new SortDescription(propertyName, sortDir));
                    }
                }
            }
        }

        /// <summary>
        /// Makes the list view the mouse went down in the active one, with a border and full
        /// opacity. The previously active list, if different, loses its border and is dimmed.
        /// </summary>
        private void LstTeam1Players_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.Controls.ListView lstView = e.Source as System.Windows.Controls.ListView;
            if (lstView != null) {
                if ((this._selectedListView != null) && (lstView != this._selectedListView)) {
                    this._selectedListView.BorderThickness = new Thickness(0);
                    this._selectedListView.Opacity = s_inactiveTeamOpacity;
                }
                lstView.BorderThickness = new Thickness(2);
                this._selectedListView = lstView;
                this._selectedListView.Opacity = 1;

                e.Handled = false; //for selecting some controls on wnd
            }
        }

        /// <summary>
        /// Runs when a cell checkbox is clicked. The parameter is the checkbox column's index, and
        /// the type id is read from the Tag of the first TextBlock in that column's header. The
        /// count goes up on check and down on uncheck. FreePlayers for the type index (column index
        /// minus _infoColumnCount) stays true only while the count is below the maximum. Example:
        /// max 3 with two checked; checking a third gives count 3 and FreePlayers turns false, and
        /// unchecking one makes it true again.
        /// </summary>
        private void RequeryCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
            try {
                if ((e == null) || (e.Parameter == null)) {
                    return;
                }

                int columnIndex = 0;
                int.TryParse(e.Parameter.ToString(), out columnIndex);

                DependencyObject parent = e.OriginalSource as DependencyObject;
                while (parent != null && !(parent is PlayerListView)) {
                    parent = VisualTreeHelper.GetParent(parent);
                }
                if (parent != null) {
                    System.Windows.Controls.CheckBox cb = e.OriginalSource as System.Windows.Controls.CheckBox;
                    PlayerListView listView = parent as PlayerListView;

                    var headerTemplate = (listView.View as GridView).Columns[columnIndex].Header as Grid;
                    if (headerTemplate != null) {
                        int textBlockIndex = 0;
                        while (textBlockIndex < headerTemplate.Children.Count && !(headerTemplate.Children[textBlockIndex] is TextBlock)) {
                            ++textBlockIndex;
                        }
                        if (textBlockIndex < headerTemplate.Children.Count) {
                            var tb = headerTemplate.Children[textBlockIndex] as TextBlock;
                            var typeId = tb.Tag?.ToString() ?? string.Empty;

                            if (cb.IsChecked == true) {
                                ++listView.SelectedPlayersCount[typeId];
                            }
                            else {
                                --listView.SelectedPlayersCount[typeId];
                            }
                            listView.FreePlayers[(columnIndex - this._infoColumnCount)] = (listView.SelectedPlayersCount[typeId] < this._columnMaxCheckBox[typeId]);
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Missing keys, an out-of-range index or a source that is not a checkbox raise
                // exceptions, which are reported here.
                System.Windows.MessageBox.Show(ex.Message, "Player view plug-in", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Team 1 starts as the active list and team 2 starts dimmed.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            this._selectedListView = this.LstTeam1Players;
            this._selectedListView.BorderThickness = new Thickness(2);
            this._selectedListView.Opacity = 1;
            this.LstTeam2Players.Opacity = s_inactiveTeamOpacity;
        }

        /// <summary>
        /// Remembers each list's selected player, calls the plugin's FillView, then reselects those
        /// players by number; errors are shown in a message box.
        /// </summary>
        private void btnUpdateData_Click(object sender, RoutedEventArgs e) {
            try {
                if (this.Plugin != null) {
                    PlayerInfo team1Selected = this.LstTeam1Players.SelectedItem as PlayerInfo;
                    PlayerInfo team2Selected = this.LstTeam2Players.SelectedItem as PlayerInfo;
                    this.Plugin.FillView();
                    this.SelectItem(this.LstTeam1Players, team1Selected);
                    this.SelectItem(this.LstTeam2Players, team2Selected);
                }
            }
            catch (System.Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, "PlayerView plug-in", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Selects the first row of each list.
        /// </summary>
        public void SelecteItems() {
            this.LstTeam1Players.SelectedIndex = 0;
            this.LstTeam2Players.SelectedIndex = 0;
        }

        /// <summary>
        /// Selects the first player whose Number equals the remembered one. If none matches and
        /// nothing is selected, it falls back to the first row; with no remembered player it does
        /// nothing.
        /// </summary>
        private void SelectItem(PlayerListView listView, PlayerInfo playerInfo) {
            if (listView != null && playerInfo != null) {
                foreach (PlayerInfo pi in listView.Items) {
                    if (pi.Number == playerInfo.Number) {
                        listView.SelectedItem = pi;
                        break;
                    }
                }
                if (listView.SelectedItem == null) {
                    listView.SelectedIndex = 0;
                }
            }
        }
    }

    /// <summary>
    /// Holds a team's display data; Id is fixed at construction.
    /// </summary>
    public class TeamInfo {
        private static readonly string s_name = "Name";
        private static readonly string s_teamLogo = "Logo";

        public string Name {
            get; set;
        }
        public string LogoPath {
            get; set;
        }
        public string Id {
            get;private set;
        }

        public TeamInfo(string id) {
            this.Id = id;
        }

        /// <summary>
        /// Reads the name from the "Name" entry and resolves the "Logo" entry to a full path
        /// through the plugin. A missing name sets Name to null; a missing logo, or a GetFullPath
        /// that throws, leaves LogoPath unchanged.
        /// </summary>
        public void FromParams(Dictionary<string, string> teamParams, PlayerViewPlugin plugin) {
            if (teamParams == null) {
                throw new ArgumentNullException("teamParams");
            }
            if (plugin == null) {
                throw new ArgumentNullException("plugin");
            }
            string name;
            teamParams.TryGetValue(s_name, out name);
            this.Name = name;
            string logoPath;
            if (teamParams.TryGetValue(s_teamLogo, out logoPath)) {
                try {
                    this.LogoPath = plugin.GetFullPath(logoPath);
                }
                catch {
                }
            }
        }
    }
}
