/*
 * Lets the user pick a computer through the shell's BrowseForFolder dialog, rooted at the network
 * folder with the browse-for-computer flag, and returns the chosen item's title or null.
 */
using System;
using System.Windows;

namespace FDOnAir2
{
	public class Shell32
	{
		const int BIF_BROWSEFORCOMPUTER = 0x1000;

		static SLAppWork.TransString mSelectComputer = "#Select a computer";

		public static string BrowseForComputer(Window parent)
		{
			object result = null;
			ComWrappers.Com_Folder folder;
			try
			{
				Type type;
				object shellAppObj;
				type = Type.GetTypeFromProgID("Shell.Application");
				shellAppObj = Activator.CreateInstance(type);
				// Late binding through InvokeMember calls the dialog by name on the
				// Shell.Application object; any exception is traced and yields null.
				result = type.InvokeMember("BrowseForFolder", System.Reflection.BindingFlags.InvokeMethod, null, shellAppObj,
					new object[] { Common.WindowHandle.GetHandle(parent).ToInt32(), (string)mSelectComputer, BIF_BROWSEFORCOMPUTER, global::Shell32.ShellSpecialFolderConstants.ssfNETWORK });
			}
			catch (Exception ex)
			{
				Common.Trace.WriteLine(SLAppWork.SM.New + "BrowseForComputers failed" + SLAppWork.SM.NL + ex.Message);
				return null;
			}
			folder = new ComWrappers.Com_Folder(result);
			if(!folder.Valid)
				return null;
			return folder.Title;
		}
	}
}
