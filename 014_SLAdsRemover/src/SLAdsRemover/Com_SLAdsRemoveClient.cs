/*
 * Wraps the generated SLAdsRemoveClient proxy so every service call goes through the ErrInfo base.
 * Each method runs its call inside Do with the operation name, plus processid where one applies,
 * and returns null when the call does not complete. Construct with a machine name, make calls,
 * then Close.
 */
using SLCommonWork.ComWrappers;
using SLAdsRemover.SLAdsRemoveService;

namespace SLAdsRemover
{
	public class Com_SLAdsRemoveClient : ErrInfo
	{
		SLAdsRemoveClient Com;

		public Com_SLAdsRemoveClient(string machine)
			: base("SLAdsRemoveClient")
		{
			string address = SLAppWork.SM.New + "net.tcp://" + (machine ?? "localhost") + ":8134/SLAdsRemove";
			ECreate(() => Com = new SLAdsRemoveClient("NetTcpBinding_ISLAdsRemove", address));
		}

		public void Close()
		{
			EClose(() => Com.Close());
		}

		public string GetSettings()
		{
			string ret = null;
			Do(() =>
			{
				ret = Com.GetSettings();
			}, "GetSettings");
			return ret;
		}

		public string GetDevices(int lcid)
		{
			string ret = null;
			Do(() =>
			{
				ret = Com.GetDevices(lcid);
			}, "GetDevices");
			return ret;
		}

		public string GetSignals(int lcid)
		{
			string ret = null;
			Do(() =>
			{
				ret = Com.GetSignals(lcid);
			}, "GetSignals");
			return ret;
		}

		public string GetState()
		{
			string ret = null;
			Do(() =>
			{
				ret = Com.GetState();
			}, "GetState");
			return ret;
		}
		public string Browse(string path, string filter)
		{
			string ret = null;
			Do(() =>
			{
				ret = Com.Browse(path, filter);
			}, "Browse");
			return ret;
		}

		public string GetConfig(string processid)
		{
			string ret = null;
			Do(() =>
			{
				ret = Com.GetConfig(processid);
			}, "GetConfig", processid);
			return ret;
		}

		public byte[] GetPreview(string processid, int source, ref int nFrameIndex)
		{
			// frameIndex starts at 0 on each call, so the incoming nFrameIndex is not sent; only
			// the value the service writes back reaches the caller, cast from uint to int.
			uint frameIndex = 0;
			byte[] ret = null;
			Do(() =>
			{
				ret = Com.GetPreview(processid, source, ref frameIndex);
			}, "GetPreview", processid);
			nFrameIndex = (int)frameIndex;
			return ret;
		}

		public string GetError(string processid)
		{
			string ret = null;
			Do(() =>
			{
				ret = Com.GetError(processid);
			}, "GetError", processid);
			return ret;
		}

		public void SetConfig(string processid, string config)
		{
			Do(() => Com.SetConfig(processid, config), "SetConfig", processid);
		}

		public void SetState(string processid, SLAdsRemover.SLAdsRemoveService.enumSLAdsRemoverState state)
		{
			Do(() => Com.SetState(processid, state), "SetState", processid);
		}
	}
}
