/*
 * Shows an error box, owned by the given window when one is passed. When GetLastErrorInfo returns
 * 0, the code, name and description are formatted into the text through
 * StringResources.ErrorMessage; otherwise only msg is shown.
 */
using System.Windows;
using SLGraphClient;

namespace DradaTia
{
	class ErrorMessageBox
	{
		public static void Show(Window owner, string msg, ISLGSupportErrorInfo errorInfo)
		{
			int errorCode;
			string name;
			string description;
			// A nonzero result means no error details came back, so the plain message is used.
			if (errorInfo.GetLastErrorInfo(out errorCode, out name, out description) != 0)
			{
				if (owner != null)
				{
					MessageBox.Show(owner, msg, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
				}
				else
				{
					MessageBox.Show(msg, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
			else
			{
				string message = string.Format(StringResources.ErrorMessage, msg, errorCode, name, description);
				if (owner != null)
				{
					MessageBox.Show(owner, message, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
				}
				else
				{
					MessageBox.Show(message, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		}
	}
}
