/*
 * Hosts a view bound to TimeMgr.VhlInfoInternal, and its Initialize and Deinitialize do nothing
 * beyond a null check.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.Primitives;
namespace LorriTix
{
    #region TableFoulsControl

    /// <summary>
    /// Interaction logic for TableFoulsControl.xaml
    /// </summary>
    public partial class TableFoulsControl : UserControl
    {
        TimeMgr _timeMgr;
    
        public TableFoulsControl(TimeMgr timeMgr)
        {
        
            _timeMgr = timeMgr;
            // DataContext is set before InitializeComponent, so bindings created while the XAML
            // loads already see the shared object.
            DataContext =_timeMgr.VhlInfoInternal;
            InitializeComponent();
        
        }
        /// <summary>
        /// Initialization
        /// </summary>
        public void Initialize()
        {
            if (_timeMgr == null)
                return;
        }
        /// <summary>
        /// Deinitialization
        /// </summary>
        public void Deinitialize()
        {
            if (_timeMgr == null)
                return;
        }

    
    }

    #endregion
}
