/*
 * A title window variant with no template checks of its own. `CheckXamlInternal` always clears the
 * list and reports `PluginState.Ok`. It also has no restricted names and nothing to reset, and it
 * rejects only a null control. `SetVisibility` posts the change to the control's dispatcher with
 * `BeginInvoke`, so it may be called from any thread and returns before the change is applied.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace TitlePluginsInterfaces
{
    public class CellWindowBase : TitleWindowBase
    {
        #region Public methods
        public void SetVisibility(Visibility visibility)
        {
            m_titleWndCtrl.Dispatcher.BeginInvoke(
                (Action)(() => m_titleWndCtrl.Visibility = visibility));
        }
        #endregion
        #region Internal methods
        /// <summary>
        /// Checks parameters values correctness
        /// </summary>
        protected override void CheckXamlInternal(string fileName,
            List<AbsentElementDesc> absentElements, out PluginState state)
        {
            absentElements.Clear();
            state = PluginState.Ok;
        }
        /// <summary>
        /// Fills restricted elements names container
        /// </summary>
        protected override void FillRestrictedNames()
        {
        }
        /// <summary>
        /// Loads user control
        /// </summary>
        protected override void LoadCtrlsInternal(UserControl ctrl)
        {
            // A non-null control is accepted without any further loading.
            if(ctrl == null)
                throw new NotSupportedException();
        }
        /// <summary>
        /// Resets control to default state
        /// </summary>
        protected override void ResetCtrlsInternal()
        {
        }
        #endregion
    }
}
