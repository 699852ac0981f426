/*
 * Wraps two Windows shell COM objects behind the ErrInfo base. Com_Shell32 creates the shell
 * object and opens its folder picker, and Com_Folder casts a returned folder object so its title
 * can be read. Each COM call runs inside Do with an operation name, and the value handed back
 * stays null unless that call completes.
 */
using System;
using System.Runtime.InteropServices;

namespace FDOnAir2.ComWrappers
{
	//==================================================

	public class Com_Shell32 : SLCommonWork.ComWrappers.ErrInfo
	{
		global::Shell32.Shell Com;
		public Com_Shell32()
			: base("Shell32")
		{
			ECreate(() => Com = (global::Shell32.Shell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("13709620-C279-11CE-A49E-444553540000"))));
		}

		public override object ComObject
		{
			get
			{
				return Com;
			}
		}

		public global::Shell32.Folder BrowseForFolder(int Hwnd, string Title, int Options, object RootFolder)
		{
			global::Shell32.Folder ret = null;
			Do(() =>
			{
				// Com is cast to IShellDispatch6 to reach BrowseForFolder.
				ret = ((global::Shell32.IShellDispatch6)Com).BrowseForFolder(Hwnd, Title, Options, RootFolder);
			}, "BrowseForFolder");
			return ret;
		}
	}

	//==================================================

	public class Com_Folder : SLCommonWork.ComWrappers.ErrInfo
	{
		global::Shell32.Folder Com;
		public Com_Folder(object obj)
			: base("Folder")
		{
			ECast(obj, () => Com = (global::Shell32.Folder)obj);
		}

		public override object ComObject
		{
			get
			{
				return Com;
			}
		}

		public string Title
		{
			get
			{
				string ret = null;
				Do(() =>
				{
					ret = Com.Title;
				}, "get_Title");
				return ret;
			}
		}
	}
}
