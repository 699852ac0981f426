/*
 * Sets up the shared log with the app's short title and writes program messages, prefixed with the
 * server and channel they concern, as in Server=...; Channel=...; message.
 */
using SLCommonWork;

namespace SLAdsRemover
{
	public class Log
	{
		public static void Init()
		{
			SLLogFace.Instance.Init(SLAppWork.AppInfo.ShortTitle);
		}

		public static void Mess(string value)
		{
			SLLogFace.Instance.Log("Program", "Log", value);
		}

		public static void Mess(Server server, string value)
		{
			Mess(SLAppWork.SM.New + "Server=" + server.Sets.Str + "; " + value);
		}
		   
		public static void Mess(Process process, string value)
		{
			Mess(process.Server, SLAppWork.SM.New + "Channel=" + process.Config.Name + "; " + value);
		}
	}
}
