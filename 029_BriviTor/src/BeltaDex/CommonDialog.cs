/*
 * Wraps a COM object, created from a fixed class id, that shows an about dialog. The constructor
 * creates the instance and swallows any failure, which leaves the object null. Show checks which
 * optional interfaces the object has and sends it each non-empty text property. It then loads the
 * running executable to get a module handle and passes that handle, the owner window and the
 * current UI culture's LCID to ShowAboutDlg2. Dispose and the finalizer share one release path
 * that runs only once.
 */
using System;
using System.Reflection;

using System.Runtime.InteropServices;

using BeltaDex;
using System.Windows.Forms;

namespace BeltaDex
{
	#region public interface IBeltaDexAddInfo
	/// <summary>
	/// The wrapped object may implement any of these COM-visible dual interfaces; Show and
	/// SetAddInfo test for each one with "as" and skip the calls when it is missing.
	/// </summary>
	[ComVisible(true)]
	[Guid("31BF054C-5502-4cb6-9927-3484D0A21188")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IBeltaDexAddInfo
	{
		[DispId(1)]
		void SetAddInfo(string bstrAddInfo, string bstrButton, string bstrCaption);	
	}
	[ComVisible(true)]
	[Guid("BC379F80-2583-444c-9F94-8E5C501E6110")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ISetCtrlParams
	{
		[DispId(1)]
		void SetPath4SaveInfoApp(string bstrPath, string bstrArgs);
	}

	[ComVisible(true)]
	[Guid("42AD63C8-ADC4-4bce-BDD6-F6B302D55B85")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IBeltaDexSetString
	{
		[DispId(1)]
		void SetString([In] int nKind, [In] string bstrString);
	}
	#endregion
	public class Dialog : IDisposable
	{
		private static readonly Guid CLSID = new Guid("92B01CAD-E832-4516-AE94-EB0BD965EDB6");
		[DllImport("kernel32")]
		public static extern int LoadLibrary(string lpLibFileName);

		[DllImport("kernel32")]
		public static extern int FreeLibrary(IntPtr hLibModule);
				
		/// <summary>
		/// If the class id cannot be resolved or created, _aboutObj stays null, so Show returns
		/// false and SetAddInfo does nothing.
		/// </summary>
		public Dialog()
		{
			try
			{
				Type t = Type.GetTypeFromCLSID(Dialog.CLSID);
				_aboutObj = Activator.CreateInstance(t);
			}
			catch
			{}
		}

		~Dialog()
		{
			Dispose(false);
		}
		
		public string AboutDlgTitle { get; set; }
		public string ProgramName { get; set; }
		public string VersionNum { get; set; }
		public string ProgramDescr { get; set; }
		public string CopyrightStr { get; set; }
		public string CopyrightCompany { get; set; }
		public string PathToSLSaveInfo { get; set; }
		public string ArgsForSLSaveInfo { get; set; }
		
		/// <summary>
		/// Returns false when the object lacks the dispatch interface, when the module load returns
		/// zero, or when any call throws; otherwise it returns true.
		/// </summary>
		public bool Show(IntPtr owner, bool showUserLicense)
		{
			int hMod = 0;

			try
			{
				IShowAboutDlgDispatch ShowAboutDlgDispatch = _aboutObj as IShowAboutDlgDispatch;
				if (ShowAboutDlgDispatch == null)
				{
					return false;
				}
				IBeltaDexSetString BeltaDexSetString = _aboutObj as IBeltaDexSetString;
				ISetCtrlParams BeltaDexSetCtrl = _aboutObj as ISetCtrlParams;

				if (BeltaDexSetString != null)
				{
					// Set strings
					if (!String.IsNullOrEmpty(AboutDlgTitle))
						BeltaDexSetString.SetString(0, AboutDlgTitle);
					// Each property maps to a fixed kind index for SetString, from 0 for the title
					// through 5 for the company; null or empty values are not sent.
					if (!String.IsNullOrEmpty(ProgramName))
						BeltaDexSetString.SetString(1, ProgramName);
					if (!String.IsNullOrEmpty(VersionNum))
						BeltaDexSetString.SetString(2, VersionNum);
					if (!String.IsNullOrEmpty(ProgramDescr))
						BeltaDexSetString.SetString(3, ProgramDescr);
					if (!String.IsNullOrEmpty(CopyrightStr))
						BeltaDexSetString.SetString(4, CopyrightStr);
					if (!String.IsNullOrEmpty(CopyrightCompany))
						BeltaDexSetString.SetString(5, CopyrightCompany);
					// BeltaDexSetCtrl is used only when the string interface exists, and it can
					// still be null here.
					if (!String.IsNullOrEmpty(PathToSLSaveInfo))
						BeltaDexSetCtrl.SetPath4SaveInfoApp(PathToSLSaveInfo, ArgsForSLSaveInfo);
				}

				System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame(1);
				Type t = sf.GetMethod().DeclaringType;
				// The module handle comes back as an int, and zero means the load failed.
				hMod = LoadLibrary(Application.ExecutablePath);
				if (hMod == 0)
				{
					return false;
				}
				ShowAboutDlgDispatch.ShowAboutDlg2(owner.ToInt64(), new IntPtr(hMod).ToInt64(), 32512, showUserLicense ? 3 : 2,
					System.Threading.Thread.CurrentThread.CurrentUICulture.LCID);
				// Runs only after ShowAboutDlg2 returns normally.
				FreeLibrary(new IntPtr(hMod));
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// This does nothing when the COM object lacks IBeltaDexAddInfo.
		/// </summary>
		public void SetAddInfo(string bstrAddInfo, string bstrButton, string bstrCaption)
		{
			IBeltaDexAddInfo BeltaDexAddInfo = _aboutObj as IBeltaDexAddInfo;
			if (BeltaDexAddInfo != null)
			{
				BeltaDexAddInfo.SetAddInfo(bstrAddInfo, bstrButton, bstrCaption);
			}
		}
		#region IDisposable Members

		/// <summary>
		/// Finalization is suppressed because the COM reference has already been released here.
		/// </summary>
		public void Dispose() 
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion IDisposable Members

		#region private implementations
		// Flag: Has Dispose already been called?
		bool disposed = false;
		private object _aboutObj = null;
		private object _aboutSetPath = null;
		/// <summary>
		/// The disposed flag makes a second call do nothing. Nulling the fields means a later Show
		/// finds no object and returns false. Both the Dispose and the finalizer paths release the
		/// references, whatever the value of disposing.
		/// </summary>
		private void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if(!this.disposed)
			{
				// Release unmanaged objects
				if (_aboutObj != null)
				{
					Marshal.ReleaseComObject(_aboutObj);
					_aboutObj = null;
				}
				if (_aboutSetPath != null)
				{
					Marshal.ReleaseComObject(_aboutSetPath);
					_aboutSetPath = null;
				}
				disposed = true;
			}
		}
		#endregion private implementations
	}
}
