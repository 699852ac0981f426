/*
 * Main window of a desktop client that connects to a graph scheduler and shows one tab per base
 * graph found on its servers. From these tabs the user creates, edits, loads, saves and removes
 * base graphs and the timed tasks built from them. Loading the form creates the scheduler objects,
 * reads window size, the auto-connect flag and per-graph folders from an XML settings file, and
 * may connect at once. Closing disconnects and writes those settings back. Connecting fills the
 * tabs and starts a background thread that, once per interval, runs on the UI thread to refresh
 * the selected tab's graph state and log. Each task is a sub-graph cloned from a base graph's XML
 * with a new output file name, wrapped in a scheduler task and added to the schedule, under locks
 * on the tab control and the scheduler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using SLGraphClient;
using System.Xml;
using System.Xml.Linq;

using System.IO;
using System.Text;
using SLMessageQueue2Lib;
using System.Threading;
using System.Security;
using System.Diagnostics;

namespace TelvaVo
{
	/// <summary>
	/// Holds the scheduler session, the update thread and the saved per-graph folder map as fields.
	/// Most handlers act on the tab currently selected in schedulesTabCtrl and take that tab's
	/// first control as its ScheduleCtrl.
	/// </summary>
	public class MainForm : Form
	{
		/// <summary>
		/// When true, disconnecting or closing while any tab has task rows first shows WarningForm.
		/// The dialog's DontShowMsg option turns this off, and the value is saved to the settings
		/// file and read back from it.
		/// </summary>
		private bool m_bShowWrnMessage = true;

		/// <summary>
		/// Address passed to Connect. It starts as localhost and is replaced by the address chosen
		/// in SchedulerForm; it is not written to the settings file.
		/// </summary>
		private string m_schedulerAddress = "localhost";

		/// <summary>
		/// Software id passed to CheckSoftwareId when a host's registration is checked.
		/// </summary>
		private const UInt32 _cStreamCaptureId = 0x00003031;
		public string SchedulerAddress
		{
			get
			{
				return m_schedulerAddress;
			}
			set
			{
				m_schedulerAddress = value;
			}
		}

		public static MainForm This;

		/// <summary>
		/// Total time, in milliseconds, that stopGraphStateUpdate waits for the update thread to
		/// end. The wait is split into ten Join slices of a tenth each, so 1000 gives ten waits of
		/// 100 ms.
		/// </summary>
		public static int s_threadWaitTime = 1000;
		/// <summary>
		/// Pause, in milliseconds, between two refresh passes of the graph state update thread.
		/// Setting the stop event ends the pause early.
		/// </summary>
		public static int s_updateThreadWaitTime = 1000;

		public SLGScheduler Scheduler
		{
			get
			{
				return m_scheduler;
			}
		}

		/// <summary>
		/// Message-server connection, or null when it could not be created. FileNameForm receives
		/// it, and checkSoftwareID looks on it for the remote security interface.
		/// </summary>
		private ISLMSConnection m_msConnecton; // for FileNameForm
		/// <summary>
		/// Counter appended to a base graph name to form sub-graph names. It only grows while the
		/// form lives, so names such as Base_0 and Base_1 are tried in turn until a free one is
		/// found.
		/// </summary>
		private int m_graphNum;
		/// <summary>
		/// Read from the settings file, and changed in SchedulerForm. When true, loading the form
		/// connects at once.
		/// </summary>
		private bool m_bAutoConnect;
		/// <summary>
		/// Maps a graph name to its ScheduleDesc (name and last used folder). It is loaded from the
		/// settings, rebuilt from the open tabs on disconnect and saved on close, and it seeds each
		/// new tab's PrevFolder.
		/// </summary>
		private Dictionary<string, ScheduleDesc> m_schedulesDescDict;
		/// <summary>
		/// Background thread that refreshes the selected tab. It is null when no thread is running.
		/// </summary>
		private Thread m_graphStateUpdateThread;
		/// <summary>
		/// Set to ask the update thread to stop, and reset before each start.
		/// </summary>
		private ManualResetEvent m_updateThreadStopEvent;
		/// <summary>
		/// Scheduler session object. It also serves as the lock for scheduler and server calls that
		/// take several steps.
		/// </summary>
		private SLGScheduler m_scheduler;

		private System.ComponentModel.IContainer components;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem fileToolStripMenuItem;
		private ToolStripMenuItem exitToolStripMenuItem;
		private ToolStripMenuItem helpToolStripMenuItem;
		private ToolStripMenuItem aboutToolStripMenuItem;
		private ToolStrip toolStrip1;
		private ToolStripButton toolBtnConnect;
		private ToolStripButton toolBtnAddGraph;
		private SplitContainer splitContainerMain;
		private TabControl schedulesTabCtrl;
		private ListBox listBoxGraphParam;
		private ToolStripButton toolBtnEditGraph;
		private ToolStripMenuItem scheduleToolStripMenuItem;
		private ToolStripMenuItem addRecordToolStripMenuItem;
		private ToolStripButton toolBtnRemoveGraph;
		private ToolStripMenuItem removeRecordToolStripMenuItem;
		private ToolStripButton toolBtnScheduler;
		private ToolStripButton toolBtnDisconnect;
		private ToolStripMenuItem removeAllRecordsToolStripMenuItem;
		private ToolStripButton toolBtnAddRecord;
		private ToolStripButton toolBtnRemoveRecord;
		private ToolStripButton toolBtnRemoveAllRecords;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem connectToolStripMenuItem;
		private ToolStripMenuItem disconnectToolStripMenuItem;
		private ToolStripMenuItem selectSchedulerToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem graphToolStripMenuItem;
		private ToolStripMenuItem addGraphToolStripMenuItem;
		private ToolStripMenuItem editGraphToolStripMenuItem;
		private ToolStripMenuItem removeGraphToolStripMenuItem;
		private ContextMenuStrip contextMenuGraphParam;
		private ToolStripMenuItem clearAllToolStripMenuItem;
		private ToolStripMenuItem optionsToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem selectAlToolStripMenuItem;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripMenuItem modifyRecordToolStripMenuItem;
		private ToolStripButton toolBtnModifyRecord;
		private ToolStripButton toolBtnLoadGraph;
		private ToolStripButton toolBtnSaveGraph;
		private ToolStripMenuItem loadGraphToolStripMenuItem;
		private ToolStripMenuItem saveGraphToolStripMenuItem;
		private ToolStripButton toolBtnLoadRecord;
		private ToolStripButton toolBtnSaveCurrent;
		private ToolStripMenuItem loadTasksToolStripMenuItem;
		private ToolStripMenuItem saveCurrentTaskToolStripMenuItem;
		private ToolStripButton toolBtnSaveAllTasks;
		private ToolStripMenuItem saveAllTasksToolStripMenuItem;

		/// <summary>
		/// Builds the controls, then asks the default directories service for a starting folder for
		/// the graph and task file dialogs. Any failure here is not reported and leaves that folder
		/// empty.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();

			try
			{
				SLRegServiceLib.ISLDefaultDirectories defaultDir_ = new SLRegServiceLib.SLDefaultDirectories();
				if (defaultDir_ != null)
				{
					_initDirectory = defaultDir_.GetDefaultDirectory();
					defaultDir_.GetSettingsDirectory();
				}
			}
			catch (Exception ex)
			{
				string str = ex.Message;
			}
		}

		/// <summary>
		/// Creates the scheduler, the stop event and an empty folder map. If any of these steps
		/// throws, the error is shown and false is returned, and MainForm_Load then closes the
		/// form.
		/// </summary>
		private bool initialize()
		{
			try
			{
				if ((m_scheduler = new SLGScheduler()) == null)
				{
					MessageBox.Show(this, Properties.Resources.Err_Scheduler_UnableToCreate,
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				if ((m_updateThreadStopEvent = new ManualResetEvent(false)) == null)
				{
					MessageBox.Show(this, Properties.Resources.Err_Initialization_CriticalFail,
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				if ((m_schedulesDescDict = new Dictionary<string, ScheduleDesc>()) == null)
				{
					MessageBox.Show(this, Properties.Resources.Err_Initialization_CriticalFail,
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			// A missing message server is reported but does not stop the form. m_msConnecton stays
			// null, true is returned, FileNameForm gets null, and checkSoftwareID treats every
			// host as registered.
			try
			{
				m_msConnecton = new SLMSConnection();
			}
			catch (COMException ex)
			{
				m_msConnecton = null;
				MessageBox.Show(this, String.Format("{0}.\n\n{1}", Properties.Resources.Err_MessageServer_Absent, ex.Message),
					Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return true;
			}

			return true;
		}

		/// <summary>
		/// Releases what initialize created. The COM connection is released explicitly so its
		/// reference is dropped at once rather than at a later garbage collection. Closing calls
		/// this only after the settings are saved, because saving reads m_schedulesDescDict.
		/// </summary>
		private void deinitialize()
		{
			if (m_schedulesDescDict != null)
			{
				m_schedulesDescDict.Clear();
				m_schedulesDescDict = null;
			}

			if (m_updateThreadStopEvent != null)
			{
				m_updateThreadStopEvent.Close();
				m_updateThreadStopEvent = null;
			}

			m_scheduler = null;

			if (m_msConnecton != null)
			{
				if (Marshal.IsComObject(m_msConnecton))
					Marshal.ReleaseComObject(m_msConnecton);
				m_msConnecton = null;
			}
		}

		/// <summary>
		/// Returns whether hostName is registered for this software. With no message server, or if
		/// the check throws, the host counts as registered. False comes only from a connection
		/// without the security interface or from a zero result.
		/// </summary>
		private bool checkSoftwareID(string hostName)
		{
			try
			{
				// obtain pointer to RemoteSecurity to call CheckSoftwareId()
				if (null == m_msConnecton)
				{
					return true;
				}
				var rs = m_msConnecton as ISLRemoteSecurity;
				if (rs == null) // no interface
				{
					return false;
				}
				int nResult;
				// A nonzero nResult means the host is registered. For example, 0 makes this method
				// return false, and the callers then show the registration error.
				rs.CheckSoftwareId(hostName, _cStreamCaptureId, out nResult);
				return nResult != 0;
			}
			catch
			{
			}
			return true;
		}

		/// <summary>
		/// Folder last used by the graph and task file dialogs. Each accepted dialog replaces it
		/// with the folder of the chosen file.
		/// </summary>
		private string _initDirectory = String.Empty;

		/// <summary>
		/// Initializes, checks that the local host is registered, then reads the settings from an
		/// XML file in the settings folder. An absent attribute falls back to the current value, so
		/// a file with only the root element leaves size and splitter unchanged and auto-connect
		/// off.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			if (!initialize())
			{
				Close();
			}

			if (!checkSoftwareID("localhost"))
			{
				MessageBox.Show(this, Properties.Resources.Err_No_RegistrationLocalhost,
					Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				Close();
			}

			// The file name is first built under the local application data folder, then built
			// again under the settings directory reported by the default directories service.
			var defaultDir = new SLRegServiceLib.SLDefaultDirectories();
			string configFileName = String.Format("{0}\\{1}{2}{3}",
				Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
				Properties.Resources.Path_ApplSettings,
				Application.ProductName,
				Properties.Resources.ConfigFile_Ext);

			if (defaultDir != null)
			{
				configFileName = String.Format("{0}\\{1}{2}{3}",
					defaultDir.GetSettingsDirectory(),
					Properties.Resources.Path_ApplSettings,
					Application.ProductName,
					Properties.Resources.ConfigFile_Ext);
			}

			try
			{
				XDocument doc = XDocument.Load(configFileName);
				XElement el = doc?.Root;
				// The root name is compared without regard to case. A file with a different root
				// is ignored and all defaults remain.
				if (el != null && 0 == String.Compare(el.Name.LocalName, Properties.Resources.XmlRootElement, true))
				{
					// Attribute values must parse as bool or int. A bad value raises
					// FormatException, which is shown below and stops reading the remaining
					// settings.
					m_bAutoConnect = bool.Parse(el.Attribute(Properties.Resources.XmlAttrAutoConnect)?.Value ?? "false");

					Width = int.Parse(el.Attribute(Properties.Resources.XmlAttrMainWidth)?.Value ?? Width.ToString());
					Height = int.Parse(el.Attribute(Properties.Resources.XmlAttrMainHeight)?.Value ?? Height.ToString());
					splitContainerMain.SplitterDistance = int.Parse(el.Attribute(Properties.Resources.XmlAttrInfoHeight)?.Value ?? splitContainerMain.SplitterDistance.ToString());
					m_bShowWrnMessage = bool.Parse(el.Attribute(Properties.Resources.XmlAttrShowWrnMsg)?.Value ?? "true");
					// Schedule elements become the folder map, keyed by name. A duplicate or
					// missing name throws an ArgumentException, which is caught below;
					// m_schedulesDescDict then keeps the empty map from initialize and
					// auto-connect is skipped.
					m_schedulesDescDict = el.Elements(Properties.Resources.XmlElementSchedule)
						.Select(x => new ScheduleDesc()
						{
							Name = x.Attribute(Properties.Resources.XmlAttrName)?.Value,
							FolderPath = x.Attribute(Properties.Resources.XmlAttrFolderPath)?.Value
						})
						.ToDictionary(x => x.Name, x => x);
					// Connecting only after every setting is read lets the tabs built during the
					// fill pick up their saved folders.
					if (m_bAutoConnect)
					{
						connect();
					}
				}
			}
			catch (XmlException ex)
			{
				MessageBox.Show(this, String.Format(Properties.Resources.Err_Exception_Xml, ex.Message),
					Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (ArgumentException ex)
			{
				MessageBox.Show(this, String.Format(Properties.Resources.Err_Exception_InvalidFileName, ex.Message),
					Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (PathTooLongException ex)
			{
				MessageBox.Show(this, String.Format(Properties.Resources.Err_Exception_FileNameTooLong, ex.Message),
					Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (DirectoryNotFoundException ex)
			{
				MessageBox.Show(this, String.Format(Properties.Resources.Err_Exception_Directory_NotFound, ex.Message),
					Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (UnauthorizedAccessException ex)
			{
				MessageBox.Show(this, String.Format(Properties.Resources.Err_Exception_UnAuth_Access, ex.Message),
					Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (NotSupportedException)
			{
				MessageBox.Show(this, Properties.Resources.Err_Exception_NotSupported,
					Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (SecurityException ex)
			{
				MessageBox.Show(this, String.Format(Properties.Resources.Err_Exception_Security, ex.Message),
					Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (FormatException ex)
			{
				MessageBox.Show(this, String.Format(Properties.Resources.Err_Exception_Format_Wrong, ex.Message),
					Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (OverflowException) // intentially ignore
			{
			}
			catch (Exception) // intentially ignore
			{
			}
		}

		/// <summary>
		/// Asks for confirmation when tasks exist, disconnects, then saves the settings and
		/// releases resources. Cancel on the warning keeps the form open and skips every later
		/// step.
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (m_bShowWrnMessage && getTotalItemCount() != 0)
			{
				WarningForm dialog = new WarningForm();
				if (dialog.ShowDialog(this) == DialogResult.Cancel)
				{
					e.Cancel = true;
					return;
				}
				// The choice is stored before saving, so the file written below holds it.
				m_bShowWrnMessage = !dialog.DontShowMsg;
			}
			// Disconnect must come first: it rebuilds m_schedulesDescDict from the open tabs, and
			// that map is what gets saved.
			disconnect();

			try
			{
				var defaultDir = new SLRegServiceLib.SLDefaultDirectories();
				// Settings folder built the same way as in MainForm_Load. It is created if missing
				// so that Save can write into it.
				string unitDir = String.Format("{0}\\{1}",
					Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
					Properties.Resources.Path_ApplSettings);
				if (defaultDir != null)
				{
					unitDir = String.Format("{0}\\{1}",
						defaultDir.GetSettingsDirectory(),
						Properties.Resources.Path_ApplSettings);
				}
				if (!Directory.Exists(unitDir))
				{
					Directory.CreateDirectory(unitDir);
				}
				// Plain concatenation that yields the same name MainForm_Load builds: settings
				// folder, separator, Path_ApplSettings, product name and extension joined.
				string configFileName = unitDir + Application.ProductName + Properties.Resources.ConfigFile_Ext;
				try
				{
					// Writes the same attributes that MainForm_Load reads, plus one Schedule
					// element for each entry in the folder map.
					XElement root = new XElement(Properties.Resources.XmlRootElement,
						new XAttribute(Properties.Resources.XmlAttrAutoConnect, m_bAutoConnect.ToString()),
						new XAttribute(Properties.Resources.XmlAttrMainWidth, Width.ToString()),
						new XAttribute(Properties.Resources.XmlAttrMainHeight, Height.ToString()),
						new XAttribute(Properties.Resources.XmlAttrInfoHeight, splitContainerMain.SplitterDistance.ToString()),
						new XAttribute(Properties.Resources.XmlAttrShowWrnMsg, m_bShowWrnMessage.ToString()),
						m_schedulesDescDict.Values.Select(x => new XElement(Properties.Resources.XmlElementSchedule,
							new XAttribute(Properties.Resources.XmlAttrName, x.Name),
							new XAttribute(Properties.Resources.XmlAttrFolderPath, x.FolderPath)))
						);
					root.Save(configFileName);
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, String.Format(Properties.Resources.Err_Exception_Config_Save, ex.Message),
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				// Runs even when saving failed, because the save error is caught inside.
				deinitialize();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Resets the stop event, then starts a new update thread with the form as its argument. If
		/// starting fails, the field is set to null so stopGraphStateUpdate has nothing to join.
		/// </summary>
		private void startGraphStateUpdate()
		{
			try
			{
				m_updateThreadStopEvent.Reset();
				m_graphStateUpdateThread = new Thread(GraphStateUpdateThreadStart);
				m_graphStateUpdateThread.Start(this);
			}
			catch (OutOfMemoryException ex)
			{
				MessageBox.Show(this, String.Format(Properties.Resources.Err_Exception_Thread_OutofMem, ex.Message),
					Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				m_graphStateUpdateThread = null;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				m_graphStateUpdateThread = null;
			}
		}

		/// <summary>
		/// Sets the stop event and waits for the thread in ten slices, pumping messages between
		/// them. The pumping is needed because the thread runs its work through Invoke on this UI
		/// thread; a plain blocking Join would leave a pending Invoke waiting on a thread that
		/// never answers.
		/// </summary>
		private void stopGraphStateUpdate()
		{
			try
			{
				m_updateThreadStopEvent.Set();
				if (m_graphStateUpdateThread != null)
				{
					Boolean terminated = false;
					int i = 0;
					// With s_threadWaitTime at 1000, this is up to ten Joins of 100 ms each, about
					// one second in all before Abort.
					while (!terminated && i++ < 10)
					{
						Application.DoEvents();
						terminated = m_graphStateUpdateThread.Join(MainForm.s_threadWaitTime / 10);
					}
					if (!terminated)
					{
						// The thread start method catches the ThreadAbortException this raises.
						m_graphStateUpdateThread.Abort();
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// Cleared in every case, so a later start always creates a fresh thread.
				m_graphStateUpdateThread = null;
			}
		}

		/// <summary>
		/// Static entry point that casts the argument back to the form and runs its loop. An abort
		/// is swallowed; any other exception ends the loop and clears the form's thread field.
		/// </summary>
		private static void GraphStateUpdateThreadStart(Object obj)
		{
			MainForm form = obj as MainForm;
			try
			{
				if (form != null)
				{
					form.graphStateUpdateThread();
				}
			}
			catch (ThreadAbortException) // intentially ignore
			{
			}
			catch (Exception) // intentially ignore
			{
				form.m_graphStateUpdateThread = null;
			}
		}

		/// <summary>
		/// Runs at least one pass, then one every s_updateThreadWaitTime ms until the stop event is
		/// set. Each pass runs on the UI thread through Invoke, so the control calls inside happen
		/// on the thread that owns the controls.
		/// </summary>
		private void graphStateUpdateThread()
		{
			do
			{
				Action action = new Action(() =>
				{
					// This lambda runs inside Invoke, so InvokeRequired is false and the selected
					// tab is read directly.
					TabPage tabPage = getSelectedTab();
					lock (schedulesTabCtrl)
					{
						if (tabPage != null && tabPage.Controls.Count > 0)
						{
							// A tab's first control is its ScheduleCtrl, as processBaseGraph
							// places it.
							var schedule = tabPage.Controls[0] as ScheduleCtrl;
							if (schedule != null)
							{
								schedule.updateGraphState();
								// updateLog returns true when the tab's log changed, and only then
								// is the list box rebuilt.
								if (schedule.updateLog())
								{
									updateScheduleLog(schedule);
								}
							}
						}
					}
				});
				Invoke(action);
			} while (!m_updateThreadStopEvent.WaitOne(MainForm.s_updateThreadWaitTime, false));
		}

		/// <summary>
		/// Rebuilds the bottom list box from its old first line, normally the parameter summary
		/// from schedulesTabCtrl_SelectedIndexChanged, followed by the tab's log lines. On the UI
		/// thread it runs inline; from another thread it is posted with BeginInvoke. Before the
		/// window handle exists it does nothing.
		/// </summary>
		public void updateScheduleLog(ScheduleCtrl ctrl)
		{
			if (!IsHandleCreated)
			{
				return;
			}
			Action action = new Action(() =>
			{
				try
				{
					// Only the first line survives the rebuild. For example, a summary plus three
					// old log lines becomes the summary plus the current log lines.
					String s = null;
					if (listBoxGraphParam.Items.Count > 0)
					{
						s = listBoxGraphParam.Items[0] as String;
					}
					listBoxGraphParam.Items.Clear();
					if (!String.IsNullOrEmpty(s))
					{
						listBoxGraphParam.Items.Add(s);
					}
					listBoxGraphParam.Items.AddRange(ctrl.LogLst.ToArray());
				}
				catch (SystemException ex)
				{
					MessageBox.Show(this, String.Format(Properties.Resources.Err_Exception_Log_Update, ex.Message),
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			});
			if (InvokeRequired)
			{
				BeginInvoke(action);
			}
			else
			{
				action.Invoke();
			}
		}

		private delegate TabPage getSelectedTabDelegate();
		/// <summary>
		/// Returns the selected tab from any thread. On the UI thread it reads the tab directly,
		/// elsewhere it calls itself through a synchronous Invoke, and it returns null before the
		/// handle exists because Invoke needs one.
		/// </summary>
		public TabPage getSelectedTab()
		{
			if (!InvokeRequired)
			{
				return schedulesTabCtrl.SelectedTab;
			}
			else if (IsHandleCreated)
			{
				return Invoke(new getSelectedTabDelegate(getSelectedTab)) as TabPage;
			}
			return null;
		}

		/// <summary>
		/// Sums the rows of every tab's schedule list. A nonzero total triggers the warning before
		/// a disconnect or close.
		/// </summary>
		private int getTotalItemCount()
		{
			int itemCount = 0;
			lock (schedulesTabCtrl)
			{
				foreach (TabPage tab in schedulesTabCtrl.TabPages)
				{
					if (tab.Controls.Count > 0)
					{
						var ctrl = tab.Controls[0] as ScheduleCtrl;
						if (ctrl != null)
						{
							itemCount += ctrl.ScheduleView.Items.Count;
						}
					}
				}
			}
			return itemCount;
		}

		/// <summary>
		/// A left mouse button on a schedule list opens the selected task for editing.
		/// </summary>
		public void scheduleView_MouseButtonEventHandler(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				editRecord();
			}
		}

		/// <summary>
		/// Delete removes the selected task and Return edits it; both act on the selected tab.
		/// </summary>
		public void scheduleView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				removeRecord();
			}
			if (e.KeyCode == Keys.Return)
			{
				editRecord();
			}
		}

		/// <summary>
		/// Refreshes the log for the selected tab, then sets the task commands from the list that
		/// raised the event. Per-task commands need a selected row; the all-task commands need any
		/// rows.
		/// </summary>
		public void scheduleView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			ListView scheduleView_ = sender as ListView;

			TabPage selectedTab = getSelectedTab();
			if (selectedTab != null && selectedTab.Controls.Count > 0)
			{
				var schedule = selectedTab.Controls[0] as ScheduleCtrl;
				if (schedule != null)
				{
					schedule.updateLog();
					updateScheduleLog(schedule);
				}
			}

			// Update the tab menus
			if (null != scheduleView_)
			{
				EnableTaskMenuItems(scheduleView_.SelectedItems.Count != 0, scheduleView_.Items.Count != 0);
			}
		}

		/// <summary>
		/// Toggles each menu item together with its toolbar twin. enableCurrent governs saving,
		/// modifying and removing one task; enableAll governs save-all and remove-all.
		/// </summary>
		private void EnableTaskMenuItems(bool enableCurrent, bool enableAll)
		{
			saveCurrentTaskToolStripMenuItem.Enabled = toolBtnSaveCurrent.Enabled = modifyRecordToolStripMenuItem.Enabled = toolBtnModifyRecord.Enabled =
				removeRecordToolStripMenuItem.Enabled = toolBtnRemoveRecord.Enabled = enableCurrent;
			saveAllTasksToolStripMenuItem.Enabled = toolBtnSaveAllTasks.Enabled = removeAllRecordsToolStripMenuItem.Enabled = toolBtnRemoveAllRecords.Enabled = enableAll;
		}

		/// <summary>
		/// Checks the address of each server and shows a single message listing every unregistered
		/// address, one per line. Nothing is shown when all of them pass.
		/// </summary>
		private void checkAllServersSoftwareId()
		{
			try
			{
				lock (m_scheduler)
				{
					StringBuilder unregisteredComputerList = new StringBuilder();
					foreach (SLGServer server in m_scheduler.EnumerateServers())
					{
						if (!checkSoftwareID(server.Address))
							unregisteredComputerList.AppendLine(server.Address);
					}

					if (!String.IsNullOrEmpty(unregisteredComputerList.ToString()))
					{
						MessageBox.Show(this, String.Format(Properties.Resources.Err_No_Registration, unregisteredComputerList.ToString()),
							Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			catch (InvalidOperationException ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Refreshes graphs, tasks, schedule and devices from the scheduler, then builds a tab for
		/// each base graph. Any failure clears all tabs again so no partial list is left, shows a
		/// message and returns without the selection refresh.
		/// </summary>
		private void fillSchedulesTabCtrl()
		{
			// after server connection established it's time to fill GUI pieces with retrieved information
			if (null == m_scheduler)
			{
				return;
			}
			lock (schedulesTabCtrl)
			{
				schedulesTabCtrl.TabPages.Clear();
			}

			try
			{
				lock (m_scheduler)
				{
					// Graphs are refreshed on every server before the task list and the schedule.
					// A second pass then refreshes devices and each graph before tabs are built
					// from them.
					foreach (SLGServer server in m_scheduler.EnumerateServers())
					{
						server.UpdateGraphs();
					}
					m_scheduler.UpdateTaskList();
					m_scheduler.Schedule.Update();
					foreach (SLGServer server in m_scheduler.EnumerateServers())
					{
						server.UpdateInputDevices();
						server.UpdateOutputDevices();
						foreach (SLGGraph graph in server.EnumerateGraphs())
						{
							graph.Update();
							processGraph(server, graph);
						}
					}
				}
			}
			catch (InvalidOperationException ex)
			{
				lock (schedulesTabCtrl)
				{
					schedulesTabCtrl.TabPages.Clear();
				}
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			catch (Exception)
			{
				lock (schedulesTabCtrl)
				{
					schedulesTabCtrl.TabPages.Clear();
				}
				MessageBox.Show(this, Properties.Resources.Err_CantFillSchedulesTabCtrl,
					Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// The selection handler is run by hand to fill the list box and set the commands for
			// whichever tab is now selected.
			schedulesTabCtrl_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// Only base graphs become tabs. Sub-graphs made for tasks, and graphs whose names lack the
		/// prefixes, are ignored.
		/// </summary>
		private void processGraph(SLGServer server, SLGGraph graph)
		{
			if (isBaseGraph(graph.Name))
			{
				processBaseGraph(server, graph);
			}
		}

		/// <summary>
		/// Adds a tab for a base graph unless a tab with that name exists. The tab title is the
		/// graph name minus the prefix length; for a name made of the prefix plus Cam1, the title
		/// is Cam1.
		/// </summary>
		private void processBaseGraph(SLGServer server, SLGGraph graph)
		{
			if (containsBaseGraph(graph.Name))
			{
				return;
			}
			String prefix = Properties.Resources.App_Graph_Prefix + Properties.Resources.Base_Graph_Prefix;

			try
			{
				ScheduleCtrl scheduleCtrl = new ScheduleCtrl()
				{
					MainForm = this,
					Dock = DockStyle.Fill,
					Scheduler = m_scheduler,
					ServerName = server.Name,
					GraphName = graph.Name
				};

				TabPage tabPage = new TabPage()
				{
					Text = graph.Name.Substring(prefix.Length)
				};
				tabPage.Controls.Add(scheduleCtrl);

				// Restores the last folder used for this graph from the saved settings.
				if (m_schedulesDescDict.ContainsKey(scheduleCtrl.GraphName))
				{
					scheduleCtrl.PrevFolder = m_schedulesDescDict[scheduleCtrl.GraphName].FolderPath;
				}

				// The tab is added only when its schedule loads; otherwise the graph gets no tab.
				if (scheduleCtrl.updateSchedule())
				{
					lock (schedulesTabCtrl)
					{
						schedulesTabCtrl.TabPages.Add(tabPage);
					}
					scheduleCtrl.updateLog();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Searches the tabs for a graph name without regard to case. An empty name reports true,
		/// so callers treat it as present and add nothing.
		/// </summary>
		private bool containsBaseGraph(string graphName)
		{
			if (string.IsNullOrEmpty(graphName))
			{
				return true;
			}

			lock (schedulesTabCtrl)
			{
				foreach (TabPage tab in schedulesTabCtrl.TabPages)
				{
					if (tab.Controls.Count > 0)
					{
						var ctrl = tab.Controls[0] as ScheduleCtrl;
						if (0 == string.Compare(graphName, ctrl.GraphName, true))
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A base graph name contains the app and base prefixes and has no underscore after the
		/// prefix length. Sub-graphs are named base, underscore, number, so prefix plus Cam1 is a
		/// base graph and prefix plus Cam1_3 is not.
		/// </summary>
		private bool isBaseGraph(string graphName)
		{
			if (string.IsNullOrEmpty(graphName))
			{
				return false;
			}

			string prefix = Properties.Resources.App_Graph_Prefix + Properties.Resources.Base_Graph_Prefix;
			if (!graphName.Contains(prefix))
			{
				return false;
			}
			return graphName.Substring(prefix.Length).IndexOf('_') == -1;
		}

		/// <summary>
		/// Edit is allowed only when connected, with at least one tab, and when the caller passes
		/// true.
		/// </summary>
		public void enableEditButtons(bool bEnable)
		{
			toolBtnEditGraph.Enabled = m_scheduler.IsConnected && schedulesTabCtrl.TabPages.Count > 0 & bEnable;
			editGraphToolStripMenuItem.Enabled = toolBtnEditGraph.Enabled;
		}

		/// <summary>
		/// Sets every graph and task command from the connection state and the tab count. Connect
		/// and disconnect are opposites. Edit graph, remove graph, add task and the task items need
		/// a connection and at least one tab. Afterwards the selection handler narrows the task
		/// items to the selected tab.
		/// </summary>
		private void enableCtrlsOnConnect()
		{
			lock (schedulesTabCtrl)
			{
				if (null == m_scheduler)
				{
					return;
				}
				toolBtnConnect.Enabled = !m_scheduler.IsConnected;
				toolBtnDisconnect.Enabled = m_scheduler.IsConnected;
				connectToolStripMenuItem.Enabled = toolBtnConnect.Enabled;
				disconnectToolStripMenuItem.Enabled = toolBtnDisconnect.Enabled;
				toolBtnAddGraph.Enabled = m_scheduler.IsConnected;
				addGraphToolStripMenuItem.Enabled = toolBtnAddGraph.Enabled;
				toolBtnEditGraph.Enabled = m_scheduler.IsConnected && schedulesTabCtrl.TabPages.Count > 0;
				editGraphToolStripMenuItem.Enabled = toolBtnEditGraph.Enabled;
				toolBtnRemoveGraph.Enabled = m_scheduler.IsConnected && schedulesTabCtrl.TabPages.Count > 0;
				removeGraphToolStripMenuItem.Enabled = toolBtnRemoveGraph.Enabled;
				addRecordToolStripMenuItem.Enabled = toolBtnAddRecord.Enabled = m_scheduler.IsConnected && schedulesTabCtrl.TabPages.Count > 0;
				EnableTaskMenuItems(m_scheduler.IsConnected && schedulesTabCtrl.TabPages.Count > 0, m_scheduler.IsConnected && schedulesTabCtrl.TabPages.Count > 0);
				// toolBtnRemoveRecord was just set by EnableTaskMenuItems, so saving a graph has
				// the same condition as the task items. Loading a graph follows add graph.
				toolBtnSaveGraph.Enabled = saveGraphToolStripMenuItem.Enabled = toolBtnRemoveRecord.Enabled;
				toolBtnLoadGraph.Enabled = loadGraphToolStripMenuItem.Enabled = toolBtnAddGraph.Enabled;
			}
			schedulesTabCtrl_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// Drops any previous session, connects to SchedulerAddress, builds the tabs, sets the
		/// controls, starts the update thread and checks server registrations. A failed connect
		/// returns false without a message. The tabs are filled before the thread starts, and the
		/// thread refreshes the selected one.
		/// </summary>
		private bool connect()
		{
			if (null == m_scheduler)
			{
				return false;
			}
			if (0 != m_scheduler.Disconnect())
			{
				MessageBox.Show(this, Properties.Resources.ResourceManager.GetString("Err_CantDisconnect"),
					Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			if (0 != m_scheduler.Connect(SchedulerAddress))
			{
				return false;
			}
			fillSchedulesTabCtrl();
			enableCtrlsOnConnect();

			startGraphStateUpdate();

			checkAllServersSoftwareId();
			return true;
		}

		/// <summary>
		/// Ends the session, stops the update thread, records each tab's graph name and folder,
		/// removes all tabs and resets the controls. It returns false before initialize has run,
		/// after deinitialize, and when Disconnect fails.
		/// </summary>
		private bool disconnect()
		{
			if (null == m_scheduler || null == m_schedulesDescDict)
			{
				return false;
			}

			if (0 != m_scheduler.Disconnect())
			{
				MessageBox.Show(this, Properties.Resources.ResourceManager.GetString("Err_CantDisconnect"),
					Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			stopGraphStateUpdate();

			// Folders are taken from the tabs still open; with no tabs the saved folders are kept.
			// Graph names in tabs are unique, so Add does not meet a duplicate.
			lock (schedulesTabCtrl)
			{
				if (schedulesTabCtrl.TabPages.Count > 0)
				{
					m_schedulesDescDict.Clear();
				}
				foreach (TabPage tab in schedulesTabCtrl.TabPages)
				{
					if (tab.Controls.Count > 0)
					{
						var ctrl = tab.Controls[0] as ScheduleCtrl;
						if (ctrl != null)
						{
							ScheduleDesc scheduleDesc = new ScheduleDesc();
							scheduleDesc.Name = ctrl.GraphName;
							scheduleDesc.FolderPath = ctrl.PrevFolder;
							m_schedulesDescDict.Add(scheduleDesc.Name, scheduleDesc);
						}
					}
				}
				schedulesTabCtrl.TabPages.Clear();
			}

			enableCtrlsOnConnect();
			listBoxGraphParam.Items.Clear();
			return true;
		}

		/// <summary>
		/// Creates or updates the graph's input program with the chosen PIDs and usage flags, then
		/// the output program for the output device with the same PIDs. The device's first input
		/// program is reused when present; otherwise one is added. Returns 0 or the first failing
		/// code.
		/// </summary>
		private int configPrograms(SLGGraph graph,
			SLGInputDevice inputDevice,
			SLGOutputDevice outputDevice,
			List<UInt32> pids,
			List<bool> usageFlags,
			UInt32 programIndex)
		{
			if (null == graph || null == inputDevice || null == outputDevice || null == pids || null == usageFlags)
				return unchecked((int)0x80004003); // E_POINTER

			int result = 0;
			UInt32[] pidsArray = pids.ToArray();

			SLGInputProgram inputProgram;
			getInputProgram(inputDevice, out inputProgram);

			if (null == inputProgram)
			{
				if (0 != (result = inputDevice.AddInputProgram(TelvaVo.Properties.Resources.ResourceManager.GetString("InputProgramName"),
								programIndex,
								pidsArray,
								usageFlags.ToArray(),
								out inputProgram)) ||
							null == inputProgram)
				{
					// A failed add that still produced an object returns its code. A null object
					// gives E_FAIL, whatever the code was.
					return ((null != inputProgram) ? result : unchecked((int)0x80004005)); // E_FAIL
				}
			}
			else if (0 != (result = inputProgram.SetConfiguration(TelvaVo.Properties.Resources.ResourceManager.GetString("InputProgramName"),
								programIndex,
								pidsArray,
								usageFlags.ToArray())))
			{
				return result;
			}

			SLGOutputProgram outputProgram;
			inputProgram.GetOutputProgram(outputDevice,
							1,
							out outputProgram);

			if (null == outputProgram)
			{
				if (0 != (result = inputProgram.AddOutputProgram(outputDevice,
								1,
								0,
								TelvaVo.Properties.Resources.ResourceManager.GetString("OutputProgramName"),
								"PrivaDor-NSK",
								pidsArray,
								pidsArray,
								out outputProgram)) ||
							null == outputProgram)
				{
					return ((null != outputProgram) ? result : unchecked((int)0x80004005)); // E_FAIL
				}
			}
			else if (0 != (result = outputProgram.SetConfiguration(TelvaVo.Properties.Resources.ResourceManager.GetString("OutputProgramName"),
								"PrivaDor-NSK",
								1,
								0,
								pidsArray,
								pidsArray)))
			{
				return result;
			}
			return ((0 == result) ? 0 : unchecked((int)0x80004005)); // E_FAIL
		}
		/// <summary>
		/// Returns the device's first input program, or null when the device is null or has none.
		/// </summary>
		private void getInputProgram(SLGInputDevice inputDevice, out SLGInputProgram inputProgram)
		{

			inputProgram = null;

			if (null == inputDevice)
			{
				return;
			}

			System.Collections.Generic.IEnumerator<SLGInputProgram> enumerator = inputDevice.GetInputProgramsEnumerator();
			enumerator.Reset();
			if (enumerator.MoveNext())
			{
				inputProgram = enumerator.Current;
			}
		}

		/// <summary>
		/// Takes the graph's first input and first output device. Either is null when the graph has
		/// none or is null.
		/// </summary>
		private void getGraphDevices(SLGGraph graph, out SLGInputDevice inputDevice, out SLGOutputDevice outputDevice)
		{
			inputDevice = null;
			outputDevice = null;

			if (null == graph)
			{
				return;
			}

			inputDevice = graph.EnumerateInputDevices().FirstOrDefault();
			outputDevice = graph.EnumerateOutputDevices().FirstOrDefault();
		}

		/// <summary>
		/// Deletes a base graph and every sub-graph whose name starts with the base name plus
		/// GraphOperationHelper.SpecSymbol. Each sub-graph's task is deleted first. Returns the
		/// base graph's delete result, or the lookup error after showing a message.
		/// </summary>
		private int removeBaseGraph(string serverName, string graphName)
		{
			if (String.IsNullOrEmpty(serverName) || String.IsNullOrEmpty(graphName))
			{
				return unchecked((int)0x80070057); // E_INVALIDARG
			}

			int result = 0;

			lock (m_scheduler)
			{
				SLGGraph baseGraph;
				SLGServer server;

				if (0 != (result = m_scheduler.GetServer(serverName, out server)))
				{
					MessageBox.Show(this, String.Format(Properties.Resources.Err_Server_Get, serverName),
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return result;
				}
				// Refreshing first lets the search below find sub-graphs created since the last
				// update.
				server.UpdateGraphs();

				if (0 != (result = server.GetGraphByName(graphName, out baseGraph)))
				{
					MessageBox.Show(this, String.Format(Properties.Resources.Err_Graph_Get, graphName),
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return result;
				}
				string graphNamePrefix = graphName + GraphOperationHelper.SpecSymbol;
				// ToList copies the names before the loop, because deleting graphs inside it would
				// change the collection being enumerated. The base graph itself is excluded even
				// when its own name matches.
				foreach (string taskName in server.EnumerateGraphs().Where(graph => graph != baseGraph && graph.Name.StartsWith(graphNamePrefix)).Select(graph => graph.Name).ToList())
				{
					m_scheduler.DeleteTask(taskName);
					server.DeleteGraph(taskName);
				}
				result = server.DeleteGraph(graphName);
				server.UpdateGraphs();
			}
			return result;
		}

		/// <summary>
		/// Lets the user change a base graph's devices and programs, then updates its sub-graphs. A
		/// missing graph returns 0 and changes nothing. The helper's begin call must succeed before
		/// any change, and the end call in finally learns whether result is 0.
		/// </summary>
		private int editGraph(string serverName, string graphName)
		{
			if (String.IsNullOrEmpty(serverName) || String.IsNullOrEmpty(graphName))
			{
				return unchecked((int)0x80070057); // E_INVALIDARG
			}

			if (null == m_scheduler)
			{
				return unchecked((int)0x80004005); // E_FAIL
			}

			int result = 0;
			SLGServer server;

			if (0 != (result = m_scheduler.GetServer(serverName, out server)))
			{
				MessageBox.Show(this, String.Format(Properties.Resources.Err_Server_Get, serverName),
					Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return result;
			}

			SLGGraph baseGraph;
			if (0 != (result = server.GetGraphByName(graphName, out baseGraph)))
			{
				MessageBox.Show(this, String.Format(Properties.Resources.Err_Graph_Get, graphName),
					Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return result;
			}

			if (null == baseGraph)
			{
				return 0;
			}
			GraphOperationHelper gop = new GraphOperationHelper(m_scheduler, server, baseGraph, null);
			if (!gop.beginBaseGraphConfigure2())
			{
				return unchecked((int)0x80004005); // E_FAIL
			}
			try
			{
				SLGInputDevice inputDevice;
				SLGOutputDevice outputDevice;
				getGraphDevices(baseGraph, out inputDevice, out outputDevice);
				// The dialog opens with the current device names and configurations, so values the
				// user leaves alone stay as they were.
				GraphConfigForm gcf = new GraphConfigForm()
				{
					Scheduler = m_scheduler,
					Server = serverName
				};
				if (null != inputDevice)
				{
					gcf.InputDeviceName = inputDevice.Name;
					string configuration;
					inputDevice.GetConfiguration(out configuration);
					gcf.InputDeviceConfig = configuration;
				}
				if (null != outputDevice)
				{
					gcf.OutputDeviceName = outputDevice.Name;
					string configuration;
					outputDevice.GetConfiguration(out configuration);
					gcf.OutputDeviceConfig = configuration;
				}

				if (gcf.ShowDialog(this) != DialogResult.OK)
				{
					return result;
				}

				try
				{
					// Device types are matched by display name against the dialog choice. A
					// missing type throws E_FAIL, and the catch below turns it into the return
					// code.
					var inputDeviceType = server.EnumerateInputDevices().Where(device => device.DisplayName == gcf.InputDeviceName).FirstOrDefault();
					var outputDeviceType = server.EnumerateOutputDevices().Where(device => device.DisplayName == gcf.OutputDeviceName).FirstOrDefault();
					if (null == inputDeviceType || null == outputDeviceType)
					{
						throw new COMException("", unchecked((int)0x80004005)); // E_FAIL
					}

					// If the chosen type differs, the old device is removed and a new one is
					// added. If it is the same, only the device's configuration is set in place.
					if (inputDevice.Name != inputDeviceType.DisplayName)
					{
						baseGraph.RemoveInputDevice(inputDevice);
						inputDevice = null;
						result = baseGraph.AddInputDevice(inputDeviceType,
							gcf.InputDeviceName,
							gcf.InputDeviceConfig,
							out inputDevice);
						if (0 != result)
						{
							throw new COMException("", result);
						}
					}
					else
					{
						if (0 != (result = inputDevice.SetConfiguration(inputDeviceType.DisplayName,
							null,
							gcf.InputDeviceConfig)))
						{
							throw new COMException("", result);
						}
					}

					if (outputDevice.Name != outputDeviceType.DisplayName)
					{
						baseGraph.RemoveOutputDevice(outputDevice);
						outputDevice = null;
						result = baseGraph.AddOutputDevice(outputDeviceType,
							gcf.OutputDeviceName,
							gcf.OutputDeviceConfig,
							out outputDevice);
						if (0 != result)
						{
							throw new COMException("", result);
						}
					}
					else
					{
						string currentConfiguration;
						outputDevice.GetConfiguration(out currentConfiguration);
						if (0 != (result = outputDevice.SetConfiguration(outputDeviceType.DisplayName, null, gcf.OutputDeviceConfig)))
						{
							throw new COMException("", result);
						}
						outputDevice.GetConfiguration(out currentConfiguration);
					}

					// The program is read from the device now in use, so after a replacement the
					// dialog gets whatever program the new device has, or none.
					SLGInputProgram inputProgram;
					getInputProgram(inputDevice, out inputProgram);
					using (InputProgramConfigForm ipcf = new InputProgramConfigForm()
					{
						Graph = baseGraph,
						InputDevice = inputDevice
					})
					{
						if (null != inputProgram)
						{
							ipcf.InputProgram = inputProgram;
							ipcf.ProgramIndex = inputProgram.Index;
						}

						if (ipcf.ShowDialog(this) == DialogResult.OK)
						{
							configPrograms(baseGraph,
								inputDevice,
								outputDevice,
								ipcf.Pids,
								ipcf.UsageFlags,
								ipcf.ProgramIndex);
						}
					}
				}
				catch (COMException ex)
				{
					// result is set before returning so the finally block ends configuration with
					// false.
					result = ex.ErrorCode;
					return ex.ErrorCode;
				}
			}
			finally
			{
				// Ends configuration on every exit from the try. A cancelled device dialog returns
				// with result 0, so it ends with true.
				gop.endBaseGraphConfigure2(result == 0);
			}

			// update devices configuration from the base graph
			baseGraph.Update();
			// Reached only on paths that did not return early, after the base graph has been
			// reloaded.
			gop.updateSubgraphsConfiguration();

			return result;
		}

		/// <summary>
		/// Builds a new base graph from the device and program dialogs. Every exit before the final
		/// commit ends configuration with false and deletes the graph. A cancelled dialog returns
		/// 0 with graph null.
		/// </summary>
		private int createGraph(string serverName, string graphName, out SLGGraph graph)
		{
			graph = null;
			if (String.IsNullOrEmpty(serverName) || String.IsNullOrEmpty(graphName))
			{
				return unchecked((int)0x80070057); // E_INVALIDARG
			}

			if (null == m_scheduler)
			{
				return unchecked((int)0x80004005); // E_FAIL
			}

			int result = 0;

			lock (m_scheduler)
			{
				SLGServer server;
				if (0 != (result = m_scheduler.GetServer(serverName, out server)))
				{
					return result;
				}

				// A nonzero code is returned as is. A zero code with a null graph returns 0 with
				// graph null, which the caller reads as a cancel.
				if (0 != (result = server.CreateGraph(graphName, out graph)) ||
						null == graph)
				{
					return result;
				}

				// After BeginConfigure, every failure or cancel calls EndConfigure(false) and
				// deletes the graph. A failing BeginConfigure only deletes it.
				if (0 != (result = graph.BeginConfigure()))
				{
					server.DeleteGraph(graphName);
					return result;
				}

				GraphConfigForm gcf = new GraphConfigForm()
				{
					Scheduler = m_scheduler,
					Server = serverName
				};

				if (gcf.ShowDialog(this) != DialogResult.OK)
				{
					graph.EndConfigure(false);
					server.DeleteGraph(graphName);
					graph = null;
					return 0;
				}

				try
				{
					var inputDeviceType = server.EnumerateInputDevices().Where(device => device.DisplayName == gcf.InputDeviceName).FirstOrDefault();
					var outputDeviceType = server.EnumerateOutputDevices().Where(device => device.DisplayName == gcf.OutputDeviceName).FirstOrDefault();
					if (null == inputDeviceType || null == outputDeviceType)
					{
						throw new COMException();
					}

					SLGInputDevice inputDevice;
					if (0 != (result = graph.AddInputDevice(inputDeviceType, gcf.InputDeviceName, gcf.InputDeviceConfig, out inputDevice)))
					{
						throw new COMException("", result);
					}

					SLGOutputDevice outputDevice;
					if (0 != (result = graph.AddOutputDevice(outputDeviceType, gcf.OutputDeviceName, gcf.OutputDeviceConfig, out outputDevice)))
					{
						throw new COMException("", result);
					}
					outputDevice.SetConfiguration(gcf.OutputDeviceName,
							outputDeviceType,
							gcf.OutputDeviceConfig);

					InputProgramConfigForm ipcf = new InputProgramConfigForm() { Graph = graph, InputDevice = inputDevice };
					if (ipcf.ShowDialog(this) != DialogResult.OK)
					{
						graph.EndConfigure(false);
						server.DeleteGraph(graphName);
						graph = null;
						return 0;
					}

					configPrograms(graph, inputDevice, outputDevice, ipcf.Pids, ipcf.UsageFlags, ipcf.ProgramIndex);
				}
				catch (COMException ex)
				{
					graph.EndConfigure(false);
					server.DeleteGraph(graphName);
					return ex.ErrorCode;
				}

				// Configuration is committed only after both dialogs were accepted and both
				// devices were added.
				graph.EndConfigure(true);
				graph.Update();
			}
			return 0;
		}

		/// <summary>
		/// Makes a task sub-graph from a base graph. It picks an unused name and creates the graph,
		/// copies the base XML with the output file name and graph name replaced, and creates a
		/// task of the same name holding the graph. Later failures delete the graph and task made
		/// so far.
		/// </summary>
		public int createSubGraph(SLGServer server, SLGGraph baseGraph, string fileName, out SLGGraph subGraph)
		{
			subGraph = null;

			if (String.IsNullOrEmpty(fileName))
			{
				return unchecked((int)0x80070057); // E_INVALIDARG
			}

			if (null == server || null == baseGraph)
			{
				return unchecked((int)0x80004003); // E_POINTER
			}

			if (null == m_scheduler)
			{
				return unchecked((int)0x80004005); // E_FAIL
			}

			int result = 0;
			string name;
			SLGGraph g;

			lock (m_scheduler)
			{
				name = "";
				// Tries Base_n for rising n until the server has no graph of that name. With
				// Base_0 and Base_1 taken and m_graphNum at 0, it stops at Base_2 and leaves
				// m_graphNum at 3.
				do
				{
					name = String.Format("{0}_{1}", baseGraph.Name, m_graphNum++);
					g = null;
					server.GetGraphByName(name, out g);
				}
				while (null != g);

				if (0 != (result = server.CreateGraph(name, out subGraph)))
				{
					return result;
				}

				// Removes any task that already has the new name before one is created for it
				// below.
				m_scheduler.DeleteTask(name);

				string baseXmlConfig;
				if (0 != (result = baseGraph.GetXmlConfiguration(out baseXmlConfig)))
				{
					return result;
				}

				string outputFilterName = GraphOperationHelper.FindOutputFilterName(baseGraph);
				// Only the output filter's file name and the graph name change; every other
				// setting comes from the base graph.
				string newXmlConfig = XmlGraphConfigParser.setDeviceFileName(baseXmlConfig, outputFilterName, fileName);
				newXmlConfig = XmlGraphConfigParser.setGraphName(newXmlConfig, name);
				if (0 != (result = subGraph.SetXmlConfiguration(newXmlConfig)))
				{
					server.DeleteGraph(name);
					return result;
				}

				SLGTask task;
				if (0 != (result = m_scheduler.CreateTask(name, out task)))
				{
					server.DeleteGraph(name);
					return result;
				}
				if (0 != (result = task.AddGraph(subGraph)))
				{
					m_scheduler.DeleteTask(name);
					server.DeleteGraph(name);
					return result;
				}
			}
			return result;
		}

		/// <summary>
		/// Follows the same steps as the overload above and builds the same kind of sub-graph.
		/// </summary>
		public int createSubGraph(SLGServer server, SLGGraph baseGraph, string fileName, int templateType, string timeTemplate, out SLGGraph subGraph)
		{
			subGraph = null;

			if (String.IsNullOrEmpty(fileName))
			{
				return unchecked((int)0x80070057); // E_INVALIDARG
			}

			if (null == server || null == baseGraph)
			{
				return unchecked((int)0x80004003); // E_POINTER
			}

			if (null == m_scheduler)
			{
				return unchecked((int)0x80004005); // E_FAIL
			}

			int result = 0;
			string name;
			SLGGraph g;

			lock (m_scheduler)
			{
				name = "";
				do
				{
					// Same name search as the overload above, sharing the one m_graphNum counter.
					name = String.Format("{0}_{1}", baseGraph.Name, m_graphNum++);
					g = null;
					server.GetGraphByName(name, out g);
				}
				while (null != g);

				if (0 != (result = server.CreateGraph(name, out subGraph)))
				{
					return result;
				}

				m_scheduler.DeleteTask(name);

				string baseXmlConfig;
				if (0 != (result = baseGraph.GetXmlConfiguration(out baseXmlConfig)))
				{
					return result;
				}

				string outputFilterName = GraphOperationHelper.FindOutputFilterName(baseGraph);
				string newXmlConfig = XmlGraphConfigParser.setDeviceFileName(baseXmlConfig, outputFilterName, fileName);
				newXmlConfig = XmlGraphConfigParser.setGraphName(newXmlConfig, name);
				if (0 != (result = subGraph.SetXmlConfiguration(newXmlConfig)))
				{
					server.DeleteGraph(name);
					return result;
				}

				SLGTask task;
				if (0 != (result = m_scheduler.CreateTask(name, out task)))
				{
					server.DeleteGraph(name);
					return result;
				}
				if (0 != (result = task.AddGraph(subGraph)))
				{
					m_scheduler.DeleteTask(name);
					server.DeleteGraph(name);
					return result;
				}
			}
			return result;
		}

		/// <summary>
		/// Asks for a server and a name, builds the graph, warns if the server is unregistered,
		/// then adds the graph's tab. The warning does not stop the graph from being added.
		/// </summary>
		private void toolBtnAddGraph_Click(object sender, EventArgs e)
		{
			using (AddGraphForm dlgAdd = new AddGraphForm() { Scheduler = m_scheduler, Editing = false })
			{
				if (dlgAdd.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}

				int createResult = createGraph(dlgAdd.Server, dlgAdd.ScheduleName, out SLGGraph graph);
				// Zero with no graph means a dialog inside createGraph was cancelled. Any other
				// result without a graph is an error.
				if (0 == createResult && null == graph)
				{
					return; // user cancelled
				}
				if (0 != createResult || null == graph)
				{
					MessageBox.Show(this, Properties.Resources.ResourceManager.GetString("Err_CantCreateGraph"),
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				SLGServer server;
				m_scheduler.GetServer(dlgAdd.Server, out server);
				if (!checkSoftwareID(server.Address))
					MessageBox.Show(this, String.Format(Properties.Resources.Err_No_Registration, dlgAdd.Server),
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

				// processGraph adds a tab only if the name passes isBaseGraph.
				processGraph(server, graph);
				enableCtrlsOnConnect();
			}
		}

		/// <summary>
		/// Edits the selected tab's base graph, then reloads that tab's schedule and the command
		/// states. The registration warning does not block the edit.
		/// </summary>
		private void toolBtnEditGraph_Click(object sender, EventArgs e)
		{
			lock (schedulesTabCtrl)
			{
				if (schedulesTabCtrl.SelectedTab != null)
				{
					var scheduleCtrl = schedulesTabCtrl.SelectedTab.Controls[0] as ScheduleCtrl;
					if (scheduleCtrl != null)
					{
						SLGServer server;
						m_scheduler.GetServer(scheduleCtrl.ServerName, out server);
						if (!checkSoftwareID(server.Address))
							MessageBox.Show(this, String.Format(Properties.Resources.Err_No_Registration, scheduleCtrl.ServerName),
								Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

						editGraph(scheduleCtrl.ServerName, scheduleCtrl.GraphName);
						scheduleCtrl.updateSchedule();
						enableCtrlsOnConnect();
					}
				}
			}
		}

		/// <summary>
		/// After a yes answer, removes the selected base graph together with its sub-graphs and
		/// their tasks. The tab goes only when the removal returns 0.
		/// </summary>
		private void toolBtnRemoveGraph_Click(object sender, EventArgs e)
		{
			lock (schedulesTabCtrl)
			{
				if (schedulesTabCtrl.SelectedTab == null)
				{
					return; // empty list
				}
				var scheduleCtrl = schedulesTabCtrl.SelectedTab.Controls[0] as ScheduleCtrl;
				if (null == scheduleCtrl)
				{
					return; // no tab selected
				}

				if (DialogResult.Yes != MessageBox.Show(this, Properties.Resources.ResourceManager.GetString("Qst_RemoveGraph"),
					Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
				{
					return; // user refused to remove graph
				}

				if (0 == removeBaseGraph(scheduleCtrl.ServerName, scheduleCtrl.GraphName))
				{
					schedulesTabCtrl.TabPages.Remove(schedulesTabCtrl.SelectedTab);
					enableCtrlsOnConnect();
				}
			}
		}

		/// <summary>
		/// Connecting needs a non-empty scheduler address.
		/// </summary>
		private void toolBtnConnect_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(SchedulerAddress))
			{
				connect();
			}
		}

		/// <summary>
		/// Same confirmation as on closing; Cancel keeps the session.
		/// </summary>
		private void toolBtnDisconnect_Click(object sender, EventArgs e)
		{
			if (m_bShowWrnMessage && getTotalItemCount() != 0)
			{
				var warningForm = new WarningForm();
				if (warningForm.ShowDialog() == DialogResult.Cancel)
				{
					return;
				}
				m_bShowWrnMessage = !warningForm.DontShowMsg;
			}
			disconnect();
		}

		/// <summary>
		/// Changes the time and output file of the selected task, whose graph must be stopped. The
		/// time dialog comes first, then the file dialog, and their results go into the graph XML
		/// and the schedule. The tab is reloaded after success or a shown error, not after a
		/// cancel.
		/// </summary>
		private void editRecord()
		{
			lock (schedulesTabCtrl)
			{
				if (schedulesTabCtrl.SelectedTab == null)
				{
					return;
				}
				var schedule = schedulesTabCtrl.SelectedTab.Controls[0] as ScheduleCtrl;
				if (null == schedule || schedule.ScheduleView.SelectedItems.Count <= 0)
				{
					return;
				}

				Object tag = schedule.ScheduleView.SelectedItems[0].Tag;
				var taskInfo = tag as ScheduleTaskInfo;

				if (taskInfo == null)
				{
					return;
				}
				try
				{
					lock (m_scheduler)
					{
						SLGServer server;
						if (0 != m_scheduler.GetServer(schedule.ServerName, out server))
						{
							throw new Exception(String.Format(Properties.Resources.Err_Server_Get, schedule.ServerName));
						}

						// Finds the schedule entry by the id in the row's tag. If the entry is
						// gone from the schedule, the method ends quietly.
						var task = m_scheduler.Schedule.EnumerateTasks().Where(t => t.Id == taskInfo.Id).FirstOrDefault();
						if (null == task)
						{
							return;
						}

						SLGGraph graph;
						server.GetGraphByName(task.Task.Name, out graph);
						server.UpdateGraphs();

						if (graph.State != SLGGraphState.Stopped)
						{
							throw new Exception(Properties.Resources.Err_EditInStopMode);
						}

						TaskTimeForm fm = new TaskTimeForm();
						// A task without per-day entries has a single start and stop, with a daily
						// flag. A multi-day task copies its start times, stop times and weekdays
						// into the dialog's lists.
						if (task.TaskTimeDescs.Count == 0)
						{
							fm.TaskTimeType = task.Daily ? TaskTimeType.EveryDay : TaskTimeType.Custom;

							DateTime taskStartTime = task.StartTime;
							DateTime taskStopTime = task.StopTime;

							// A custom task whose start has passed is moved to the next whole
							// minute, one minute long. At 10:15:42 the start becomes 10:16:00
							// (milliseconds kept) and the stop comes one minute later.
							if (fm.TaskTimeType == TaskTimeType.Custom)
							{
								DateTime now = DateTime.Now;
								if (taskStartTime < now)
								{
									taskStartTime = now.AddSeconds(-now.Second).AddMinutes(1);
									taskStopTime = taskStartTime.AddMinutes(1);
								}
							}

							fm.StartDateTime = taskStartTime;
							fm.StopDateTime = taskStopTime;
						}
						else
						{
							fm.StartTimes.Clear();
							fm.StopTimes.Clear();
							fm.DayOfWeeks.Clear();
							foreach (SLGTaskTimeDesc timeDesc in task.TaskTimeDescs)
							{
								fm.StartTimes.Add(timeDesc.StartTime);
								fm.StopTimes.Add(timeDesc.StopTime);
								fm.DayOfWeeks.Add(timeDesc.DayOfWeek);
							}
						}

						if (fm.ShowDialog(this) != DialogResult.OK)
						{
							return;
						}

						string outputFilterName = GraphOperationHelper.FindOutputFilterName(graph);
						string oldXmlConfig;
						graph.GetXmlConfiguration(out oldXmlConfig);
						// The current output file path, if any, seeds the file dialog's folder and
						// name. Otherwise the tab's last folder is offered.
						string fileName = XmlGraphConfigParser.getDeviceFileName(oldXmlConfig, outputFilterName);

						FileNameForm dlgFile = new FileNameForm(m_msConnecton, server.Address);
						if (!string.IsNullOrEmpty(fileName))
						{
							dlgFile.Folder = Path.GetDirectoryName(fileName);
							dlgFile.FileName = Path.GetFileNameWithoutExtension(fileName);
						}
						else
						{
							dlgFile.Folder = schedule.PrevFolder;
						}

						if (dlgFile.ShowDialog(this) != DialogResult.OK)
						{
							return;
						}

						// Writes the new file name into the output filter's settings in the graph
						// XML, then sets its file template with 0 and an empty string.
						string newXmlConfig = XmlGraphConfigParser.setDeviceFileName(oldXmlConfig, outputFilterName, dlgFile.FileName);
						newXmlConfig = XmlGraphConfigParser.setDeviceFileTemplate(newXmlConfig, outputFilterName, 0, string.Empty);
						graph.SetXmlConfiguration(newXmlConfig);

						// Custom and EveryDay use one start and stop with a daily flag; other
						// types use the per-day lists.
						if (fm.TaskTimeType == TaskTimeType.Custom || fm.TaskTimeType == TaskTimeType.EveryDay)
						{
							if (0 != m_scheduler.Schedule.ModifyTask(task, fm.StartDateTime, fm.StopDateTime, fm.TaskTimeType == TaskTimeType.EveryDay))
							{
								throw new Exception(String.Format(Properties.Resources.Err_Graph_Modify, fileName));
							}
						}
						else
						{
							if (0 != m_scheduler.Schedule.ModifyTask2(task, fm.DayOfWeeks, fm.StartTimes, fm.StopTimes))
							{
								throw new Exception(String.Format(Properties.Resources.Err_Graph_Modify, fileName));
							}
						}
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				schedule.updateSchedule();
			}
		}

		/// <summary>
		/// Adds a task to the selected tab. The time dialog comes first, then the file dialog; then
		/// a sub-graph of the tab's base graph is made and its task is added to the schedule. The
		/// tab is reloaded unless a dialog was cancelled.
		/// </summary>
		private void addRecord()
		{
			lock (schedulesTabCtrl)
			{
				if (schedulesTabCtrl.SelectedTab == null)
				{
					return;
				}
				var schedule = schedulesTabCtrl.SelectedTab.Controls[0] as ScheduleCtrl;
				if (null == schedule)
				{
					return;
				}

				try
				{
					TaskTimeForm fm = new TaskTimeForm();
					if (fm.ShowDialog(this) != DialogResult.OK)
					{
						return;
					}

					SLGServer server;
					if (0 != m_scheduler.GetServer(schedule.ServerName, out server) || null == server)
					{
						throw new Exception(String.Format(Properties.Resources.Err_Server_Get, schedule.ServerName));
					}

					FileNameForm dlgFile = new FileNameForm(m_msConnecton, server.Address)
					{
						Folder = schedule.PrevFolder
					};
					if (dlgFile.ShowDialog(this) != DialogResult.OK)
					{
						return;
					}
					// The folder is stored as soon as the file dialog is accepted, so it stays
					// even if later steps fail. Disconnect later copies it into the settings.
					schedule.PrevFolder = dlgFile.Folder;

					SLGGraph baseGraph;
					if (0 != server.GetGraphByName(schedule.GraphName, out baseGraph) || null == baseGraph)
					{
						throw new Exception(String.Format(Properties.Resources.Err_Graph_Get, schedule.GraphName));
					}

					lock (m_scheduler)
					{
						SLGGraph subGraph;
						// createSubGraph takes the scheduler lock again on this thread, which is
						// allowed because C# locks are reentrant.
						if (0 != createSubGraph(server, baseGraph, dlgFile.FileName, 0, string.Empty, out subGraph) || null == subGraph)
						{
							throw new Exception(String.Format(Properties.Resources.Err_Graph_CreateForFile, dlgFile.FileName));
						}

						SLGScheduleTask scheduleTask;
						if (fm.TaskTimeType == TaskTimeType.Custom || fm.TaskTimeType == TaskTimeType.EveryDay)
						{
							// If the schedule entry cannot be added, the task and sub-graph just
							// made are deleted so none is left without an entry.
							if (0 != m_scheduler.Schedule.AddTask(subGraph.Task, fm.StartDateTime, fm.StopDateTime, fm.TaskTimeType == TaskTimeType.EveryDay, out scheduleTask) || null == scheduleTask)
							{
								m_scheduler.DeleteTask(subGraph.Name);
								server.DeleteGraph(subGraph.Name);
								throw new Exception(String.Format(Properties.Resources.Err_Graph_CreateForFile, dlgFile.FileName));
							}
						}
						else
						{
							if (0 != m_scheduler.Schedule.AddTask2(subGraph.Task, fm.DayOfWeeks, fm.StartTimes, fm.StopTimes, out scheduleTask) || null == scheduleTask)
							{
								m_scheduler.DeleteTask(subGraph.Name);
								server.DeleteGraph(subGraph.Name);
								throw new Exception(String.Format(Properties.Resources.Err_Graph_CreateForFile, dlgFile.FileName));
							}
						}
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				schedule.updateSchedule();
			}
		}

		private void addRecordToolStripMenuItem_Click(object sender, EventArgs e)
		{
			addRecord();
		}

		/// <summary>
		/// Removes the selected task's schedule entry, waits for its graph to stop, then deletes
		/// the task and the graph. Each failing step is only written to the trace, so the later
		/// steps still run.
		/// </summary>
		private void removeRecord()
		{
			lock (schedulesTabCtrl)
			{
				if (schedulesTabCtrl.SelectedTab == null)
				{
					return;
				}
				var schedule = schedulesTabCtrl.SelectedTab.Controls[0] as ScheduleCtrl;
				if (null == schedule)
				{
					return;
				}
				if (schedule.ScheduleView.SelectedItems.Count <= 0)
				{
					return;
				}

				lock (m_scheduler)
				{
					var id = (schedule.ScheduleView.SelectedItems[0].Tag as ScheduleTaskInfo).Id;
					var scheduleTask = m_scheduler.Schedule.EnumerateTasks().Where(task => task.Id == id).FirstOrDefault();
					if (null == scheduleTask)
					{
						return;
					}

					SLGServer server;
					if (0 != m_scheduler.GetServer(schedule.ServerName, out server))
					{
						MessageBox.Show(this, String.Format(Properties.Resources.Err_Server_Get, schedule.ServerName),
							Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					// The question comes only after the entry and the server were found, so
					// nothing is asked about an entry that is already gone.
					if (DialogResult.Yes != MessageBox.Show(this, Properties.Resources.Qst_RemoveRecord,
						Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					{
						return;
					}

					// Kept before RemoveTask so the task's name is still at hand for the later
					// steps.
					SLGTask task = scheduleTask.Task;

					if (0 != m_scheduler.Schedule.RemoveTask(scheduleTask))
					{
						int errorCode;
						string errorSource, errorMessage;
						m_scheduler.Schedule.GetLastErrorInfo(out errorCode, out errorSource, out errorMessage);
						Trace.WriteLine("Schedule.RemoveTask error: task:" + scheduleTask.Task?.Name + " " + errorSource + " " + errorMessage);
					}

					SLGGraph graph;
					if (0 != server.GetGraphByName(task.Name, out graph))
					{
						int errorCode;
						string errorSource, errorMessage;
						server.GetLastErrorInfo(out errorCode, out errorSource, out errorMessage);
						Trace.WriteLine("server.GetGraphByName error: task:" + scheduleTask.Task?.Name + " " + errorSource + " " + errorMessage);
					}

					server.UpdateGraphs();
					int graphCheckIndex = 0;
					Cursor.Current = Cursors.WaitCursor;
					// Polls every 500 ms, at most 19 times (about 9.5 s), with a wait cursor; the
					// steps below run whether or not the graph has stopped by then.
					while (graph != null && graph.State != SLGGraphState.Stopped && ++graphCheckIndex < 20)
					{
						Thread.Sleep(500);
						server.UpdateGraphs();
					}
					Cursor.Current = Cursors.Default;

					if (0 != m_scheduler.DeleteTask(task.Name))
					{
						int errorCode;
						string errorSource, errorMessage;
						m_scheduler.GetLastErrorInfo(out errorCode, out errorSource, out errorMessage);
						Trace.WriteLine("m_scheduler.DeleteTask error: task:" + task?.Name + " " + errorSource + " " + errorMessage);
					}

					if (0 != server.DeleteGraph(task.Name))
					{
						int errorCode;
						string errorSource, errorMessage;
						server.GetLastErrorInfo(out errorCode, out errorSource, out errorMessage);
						Trace.WriteLine("server.DeleteGraph error: task:" + task?.Name + " " + errorSource + " " + errorMessage);
					}

					schedule.updateSchedule();
					// The per-task commands follow the new selection and row count.
					EnableTaskMenuItems(schedule.ScheduleView.SelectedItems.Count != 0, schedule.ScheduleView.Items.Count != 0);
				}
			}
		}

		private void removeRecordToolStripMenuItem_Click(object sender, EventArgs e)
		{
			removeRecord();
		}

		/// <summary>
		/// After a yes answer, passes the server and base graph name to RemoveGraphProgressForm,
		/// shown modally while the scheduler lock is held. The tab and the task commands are then
		/// refreshed.
		/// </summary>
		private void removeAllRecordsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			lock (schedulesTabCtrl)
			{
				if (schedulesTabCtrl.SelectedTab == null)
				{
					return;
				}
				var schedule = schedulesTabCtrl.SelectedTab.Controls[0] as ScheduleCtrl;
				if (null == schedule)
				{
					return;
				}

				if (DialogResult.Yes != MessageBox.Show(this, Properties.Resources.Qst_RemoveAllRecords,
					Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
				{
					return;
				}

				SLGServer server;
				if (0 != m_scheduler.GetServer(schedule.ServerName, out server))
				{
					MessageBox.Show(this, String.Format(Properties.Resources.Err_Server_Get, schedule.ServerName),
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				lock (m_scheduler)
				{
					using (RemoveGraphProgressForm rgpf = new RemoveGraphProgressForm(this, server, schedule.GraphName))
					{
						rgpf.ShowDialog(this);
					}
				}

				schedule.updateSchedule();
				// Update the tab menus
				EnableTaskMenuItems(schedule.ScheduleView.SelectedItems.Count != 0, schedule.ScheduleView.Items.Count != 0);
			}
		}

		/// <summary>
		/// Stores the chosen address and auto-connect flag. With auto-connect checked, it connects
		/// at once, and the address is set before that so the new one is used.
		/// </summary>
		private void toolBtnScheduler_Click(object sender, EventArgs e)
		{
			SchedulerForm dlg = new SchedulerForm();
			dlg.AutoConnect = m_bAutoConnect;
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				SchedulerAddress = dlg.Address;
				if (dlg.AutoConnect)
				{
					connect();
				}
				m_bAutoConnect = dlg.AutoConnect;
			}
		}

		/// <summary>
		/// Also called directly with null arguments. It clears the list box; then, for a selected
		/// tab while connected, it sets the edit and task commands and refreshes the log. If all
		/// five output parameters are found in the graph XML, it first adds one summary line, which
		/// updateScheduleLog keeps at the top.
		/// </summary>
		private void schedulesTabCtrl_SelectedIndexChanged(object sender, EventArgs e)
		{
			listBoxGraphParam.Items.Clear();

			lock (schedulesTabCtrl)
			{
				if (schedulesTabCtrl.SelectedTab != null && schedulesTabCtrl.SelectedTab.Controls.Count > 0 && m_scheduler.IsConnected)
				{
					var scheduleCtrl = schedulesTabCtrl.SelectedTab.Controls[0] as ScheduleCtrl;
					toolBtnEditGraph.Enabled = scheduleCtrl.Editable;

					// Update the tab menus
					EnableTaskMenuItems(scheduleCtrl.ScheduleView.SelectedItems.Count != 0, scheduleCtrl.ScheduleView.Items.Count != 0);

					// update log UI
					SLGServer server;
					m_scheduler.GetServer(scheduleCtrl.ServerName, out server);
					if (null != server)
					{
						SLGGraph graph;
						server.GetGraphByName(scheduleCtrl.GraphName, out graph);
						if (null != graph)
						{
							string outputFilterName = GraphOperationHelper.FindOutputFilterName(graph);
							string xmlConfig;
							graph.GetXmlConfiguration(out xmlConfig);
							string fileSplittingInterval = XmlGraphConfigParser.getDeviceParam(xmlConfig,
								outputFilterName,
								Properties.Resources.Txt_ParamName_SplitInterval);
							string fileNameTemplate = XmlGraphConfigParser.getDeviceEnumParamValue(xmlConfig,
								outputFilterName,
								Properties.Resources.Txt_ParamName_FileNameTemplate);
							string createYearFolder = XmlGraphConfigParser.getDeviceEnumParamValue(xmlConfig,
								outputFilterName,
								Properties.Resources.Txt_ParamName_CreateYearFolder);
							string createMonthFolder = XmlGraphConfigParser.getDeviceEnumParamValue(xmlConfig,
								outputFilterName,
								Properties.Resources.Txt_ParamName_CreateMonthFolder);
							string createDayFolder = XmlGraphConfigParser.getDeviceEnumParamValue(xmlConfig,
								outputFilterName,
								Properties.Resources.Txt_ParamName_CreateDayFolder);
							// The summary line appears only when all five values are non-empty.
							if (!String.IsNullOrEmpty(fileSplittingInterval) &&
								!String.IsNullOrEmpty(fileNameTemplate) &&
								!String.IsNullOrEmpty(createYearFolder) &&
								!String.IsNullOrEmpty(createMonthFolder) &&
								!String.IsNullOrEmpty(createDayFolder))
							{
								listBoxGraphParam.Items.Add(
									String.Format(Properties.Resources.GraphParamInfo,
									fileSplittingInterval,
									fileNameTemplate,
									createYearFolder,
									createMonthFolder,
									createDayFolder));
							}
							scheduleCtrl.updateLog();
							updateScheduleLog(scheduleCtrl);
						}
					}
				}
			}
		}

		/// <summary>
		/// Closing goes through MainForm_FormClosing, so the warning and the settings save apply
		/// here as well.
		/// </summary>
		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Shows the about box through an external COM dialog object, passing this window's handle
		/// and the module handle. All errors are swallowed here.
		/// </summary>
		private void ShowAboutDialog()
		{
			try
			{
				BeltaDexDialogLib.IShowAboutDlgDispatch oAbout = new BeltaDexDialogLib.ShowAboutDlg();

				BeltaDexDialogLib.IBeltaDexSetString oAboutString = oAbout as BeltaDexDialogLib.IBeltaDexSetString;
				if (oAboutString != null)
				{
					oAboutString.SetString(3, TelvaVo.Properties.Resources.ProgramDescription);
				}
				int param = 1;
				oAbout.ShowAboutDlg2(this.Handle.ToInt64(), Marshal.GetHINSTANCE(GetType().Module).ToInt64(), 32512, param, 0);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Shows the about box, with AboutFrom as the fallback when the call throws.
		/// </summary>
		private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				ShowAboutDialog();
			}
			catch
			{
				AboutFrom aboutForm = new AboutFrom();
				aboutForm.ShowDialog(this);
			}
		}

		private void toolBtnAddRecord_Click(object sender, EventArgs e)
		{
			addRecord();
		}

		private void toolBtnRemoveRecord_Click(object sender, EventArgs e)
		{
			removeRecord();
		}

		private void toolBtnRemoveAllRecords_Click(object sender, EventArgs e)
		{
			// Remove all goes through the menu handler, which does not read its sender or
			// arguments.
			removeAllRecordsToolStripMenuItem_Click(null, null);
		}

		/// <summary>
		/// Only OK stores the edited warning flag.
		/// </summary>
		private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			OptionsForm dlg = new OptionsForm();
			dlg.ShowWrnMessage = m_bShowWrnMessage;
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				m_bShowWrnMessage = dlg.ShowWrnMessage;
			}
		}

		/// <summary>
		/// Empties the selected tab's log, then rebuilds the list box, which keeps its first line.
		/// </summary>
		private void clearAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			lock (schedulesTabCtrl)
			{
				if (schedulesTabCtrl.SelectedTab == null || schedulesTabCtrl.SelectedTab.Controls.Count == 0)
				{
					return;
				}
				var scheduleCtrl = schedulesTabCtrl.SelectedTab.Controls[0] as ScheduleCtrl;
				if (null != scheduleCtrl)
				{
					scheduleCtrl.LogLst.Clear();
					updateScheduleLog(scheduleCtrl);
				}
			}
		}

		/// <summary>
		/// Copies the selected list box lines to the clipboard, one per line and in list order.
		/// </summary>
		private void copyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				lock (schedulesTabCtrl)
				{
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < listBoxGraphParam.Items.Count; i++)
					{
						if (listBoxGraphParam.GetSelected(i))
						{
							sb.AppendLine(listBoxGraphParam.Items[i].ToString());
						}
					}
					Clipboard.SetText(sb.ToString());
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Selects every line; the list box allows this because it uses extended multiple
		/// selection.
		/// </summary>
		private void selectAlToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				lock (schedulesTabCtrl)
				{
					for (int i = 0; i < listBoxGraphParam.Items.Count; i++)
					{
						listBoxGraphParam.SetSelected(i, true);
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void toolBtnModifyRecord_Click(object sender, EventArgs e)
		{
			editRecord();
		}

		private void modifyRecordToolStripMenuItem_Click(object sender, EventArgs e)
		{
			editRecord();
		}

		/// <summary>
		/// Loads a graph from an XML file into the first server and adds it as a tab when its name
		/// marks a base graph. Any other loaded graph is deleted again and reported as an error.
		/// </summary>
		private void toolBtnLoadGraph_Click(object sender, EventArgs e)
		{
			string dlgtitle = "Select file";
			SLGServer server;
			SLGGraph graph;

			try
			{
				// Only the first server is used; with no servers, the handler does nothing.
				server = m_scheduler.EnumerateServers().FirstOrDefault();
				if (null == server)
				{
					return;
				}

				// We accept only '.xml' files
				var dlg = new OpenFileDialog()
				{
					AddExtension = true,
					DefaultExt = "xml",
					Filter = "XML Files (*.xml)|*.xml",
					Title = dlgtitle,
					InitialDirectory = _initDirectory,
				};

				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					return; // user cancelled
				}

				// The folder is remembered even if loading the file then fails.
				_initDirectory = Path.GetDirectoryName(dlg.FileName);

				graph = null;

				// The server's last error message becomes the text shown to the user.
				if (0 != server.LoadGraphFromFile(dlg.FileName, out graph) || null == graph)
				{
					int errorCode;
					string errorSource, errorMessage;
					server.GetLastErrorInfo(out errorCode, out errorSource, out errorMessage);
					throw new Exception(errorMessage);
				}

				if (isBaseGraph(graph.Name))
				{
					processGraph(server, graph);
					graph.Update();
					enableCtrlsOnConnect();
				}
				else
				{
					server.DeleteGraph(graph.Name);
					throw new Exception("Graph " + graph.Name + " isn't a graph for TelvaVo.");
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Saves the selected tab's base graph to an XML file, offering the graph name as the
		/// default file name.
		/// </summary>
		private void toolBtnSaveGraph_Click(object sender, EventArgs e)
		{
			lock (schedulesTabCtrl)
			{
				if (schedulesTabCtrl.SelectedTab == null)
					return; // empty list

				var schedule = schedulesTabCtrl.SelectedTab.Controls[0] as ScheduleCtrl;
				if (null == schedule)
					return; // no tab selected

				SLGServer server;
				m_scheduler.GetServer(schedule.ServerName, out server);
				SLGGraph graph;
				if (0 != server.GetGraphByName(schedule.GraphName, out graph))
				{
					MessageBox.Show(this, String.Format(Properties.Resources.Err_Graph_Get, schedule.GraphName),
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				if (null == graph)
				{
					return;
				}

				string dlgtitle = "Select file";
				var dlg = new SaveFileDialog()
				{
					AddExtension = true,
					DefaultExt = "xml",
					Filter = "XML Files (*.xml)|*.xml",
					Title = dlgtitle,
					FileName = graph.Name,
					InitialDirectory = _initDirectory,
				};

				// Show save file dialog box
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					return; // user cancelled
				}

				_initDirectory = Path.GetDirectoryName(dlg.FileName);

				if (graph.Save(dlg.FileName) != 0)
				{
					MessageBox.Show(this, "Failed to save graph.",
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void loadTasksToolStripMenuItem_Click(object sender, EventArgs e)
		{
			LoadTasks();
		}

		private void toolBtnLoadRecord_Click(object sender, EventArgs e)
		{
			LoadTasks();
		}

		/// <summary>
		/// Reads a task collection from the first Schedule element of an XML file. For each task,
		/// it makes a sub-graph of the tab's base graph with the task's file name and schedules it.
		/// A failure stops the rest, but tasks added before it stay; once a file is chosen, the tab
		/// and commands are always refreshed.
		/// </summary>
		private void LoadTasks()
		{
			lock (schedulesTabCtrl)
			{
				if (schedulesTabCtrl.SelectedTab == null)
				{
					return;
				}
				var schedule = schedulesTabCtrl.SelectedTab.Controls[0] as ScheduleCtrl;
				if (null == schedule)
				{
					return;
				}

				string dlgtitle = "Select task(s) file";
				var dlg = new OpenFileDialog()
				{
					AddExtension = true,
					DefaultExt = "xml",
					Filter = "Task(s) XML Files (*.xml)|*.xml",
					Title = dlgtitle,
					InitialDirectory = _initDirectory,
				};

				// Show open file dialog box
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					return; // user cancelled
				}

				_initDirectory = Path.GetDirectoryName(dlg.FileName);
				try
				{
					// Load tasks from a file and make sure the server is connected
					ScheduleTaskCollection taskCollection = ScheduleTaskCollection.FromXElement(XDocument.Load(dlg.FileName).Descendants(XmlTags.Schedule).First());

					SLGServer server;
					if (0 != m_scheduler.GetServer(schedule.ServerName, out server) || null == server)
					{
						throw new Exception(String.Format(Properties.Resources.Err_Server_Get, schedule.ServerName));
					}

					SLGGraph baseGraph;
					if (0 != server.GetGraphByName(schedule.GraphName, out baseGraph) || null == baseGraph)
					{
						throw new Exception(String.Format(Properties.Resources.Err_Graph_Get, schedule.GraphName));
					}

					lock (m_scheduler)
					{
						// The current rows are turned into task objects once, before the loop, so
						// each loaded task is compared with the rows present before the load.
						var currentTasks = schedule.ScheduleView.Items
							.OfType<ListViewItem>()
							.Select(x => x.Tag as ScheduleTaskInfo)
							.Where(x => x != null)
							.Select(taskInfo => CreateScheduleTask(server, taskInfo)).ToList();
						foreach (var task in taskCollection.ScheduleTasks)
						{
							// Compare decides whether a loaded task matches an existing row. A
							// match shows both tasks and asks whether to add the new one anyway.
							var existingTask = currentTasks.Find(x => x.Compare(task));
							if (null != existingTask)
							{
								if (DialogResult.No == MessageBox.Show(this, string.Format("Schedule task with file name '{0}' already exists!\nExisting task:\n{1}\nNew task:\n{2}\n\nInsert it anyway?", task.FileName, existingTask, task),
									Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
								{
									continue;
								}
							}

							SLGGraph subGraph;

							if (0 != createSubGraph(server, baseGraph, task.FileName, 0, string.Empty, out subGraph) || null == subGraph)
							{
								throw new Exception(String.Format(Properties.Resources.Err_Graph_CreateForFile, task.FileName));
							}

							// No per-day entries means a single start and stop with a daily flag;
							// otherwise the per-day lists are used, as in addRecord.
							if (0 == task.TaskTimeDescs.Count)
							{
								SLGScheduleTask scheduleTask;
								if (0 != m_scheduler.Schedule.AddTask(subGraph.Task, task.StartTime, task.StopTime, task.Daily, out scheduleTask) || null == scheduleTask)
								{
									m_scheduler.DeleteTask(subGraph.Name);
									server.DeleteGraph(subGraph.Name);
									throw new Exception(String.Format(Properties.Resources.Err_Graph_CreateForFile, task.FileName));
								}
							}
							else
							{
								SLGScheduleTask scheduleTask;
								if (0 != m_scheduler.Schedule.AddTask2(subGraph.Task, task.DayOfWeeks, task.StartTimes, task.StopTimes, out scheduleTask) || null == scheduleTask)
								{
									m_scheduler.DeleteTask(subGraph.Name);
									server.DeleteGraph(subGraph.Name);
									throw new Exception(String.Format(Properties.Resources.Err_Graph_CreateForFile, task.FileName));
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				finally
				{
					schedule.updateSchedule();
					EnableTaskMenuItems(schedule.ScheduleView.SelectedItems.Count != 0, schedule.ScheduleView.Items.Count != 0);
				}
			}
		}

		private void saveCurrentTaskToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveCurrentTask();
		}

		private void toolBtnSaveCurrent_Click(object sender, EventArgs e)
		{
			SaveCurrentTask();
		}

		/// <summary>
		/// Writes the selected task, with its output file name, to an XML file. The default name is
		/// the app prefix, task_, the tab title, an underscore and the output file name without
		/// extension. For tab Cam1 and file rec.ts this gives the prefix followed by
		/// task_Cam1_rec.xml.
		/// </summary>
		private void SaveCurrentTask()
		{
			try
			{
				lock (schedulesTabCtrl)
				{
					if (schedulesTabCtrl.SelectedTab == null)
					{
						return;
					}
					var schedule = schedulesTabCtrl.SelectedTab.Controls[0] as ScheduleCtrl;
					if (null == schedule || schedule.ScheduleView.SelectedItems.Count <= 0)
					{
						return;
					}
					var taskInfo = schedule.ScheduleView.SelectedItems[0].Tag as ScheduleTaskInfo;
					if (taskInfo == null)
					{
						return;
					}
					lock (m_scheduler)
					{
						SLGServer server;
						if (0 != m_scheduler.GetServer(schedule.ServerName, out server))
						{
							throw new Exception(String.Format(Properties.Resources.Err_Server_Get, schedule.ServerName));
						}

						var task = CreateScheduleTask(server, taskInfo);

						ScheduleTaskCollection taskCollection = new ScheduleTaskCollection(task);


						string prefix = Properties.Resources.App_Graph_Prefix + Properties.Resources.Base_Graph_Prefix;
						// Removes the prefix length from the graph name to get the tab title, as
						// processBaseGraph does.
						string tabName = schedule.GraphName.Substring(prefix.Length);
						string defaultFileName = Properties.Resources.App_Graph_Prefix + "task_" + tabName + "_" + Path.GetFileNameWithoutExtension(task.FileName) + ".xml";

						string dlgtitle = "Select task(s) file";
						var dlg = new SaveFileDialog()
						{
							AddExtension = true,
							DefaultExt = "xml",
							Filter = "Task(s) XML Files (*.xml)|*.xml",
							Title = dlgtitle,
							FileName = defaultFileName,
							InitialDirectory = _initDirectory,
						};

						// Show save file dialog box
						if (dlg.ShowDialog(this) != DialogResult.OK)
						{
							return; // user cancelled
						}
						_initDirectory = Path.GetDirectoryName(dlg.FileName);
						taskCollection.Save(dlg.FileName);
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Builds a task that can be saved from a row: finds the schedule entry by id and reads the
		/// output file name from its graph's XML. Returns null when the id is no longer in the
		/// schedule.
		/// </summary>
		private ScheduleTask CreateScheduleTask(SLGServer server, ScheduleTaskInfo taskInfo)
		{
			var scheduleTask = m_scheduler.Schedule.EnumerateTasks().Where(task => task.Id == taskInfo.Id).FirstOrDefault();
			if (null == scheduleTask)
			{
				return null;
			}

			SLGGraph graph;
			server.GetGraphByName(scheduleTask.Task.Name, out graph);

			string outputFilterName = GraphOperationHelper.FindOutputFilterName(graph);

			string xmlConfig;
			graph.GetXmlConfiguration(out xmlConfig);

			string fileName = XmlGraphConfigParser.getDeviceFileName(xmlConfig, outputFilterName);

			return new ScheduleTask(scheduleTask, fileName);
		}

		private void saveAllTasksToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveAllTasks();
		}

		private void toolBtnSaveAllTasks_Click(object sender, EventArgs e)
		{
			SaveAllTasks();
		}

		/// <summary>
		/// Writes every task row of the selected tab to one XML file. The default name is the
		/// prefix, tasks_, the tab title and .xml; nothing happens when the list is empty.
		/// </summary>
		private void SaveAllTasks()
		{
			try
			{
				lock (schedulesTabCtrl)
				{
					if (schedulesTabCtrl.SelectedTab == null)
					{
						return;
					}
					var schedule = schedulesTabCtrl.SelectedTab.Controls[0] as ScheduleCtrl;
					if (null == schedule || schedule.ScheduleView.Items.Count <= 0)
					{
						return;
					}
					lock (m_scheduler)
					{
						SLGServer server;
						if (0 != m_scheduler.GetServer(schedule.ServerName, out server))
						{
							throw new Exception(String.Format(Properties.Resources.Err_Server_Get, schedule.ServerName));
						}

						ScheduleTaskCollection taskCollection = new ScheduleTaskCollection(schedule.ScheduleView.Items
							.OfType<ListViewItem>()
							.Select(x => x.Tag as ScheduleTaskInfo)
							.Where(x => x != null)
							.Select(taskInfo => CreateScheduleTask(server, taskInfo)));

						string prefix = Properties.Resources.App_Graph_Prefix + Properties.Resources.Base_Graph_Prefix;
						string tabName = schedule.GraphName.Substring(prefix.Length);
						string defaultFileName = Properties.Resources.App_Graph_Prefix + "tasks_" + tabName + ".xml";

						string dlgtitle = "Select tasks file";
						var dlg = new SaveFileDialog()
						{
							AddExtension = true,
							DefaultExt = "xml",
							Filter = "Tasks XML Files (*.xml)|*.xml",
							Title = dlgtitle,
							FileName = defaultFileName,
							InitialDirectory = _initDirectory,
						};

						// Show save file dialog box
						if (dlg.ShowDialog(this) != DialogResult.OK)
						{
							return; // user cancelled
						}
						_initDirectory = Path.GetDirectoryName(dlg.FileName);
						taskCollection.Save(dlg.FileName);
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Disposes the designer's component container, which holds the context menu, then the form
		/// itself.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the menus, toolbar, split panel, tab control and log list box, and wires each
		/// menu item and its toolbar twin to the same or a matching handler. The disconnect
		/// commands start disabled until a connection is made.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.disconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectSchedulerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.graphToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addGraphToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editGraphToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeGraphToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.loadGraphToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveGraphToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.scheduleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addRecordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.modifyRecordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeRecordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeAllRecordsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.loadTasksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveCurrentTaskToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveAllTasksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolBtnScheduler = new System.Windows.Forms.ToolStripButton();
			this.toolBtnConnect = new System.Windows.Forms.ToolStripButton();
			this.toolBtnDisconnect = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolBtnAddGraph = new System.Windows.Forms.ToolStripButton();
			this.toolBtnEditGraph = new System.Windows.Forms.ToolStripButton();
			this.toolBtnRemoveGraph = new System.Windows.Forms.ToolStripButton();
			this.toolBtnLoadGraph = new System.Windows.Forms.ToolStripButton();
			this.toolBtnSaveGraph = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolBtnAddRecord = new System.Windows.Forms.ToolStripButton();
			this.toolBtnModifyRecord = new System.Windows.Forms.ToolStripButton();
			this.toolBtnRemoveRecord = new System.Windows.Forms.ToolStripButton();
			this.toolBtnRemoveAllRecords = new System.Windows.Forms.ToolStripButton();
			this.toolBtnLoadRecord = new System.Windows.Forms.ToolStripButton();
			this.toolBtnSaveCurrent = new System.Windows.Forms.ToolStripButton();
			this.toolBtnSaveAllTasks = new System.Windows.Forms.ToolStripButton();
			this.splitContainerMain = new System.Windows.Forms.SplitContainer();
			this.schedulesTabCtrl = new System.Windows.Forms.TabControl();
			this.listBoxGraphParam = new System.Windows.Forms.ListBox();
			this.contextMenuGraphParam = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectAlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.clearAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStrip1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
			this.splitContainerMain.Panel1.SuspendLayout();
			this.splitContainerMain.Panel2.SuspendLayout();
			this.splitContainerMain.SuspendLayout();
			this.contextMenuGraphParam.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileToolStripMenuItem,
			this.graphToolStripMenuItem,
			this.scheduleToolStripMenuItem,
			this.helpToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(592, 24);
			this.menuStrip1.TabIndex = 3;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.connectToolStripMenuItem,
			this.disconnectToolStripMenuItem,
			this.selectSchedulerToolStripMenuItem,
			this.toolStripSeparator3,
			this.optionsToolStripMenuItem,
			this.toolStripMenuItem1,
			this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "File";
			// 
			// connectToolStripMenuItem
			// 
			this.connectToolStripMenuItem.Image = global::TelvaVo.Properties.Resources.connect_16x16;
			this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
			this.connectToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.connectToolStripMenuItem.Text = "Connect";
			this.connectToolStripMenuItem.Click += new System.EventHandler(this.toolBtnConnect_Click);
			// 
			// disconnectToolStripMenuItem
			// 
			this.disconnectToolStripMenuItem.Enabled = false;
			this.disconnectToolStripMenuItem.Image = global::TelvaVo.Properties.Resources.disconnect_16x16;
			this.disconnectToolStripMenuItem.Name = "disconnectToolStripMenuItem";
			this.disconnectToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.disconnectToolStripMenuItem.Text = "Disconnect";
			this.disconnectToolStripMenuItem.Click += new System.EventHandler(this.toolBtnDisconnect_Click);
			// 
			// selectSchedulerToolStripMenuItem
			// 
			this.selectSchedulerToolStripMenuItem.Image = global::TelvaVo.Properties.Resources.Globe_16x16;
			this.selectSchedulerToolStripMenuItem.Name = "selectSchedulerToolStripMenuItem";
			this.selectSchedulerToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.selectSchedulerToolStripMenuItem.Text = "Select scheduler";
			this.selectSchedulerToolStripMenuItem.Click += new System.EventHandler(this.toolBtnScheduler_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(156, 6);
			// 
			// optionsToolStripMenuItem
			// 
			this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			this.optionsToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.optionsToolStripMenuItem.Text = "Options";
			this.optionsToolStripMenuItem.Click += new System.EventHandler(this.optionsToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(156, 6);
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.exitToolStripMenuItem.Text = "Exit";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// graphToolStripMenuItem
			// 
			this.graphToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.addGraphToolStripMenuItem,
			this.editGraphToolStripMenuItem,
			this.removeGraphToolStripMenuItem,
			this.loadGraphToolStripMenuItem,
			this.saveGraphToolStripMenuItem});
			this.graphToolStripMenuItem.Name = "graphToolStripMenuItem";
			this.graphToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
			this.graphToolStripMenuItem.Text = "Graph";
			// 
			// addGraphToolStripMenuItem
			// 
			this.addGraphToolStripMenuItem.Image = global::TelvaVo.Properties.Resources.Add_16x;
			this.addGraphToolStripMenuItem.Name = "addGraphToolStripMenuItem";
			this.addGraphToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
			this.addGraphToolStripMenuItem.Text = "Add graph";
			this.addGraphToolStripMenuItem.Click += new System.EventHandler(this.toolBtnAddGraph_Click);
			// 
			// editGraphToolStripMenuItem
			// 
			this.editGraphToolStripMenuItem.Image = global::TelvaVo.Properties.Resources.options_16x16;
			this.editGraphToolStripMenuItem.Name = "editGraphToolStripMenuItem";
			this.editGraphToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
			this.editGraphToolStripMenuItem.Text = "Edit graph";
			this.editGraphToolStripMenuItem.Click += new System.EventHandler(this.toolBtnEditGraph_Click);
			// 
			// removeGraphToolStripMenuItem
			// 
			this.removeGraphToolStripMenuItem.Image = global::TelvaVo.Properties.Resources.Close_red_16x;
			this.removeGraphToolStripMenuItem.Name = "removeGraphToolStripMenuItem";
			this.removeGraphToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
			this.removeGraphToolStripMenuItem.Text = "Remove graph";
			this.removeGraphToolStripMenuItem.Click += new System.EventHandler(this.toolBtnRemoveGraph_Click);
			// 
			// loadGraphToolStripMenuItem
			// 
			this.loadGraphToolStripMenuItem.Image = global::TelvaVo.Properties.Resources.open_graph_2;
			this.loadGraphToolStripMenuItem.Name = "loadGraphToolStripMenuItem";
			this.loadGraphToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
			this.loadGraphToolStripMenuItem.Text = "Load graph";
			this.loadGraphToolStripMenuItem.Click += new System.EventHandler(this.toolBtnLoadGraph_Click);
			// 
			// saveGraphToolStripMenuItem
			// 
			this.saveGraphToolStripMenuItem.Image = global::TelvaVo.Properties.Resources.Save_graph;
			this.saveGraphToolStripMenuItem.Name = "saveGraphToolStripMenuItem";
			this.saveGraphToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
			this.saveGraphToolStripMenuItem.Text = "Save graph";
			this.saveGraphToolStripMenuItem.Click += new System.EventHandler(this.toolBtnSaveGraph_Click);
			// 
			// scheduleToolStripMenuItem
			// 
			this.scheduleToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.addRecordToolStripMenuItem,
			this.modifyRecordToolStripMenuItem,
			this.removeRecordToolStripMenuItem,
			this.removeAllRecordsToolStripMenuItem,
			this.loadTasksToolStripMenuItem,
			this.saveCurrentTaskToolStripMenuItem,
			this.saveAllTasksToolStripMenuItem});
			this.scheduleToolStripMenuItem.Name = "scheduleToolStripMenuItem";
			this.scheduleToolStripMenuItem.Size = new System.Drawing.Size(67, 20);
			this.scheduleToolStripMenuItem.Text = "Schedule";
			// 
			// addRecordToolStripMenuItem
			// 
			this.addRecordToolStripMenuItem.Image = global::TelvaVo.Properties.Resources.add_task;
			this.addRecordToolStripMenuItem.Name = "addRecordToolStripMenuItem";
			this.addRecordToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
			this.addRecordToolStripMenuItem.Text = "Add task";
			this.addRecordToolStripMenuItem.Click += new System.EventHandler(this.addRecordToolStripMenuItem_Click);
			// 
			// modifyRecordToolStripMenuItem
			// 
			this.modifyRecordToolStripMenuItem.Image = global::TelvaVo.Properties.Resources.Edit_16x16;
			this.modifyRecordToolStripMenuItem.Name = "modifyRecordToolStripMenuItem";
			this.modifyRecordToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
			this.modifyRecordToolStripMenuItem.Text = "Modify task";
			this.modifyRecordToolStripMenuItem.Click += new System.EventHandler(this.modifyRecordToolStripMenuItem_Click);
			// 
			// removeRecordToolStripMenuItem
			// 
			this.removeRecordToolStripMenuItem.Image = global::TelvaVo.Properties.Resources.delete_task;
			this.removeRecordToolStripMenuItem.Name = "removeRecordToolStripMenuItem";
			this.removeRecordToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
			this.removeRecordToolStripMenuItem.Text = "Remove task";
			this.removeRecordToolStripMenuItem.Click += new System.EventHandler(this.removeRecordToolStripMenuItem_Click);
			// 
			// removeAllRecordsToolStripMenuItem
			// 
			this.removeAllRecordsToolStripMenuItem.Image = global::TelvaVo.Properties.Resources.remove_all_tasks;
			this.removeAllRecordsToolStripMenuItem.Name = "removeAllRecordsToolStripMenuItem";
			this.removeAllRecordsToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
			this.removeAllRecordsToolStripMenuItem.Text = "Remove all tasks";
			this.removeAllRecordsToolStripMenuItem.Click += new System.EventHandler(this.removeAllRecordsToolStripMenuItem_Click);
			// 
			// loadTasksToolStripMenuItem
			// 
			this.loadTasksToolStripMenuItem.Image = global::TelvaVo.Properties.Resources.open_task_2;
			this.loadTasksToolStripMenuItem.Name = "loadTasksToolStripMenuItem";
			this.loadTasksToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
			this.loadTasksToolStripMenuItem.Text = "Load task(s)";
			this.loadTasksToolStripMenuItem.Click += new System.EventHandler(this.loadTasksToolStripMenuItem_Click);
			// 
			// saveCurrentTaskToolStripMenuItem
			// 
			this.saveCurrentTaskToolStripMenuItem.Image = global::TelvaVo.Properties.Resources.save_task;
			this.saveCurrentTaskToolStripMenuItem.Name = "saveCurrentTaskToolStripMenuItem";
			this.saveCurrentTaskToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
			this.saveCurrentTaskToolStripMenuItem.Text = "Save current task";
			this.saveCurrentTaskToolStripMenuItem.Click += new System.EventHandler(this.saveCurrentTaskToolStripMenuItem_Click);
			// 
			// saveAllTasksToolStripMenuItem
			// 
			this.saveAllTasksToolStripMenuItem.Image = global::TelvaVo.Properties.Resources.SaveAll_16x;
			this.saveAllTasksToolStripMenuItem.Name = "saveAllTasksToolStripMenuItem";
			this.saveAllTasksToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
			this.saveAllTasksToolStripMenuItem.Text = "Save all tasks";
			this.saveAllTasksToolStripMenuItem.Click += new System.EventHandler(this.saveAllTasksToolStripMenuItem_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.aboutToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
			this.helpToolStripMenuItem.Text = "Help";
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
			this.aboutToolStripMenuItem.Text = "About TelvaVo...";
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolBtnScheduler,
			this.toolBtnConnect,
			this.toolBtnDisconnect,
			this.toolStripSeparator2,
			this.toolBtnAddGraph,
			this.toolBtnEditGraph,
			this.toolBtnRemoveGraph,
			this.toolBtnLoadGraph,
			this.toolBtnSaveGraph,
			this.toolStripSeparator1,
			this.toolBtnAddRecord,
			this.toolBtnModifyRecord,
			this.toolBtnRemoveRecord,
			this.toolBtnRemoveAllRecords,
			this.toolBtnLoadRecord,
			this.toolBtnSaveCurrent,
			this.toolBtnSaveAllTasks});
			this.toolStrip1.Location = new System.Drawing.Point(0, 24);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(592, 25);
			this.toolStrip1.TabIndex = 4;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// toolBtnScheduler
			// 
			this.toolBtnScheduler.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolBtnScheduler.Image = global::TelvaVo.Properties.Resources.Globe_16x16;
			this.toolBtnScheduler.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolBtnScheduler.Name = "toolBtnScheduler";
			this.toolBtnScheduler.Size = new System.Drawing.Size(23, 22);
			this.toolBtnScheduler.Text = "Select scheduler";
			this.toolBtnScheduler.Click += new System.EventHandler(this.toolBtnScheduler_Click);
			// 
			// toolBtnConnect
			// 
			this.toolBtnConnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolBtnConnect.Image = global::TelvaVo.Properties.Resources.connect_16x16;
			this.toolBtnConnect.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolBtnConnect.Name = "toolBtnConnect";
			this.toolBtnConnect.Size = new System.Drawing.Size(23, 22);
			this.toolBtnConnect.Text = "Connect";
			this.toolBtnConnect.Click += new System.EventHandler(this.toolBtnConnect_Click);
			// 
			// toolBtnDisconnect
			// 
			this.toolBtnDisconnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolBtnDisconnect.Enabled = false;
			this.toolBtnDisconnect.Image = global::TelvaVo.Properties.Resources.disconnect_16x16;
			this.toolBtnDisconnect.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolBtnDisconnect.Name = "toolBtnDisconnect";
			this.toolBtnDisconnect.Size = new System.Drawing.Size(23, 22);
			this.toolBtnDisconnect.Text = "Disconnect";
			this.toolBtnDisconnect.Click += new System.EventHandler(this.toolBtnDisconnect_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// toolBtnAddGraph
			// 
			this.toolBtnAddGraph.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolBtnAddGraph.Image = global::TelvaVo.Properties.Resources.Add_16x;
			this.toolBtnAddGraph.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolBtnAddGraph.Name = "toolBtnAddGraph";
			this.toolBtnAddGraph.Size = new System.Drawing.Size(23, 22);
			this.toolBtnAddGraph.Text = "Add graph";
			this.toolBtnAddGraph.Click += new System.EventHandler(this.toolBtnAddGraph_Click);
			// 
			// toolBtnEditGraph
			// 
			this.toolBtnEditGraph.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolBtnEditGraph.Image = global::TelvaVo.Properties.Resources.options_16x16;
			this.toolBtnEditGraph.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolBtnEditGraph.Name = "toolBtnEditGraph";
			this.toolBtnEditGraph.Size = new System.Drawing.Size(23, 22);
			this.toolBtnEditGraph.Text = "Edit graph";
			this.toolBtnEditGraph.Click += new System.EventHandler(this.toolBtnEditGraph_Click);
			// 
			// toolBtnRemoveGraph
			// 
			this.toolBtnRemoveGraph.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolBtnRemoveGraph.Image = global::TelvaVo.Properties.Resources.Close_red_16x;
			this.toolBtnRemoveGraph.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolBtnRemoveGraph.Name = "toolBtnRemoveGraph";
			this.toolBtnRemoveGraph.Size = new System.Drawing.Size(23, 22);
			this.toolBtnRemoveGraph.Text = "Remove graph";
			this.toolBtnRemoveGraph.Click += new System.EventHandler(this.toolBtnRemoveGraph_Click);
			// 
			// toolBtnLoadGraph
			// 
			this.toolBtnLoadGraph.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolBtnLoadGraph.Image = global::TelvaVo.Properties.Resources.open_graph_2;
			this.toolBtnLoadGraph.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolBtnLoadGraph.Name = "toolBtnLoadGraph";
			this.toolBtnLoadGraph.Size = new System.Drawing.Size(23, 22);
			this.toolBtnLoadGraph.Text = "Load graph from file";
			this.toolBtnLoadGraph.Click += new System.EventHandler(this.toolBtnLoadGraph_Click);
			// 
			// toolBtnSaveGraph
			// 
			this.toolBtnSaveGraph.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolBtnSaveGraph.Image = global::TelvaVo.Properties.Resources.Save_graph;
			this.toolBtnSaveGraph.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolBtnSaveGraph.Name = "toolBtnSaveGraph";
			this.toolBtnSaveGraph.Size = new System.Drawing.Size(23, 22);
			this.toolBtnSaveGraph.Text = "Save base graph to file";
			this.toolBtnSaveGraph.Click += new System.EventHandler(this.toolBtnSaveGraph_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// toolBtnAddRecord
			// 
			this.toolBtnAddRecord.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolBtnAddRecord.Image = global::TelvaVo.Properties.Resources.add_task;
			this.toolBtnAddRecord.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolBtnAddRecord.Name = "toolBtnAddRecord";
			this.toolBtnAddRecord.Size = new System.Drawing.Size(23, 22);
			this.toolBtnAddRecord.Text = "Add task";
			this.toolBtnAddRecord.Click += new System.EventHandler(this.toolBtnAddRecord_Click);
			// 
			// toolBtnModifyRecord
			// 
			this.toolBtnModifyRecord.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolBtnModifyRecord.Image = global::TelvaVo.Properties.Resources.Edit_16x16;
			this.toolBtnModifyRecord.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolBtnModifyRecord.Name = "toolBtnModifyRecord";
			this.toolBtnModifyRecord.Size = new System.Drawing.Size(23, 22);
			this.toolBtnModifyRecord.Text = "Modify task";
			this.toolBtnModifyRecord.Click += new System.EventHandler(this.toolBtnModifyRecord_Click);
			// 
			// toolBtnRemoveRecord
			// 
			this.toolBtnRemoveRecord.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolBtnRemoveRecord.Image = global::TelvaVo.Properties.Resources.delete_task;
			this.toolBtnRemoveRecord.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolBtnRemoveRecord.Name = "toolBtnRemoveRecord";
			this.toolBtnRemoveRecord.Size = new System.Drawing.Size(23, 22);
			this.toolBtnRemoveRecord.Text = "Remove task";
			this.toolBtnRemoveRecord.Click += new System.EventHandler(this.toolBtnRemoveRecord_Click);
			// 
			// toolBtnRemoveAllRecords
			// 
			this.toolBtnRemoveAllRecords.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolBtnRemoveAllRecords.Image = global::TelvaVo.Properties.Resources.remove_all_tasks;
			this.toolBtnRemoveAllRecords.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolBtnRemoveAllRecords.Name = "toolBtnRemoveAllRecords";
			this.toolBtnRemoveAllRecords.Size = new System.Drawing.Size(23, 22);
			this.toolBtnRemoveAllRecords.Text = "Remove all tasks";
			this.toolBtnRemoveAllRecords.Click += new System.EventHandler(this.toolBtnRemoveAllRecords_Click);
			// 
			// toolBtnLoadRecord
			// 
			this.toolBtnLoadRecord.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolBtnLoadRecord.Image = global::TelvaVo.Properties.Resources.open_task_2;
			this.toolBtnLoadRecord.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolBtnLoadRecord.Name = "toolBtnLoadRecord";
			this.toolBtnLoadRecord.Size = new System.Drawing.Size(23, 22);
			this.toolBtnLoadRecord.Text = "Load task(s) from file";
			this.toolBtnLoadRecord.ToolTipText = "Load task(s) from file";
			this.toolBtnLoadRecord.Click += new System.EventHandler(this.toolBtnLoadRecord_Click);
			// 
			// toolBtnSaveCurrent
			// 
			this.toolBtnSaveCurrent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolBtnSaveCurrent.Image = global::TelvaVo.Properties.Resources.save_task;
			this.toolBtnSaveCurrent.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolBtnSaveCurrent.Name = "toolBtnSaveCurrent";
			this.toolBtnSaveCurrent.Size = new System.Drawing.Size(23, 22);
			this.toolBtnSaveCurrent.Text = "Save current task to file";
			this.toolBtnSaveCurrent.ToolTipText = "Save current task to file";
			this.toolBtnSaveCurrent.Click += new System.EventHandler(this.toolBtnSaveCurrent_Click);
			// 
			// toolBtnSaveAllTasks
			// 
			this.toolBtnSaveAllTasks.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolBtnSaveAllTasks.Image = global::TelvaVo.Properties.Resources.SaveAll_16x;
			this.toolBtnSaveAllTasks.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolBtnSaveAllTasks.Name = "toolBtnSaveAllTasks";
			this.toolBtnSaveAllTasks.Size = new System.Drawing.Size(23, 22);
			this.toolBtnSaveAllTasks.Text = "Save all tasks to file";
			this.toolBtnSaveAllTasks.ToolTipText = "Save all tasks to file";
			this.toolBtnSaveAllTasks.Click += new System.EventHandler(this.toolBtnSaveAllTasks_Click);
			// 
			// splitContainerMain
			// 
			this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerMain.Location = new System.Drawing.Point(0, 49);
			this.splitContainerMain.Name = "splitContainerMain";
			this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainerMain.Panel1
			// 
			this.splitContainerMain.Panel1.Controls.Add(this.schedulesTabCtrl);
			this.splitContainerMain.Panel1MinSize = 50;
			// 
			// splitContainerMain.Panel2
			// 
			this.splitContainerMain.Panel2.Controls.Add(this.listBoxGraphParam);
			this.splitContainerMain.Panel2.Margin = new System.Windows.Forms.Padding(3);
			this.splitContainerMain.Panel2.Padding = new System.Windows.Forms.Padding(3);
			this.splitContainerMain.Panel2MinSize = 50;
			this.splitContainerMain.Size = new System.Drawing.Size(592, 299);
			this.splitContainerMain.SplitterDistance = 243;
			this.splitContainerMain.TabIndex = 0;
			// 
			// schedulesTabCtrl
			// 
			this.schedulesTabCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.schedulesTabCtrl.Location = new System.Drawing.Point(0, 0);
			this.schedulesTabCtrl.Name = "schedulesTabCtrl";
			this.schedulesTabCtrl.SelectedIndex = 0;
			this.schedulesTabCtrl.Size = new System.Drawing.Size(592, 243);
			this.schedulesTabCtrl.TabIndex = 0;
			this.schedulesTabCtrl.SelectedIndexChanged += new System.EventHandler(this.schedulesTabCtrl_SelectedIndexChanged);
			// 
			// listBoxGraphParam
			// 
			this.listBoxGraphParam.ContextMenuStrip = this.contextMenuGraphParam;
			this.listBoxGraphParam.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBoxGraphParam.FormattingEnabled = true;
			this.listBoxGraphParam.Location = new System.Drawing.Point(3, 3);
			this.listBoxGraphParam.Name = "listBoxGraphParam";
			this.listBoxGraphParam.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBoxGraphParam.Size = new System.Drawing.Size(586, 46);
			this.listBoxGraphParam.TabIndex = 0;
			// 
			// contextMenuGraphParam
			// 
			this.contextMenuGraphParam.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.copyToolStripMenuItem,
			this.selectAlToolStripMenuItem,
			this.toolStripMenuItem2,
			this.clearAllToolStripMenuItem});
			this.contextMenuGraphParam.Name = "contextMenuGraphParam";
			this.contextMenuGraphParam.Size = new System.Drawing.Size(121, 76);
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.Size = new System.Drawing.Size(120, 22);
			this.copyToolStripMenuItem.Text = "Copy";
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
			// 
			// selectAlToolStripMenuItem
			// 
			this.selectAlToolStripMenuItem.Name = "selectAlToolStripMenuItem";
			this.selectAlToolStripMenuItem.Size = new System.Drawing.Size(120, 22);
			this.selectAlToolStripMenuItem.Text = "Select all";
			this.selectAlToolStripMenuItem.Click += new System.EventHandler(this.selectAlToolStripMenuItem_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(117, 6);
			// 
			// clearAllToolStripMenuItem
			// 
			this.clearAllToolStripMenuItem.Name = "clearAllToolStripMenuItem";
			this.clearAllToolStripMenuItem.Size = new System.Drawing.Size(120, 22);
			this.clearAllToolStripMenuItem.Text = "Clear all";
			this.clearAllToolStripMenuItem.Click += new System.EventHandler(this.clearAllToolStripMenuItem_Click);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(592, 348);
			this.Controls.Add(this.splitContainerMain);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.menuStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.MinimumSize = new System.Drawing.Size(600, 300);
			this.Name = "MainForm";
			this.Text = "TelvaVo";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.splitContainerMain.Panel1.ResumeLayout(false);
			this.splitContainerMain.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
			this.splitContainerMain.ResumeLayout(false);
			this.contextMenuGraphParam.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
