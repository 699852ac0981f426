using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Contexts;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;
using System.IO;

namespace SLAdsRemoveService
{
	public class SLAdsRemoverService : ServiceBase
	{
		ServiceHost serviceHost;

		SLAdsRemove remover = null;

		System.ComponentModel.IContainer components = null;

		public SLAdsRemoverService()
		{
			InitializeComponent();
		}

		protected override void OnStart(string[] args)
		{
			try
			{
				Trace.WriteLine("SLAdsRemoveService::OnStart in");
				remover = new SLAdsRemove();
				remover.OnServiceStart();
				Trace.WriteLine("SLAdsRemoveService::OnStart new SLGraphScheduler()");
				Trace.WriteLine("SLAdsRemoveService::OnStart sync context = " + (SynchronizationContext.Current == null ? "-1" : SynchronizationContext.Current.ToString()));

				new Thread(
					() =>
						{
							try
							{
							  serviceHost = new ServiceHost(typeof (SLAdsRemove));
							  Trace.WriteLine("SLAdsRemoveService::OnStart::initThread ServiceHost created");
							  serviceHost.Open();
							  Trace.WriteLine("SLAdsRemoveService::OnStart::initThread serviceHost opened");
							}
							catch (Exception ex)
							{
							  Trace.WriteLine("SLAdsRemoveService::OnStart::initThread exception: " + ex.Message);
							}
						}
					) { IsBackground = true, Name = "ServiceHostInitThread" }.Start();

				Trace.WriteLine("SLAdsRemoveService::OnStart out");
			  
			}
			catch(Exception ex)
			{
				Trace.WriteLine("SLAdsRemoveService::OnStart exception: " + ex.Message);
			}
		}

	  protected override void OnStop()
	  {
			try
			{
				serviceHost.Close();

				serviceHost = null;

				if (remover != null)
				{
					remover.OnServiceStop();
				}

				remover = null;
			}
			catch
			{
			}
		}



	  protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ServiceName = "SLAdsRemoveService";
		}
	}

  class Player: IDisposable
  {
    static string[] szCfgParamName = new string[] { "Name=", "Logo=", "Device=", "Task=", "Start=", "Stop=", "Timeout=", "PreviewRate=", "ConfigCount=", "" };
    static string[] szCfgNoParamError = new string[] { "ERROR! Name was not specified!", "ERROR! Logo was not specified!", "ERROR! Device was not specified!", "ERROR! Task was not specified!", 
      "ERROR! Was not selected GPI-event for start ADs replacement!", "ERROR! Was not selected GPI-event for finish ADs replacement!", "ERROR! Timeout was not specified!", "ERROR! Preview rate was not specified!", 
      "ERORR! ConfigCount (version) was not specified!", "" };
    static string[] szCfgFewParamsError = new string[] { "ERROR! Name must be specified one time only!", "ERROR! Logo must be specified one time only!", "ERROR! Device must be specified one time only!", "ERROR! Task must be specified one time only!",
      "", "", "ERROR! Timeout must be specified one time only!", "ERROR! Preview rate must be specified one time only!", "ERROR! ConfigCount (version) must be specified one time only!", "" };
    static char[] charsToTrim = { ' ', '\r', '\n', '\t' };

    enum eCfgParamType { eCfgName = 0, eCfgLogo = 1, eCfgDevice = 2, eCfgTask = 3, eCfgStart = 4, eCfgStop = 5, eCfgTimeout = 6, eCfgPreviewRate = 7, eCfgVersion = 8, eCfgLastParam = 9 }


    bool m_bInited = false;
    SLAdsRemoveInstanceLib.ISLAdsRemPlayer m_Player;
    int m_nCfgVersion = 0;

    void SetCfgError(string value) { m_bWasCfgError = value != ""; m_szCfgError = value; }
    bool m_bWasCfgError = true;
    string m_szCfgError = "Not Inited";

    string m_PlayerID = "";
    string m_szName = "";
    string m_szLogo = "";
    byte[] m_pLogo = new byte[1];
    string m_szDevice = "";
    string m_szTask = "";
    double m_fTimeout = 120;
    int m_nPreviewRate = 2;
    ulong m_nPreviewFrameNumber = 0;


    FDExtSrvdLib.IFDCaptureVideo m_OutputPreview = null;
    FDExtSrvdLib.IFDCaptureVideo m_InputPreview = null;
    int m_nImageSize;
    byte[] m_pBuffer4Image;
    byte[] m_pBuffer4Encode;

    public Player()
    {
    }

    ~Player()
    {
        Dispose(false);
    }

    void ParseConfig(string szConfig, out string[] szInfo, out eCfgParamType[] nInfoType, out int[] nTypeUsage, out int[] nTypeIndex)
    {
      szInfo = szConfig.Split('\n');

      nTypeUsage = new int[(int)eCfgParamType.eCfgLastParam];
      nTypeIndex = new int[(int)eCfgParamType.eCfgLastParam];
      nInfoType = new eCfgParamType[szInfo.Length];
      for(int nType = 0; nType < (int)eCfgParamType.eCfgLastParam; nType++)
      {
        nTypeUsage[nType] = 0;
        nTypeIndex[nType] = 0;
      }
      for(int nInfo = 0; nInfo < szInfo.Length; nInfo++)
      {
        for(int nCfgParamType = 0; nCfgParamType < (int)eCfgParamType.eCfgLastParam; nCfgParamType++)
        {
          if(szInfo[nInfo].StartsWith(szCfgParamName[nCfgParamType]))
          {
            nInfoType[nInfo] = (eCfgParamType)nCfgParamType;
            nTypeUsage[nCfgParamType]++;
            nTypeIndex[nCfgParamType] = nInfo;
            break;
          }
        }    
      }

    }

    public bool InitPlayer(string szPlayerID, string szConfig)
    {
#if !DEBUG
      if(m_Player != null)
      {
        if(Marshal.IsComObject(m_Player))
          Marshal.ReleaseComObject(m_Player);
        m_Player = null;
      }
      if(m_OutputPreview != null)
      {
        if(Marshal.IsComObject(m_OutputPreview))
          Marshal.ReleaseComObject(m_OutputPreview);
        m_OutputPreview = null;
      }
      if(m_InputPreview != null)
      {
        if(Marshal.IsComObject(m_InputPreview))
          Marshal.ReleaseComObject(m_InputPreview);
        m_InputPreview = null;
      }
#endif

      m_PlayerID = szPlayerID;

      m_bWasCfgError = true;
      m_nCfgVersion++;

      string[] szInfo;
      eCfgParamType[] nInfoType;
      int[] nTypeUsage, nTypeIndex;

      ParseConfig(szConfig, out szInfo, out nInfoType, out nTypeUsage, out nTypeIndex);
      
      if(!CheckParam(nTypeUsage, eCfgParamType.eCfgDevice, true))
        return false;
      
      if(!CheckParam(nTypeUsage, eCfgParamType.eCfgTask, true))
        return false;
      
      int nCfgParamType = (int)eCfgParamType.eCfgName;
      m_szName = szInfo[nTypeIndex[nCfgParamType]].Substring(szCfgParamName[nCfgParamType].Length).TrimEnd(charsToTrim);

      string step = "";
      try
      {
        nCfgParamType = (int)eCfgParamType.eCfgDevice;
        m_szDevice = szInfo[nTypeIndex[nCfgParamType]].Substring(szCfgParamName[nCfgParamType].Length).TrimEnd(charsToTrim);
#if !DEBUG
        step = "Create SLAdsRemPlayer object";
        m_Player = new SLAdsRemoveInstanceLib.SLAdsRemPlayer();

        step = "Find title engine object";
        FDExtSrvdLib.CFDObjectInfo oiObj = new FDExtSrvdLib.CFDObjectInfo();
        string szTitleEngineInstanceName = "";
        string szTitleEngineName = "";
        try
        {
          FDExtSrvdLib.FDExtMgr mgrFDExt = new FDExtSrvdLib.FDExtMgr();
          int nObjCount = mgrFDExt.FDObjectsCount;
          for(int i = 0; i < nObjCount; )
          {
            try
            {
              FDExtSrvdLib.CFDObjectInfo oi = mgrFDExt.get_NextValidFDObjectInfo(ref i, FDExtSrvdLib.CFDObjType.FDObjType_TitleTarget);
              if((wchar2string(oi.m_BoardName) + " " + wchar2string(oi.m_FDObjRegName)) == m_szDevice)
              {
                oiObj = oi;
                mgrFDExt.GetObjectFullName(ref oi, out szTitleEngineInstanceName);
                szTitleEngineName = wchar2string(oi.m_BoardName) + " " + wchar2string(oi.m_FDObjName);
                break;
              }
            }
            catch
            {
              break;
            }
          }
		  if(Marshal.IsComObject(mgrFDExt))
		    Marshal.ReleaseComObject(mgrFDExt);
        }
        catch
        {
        }
        if(szTitleEngineInstanceName == "")
        {
          SetCfgError("ERROR! Can't find title engine for device '" + m_szDevice + "'");
          return false;

        }

        step = "Check free license";
        try
        {
          int nLicTotal = 0, nLicFree = 0, nLicUsed = 0;
          m_Player.GetLicInfo(out nLicTotal, out nLicFree, out nLicUsed);
          if(nLicFree < 1)
          {
            SetCfgError("ERROR! There is no free license");
            return false;

          }
        }
        catch
        {
        }

        step = "Init object SLAdsRemPlayer by title engine object";
        try
        {
           int nLicTotal = 0, nLicFree = 0, nLicUsed = 0;
          m_Player.GetLicInfo(out nLicTotal, out nLicFree, out nLicUsed);
          if(nLicFree < 1)
          {
            SetCfgError("ERROR! There is no free license");
            return false;
          }
        m_Player.Init(m_szName, szTitleEngineInstanceName, szTitleEngineName);
        }
        catch(Exception ex)
        {
          SetCfgError("ERROR! Can't init player by title engine " + szTitleEngineInstanceName + "\nERROR = " + ex.ToString());
          return false;
        }

        if(m_Player.State != SLAdsRemoveInstanceLib.eSLAdsRemoverState.SLAR_Bypass)
        {
          SetCfgError("ERROR! Created player has wrang initial state " + m_Player.State.ToString());
          return false;
        }


        step = "Find output preview object";
        object objFDPreview_Output = null;
        try
        {
          FDExtSrvdLib.FDExtMgr mgrFDExt = new FDExtSrvdLib.FDExtMgr();
          int nObjCount = mgrFDExt.FDObjectsCount;
          string szComposerOutName = wchar2string(oiObj.m_FDObjFriendlyName);
          for(int i = 0; i < nObjCount; )
          {
            try
            {
              FDExtSrvdLib.CFDObjectInfo oi = mgrFDExt.get_NextValidFDObjectInfo(ref i, FDExtSrvdLib.CFDObjType.FDObjType_VideoMixSrc);
              if((oiObj.m_BoardIndex == oi.m_BoardIndex) && (szComposerOutName == wchar2string(oi.m_FDObjFriendlyName)))
              {
                objFDPreview_Output = mgrFDExt.get_FDObjectByIndex(i - 1, FDExtSrvdLib.CFDObjType.FDObjType_VideoMixSrc);
                break;
              }
            }
            catch
            {
              break;
            }
          }
		  if(Marshal.IsComObject(mgrFDExt))
		    Marshal.ReleaseComObject(mgrFDExt);
        }
        catch
        {
        }
        if(objFDPreview_Output == null)
        {
          SetCfgError("ERROR! Can't find output preview for device '" + m_szDevice + "'");
          return false;

        }
        m_OutputPreview = objFDPreview_Output as FDExtSrvdLib.IFDCaptureVideo;

        step = "Find input preview object";
        object objFDPreview_Input = null;
        string szInputName = m_Player.InputName;
        if((szInputName != null) && (szInputName.Length > 0) && (szInputName != "Undefined"))
        {
          try
          {
            FDExtSrvdLib.FDExtMgr mgrFDExt = new FDExtSrvdLib.FDExtMgr();
            int nObjCount = mgrFDExt.FDObjectsCount;
            for (int i = 0; i < nObjCount; )
            {
              try
              {
                FDExtSrvdLib.CFDObjectInfo oi = mgrFDExt.get_NextValidFDObjectInfo(ref i, FDExtSrvdLib.CFDObjType.FDObjType_VideoSrc);
                if ((oiObj.m_BoardIndex == oi.m_BoardIndex) && IsInputName(szInputName, wchar2string(oi.m_FDObjFriendlyName)))
                {
                  objFDPreview_Input = mgrFDExt.get_FDObjectByIndex(i - 1, FDExtSrvdLib.CFDObjType.FDObjType_VideoSrc);
                  break;
                }
              }
              catch
              {
                break;
              }
            }
			if(Marshal.IsComObject(mgrFDExt))
			  Marshal.ReleaseComObject(mgrFDExt);
          }
          catch
          {
          }
          if (objFDPreview_Input == null)
          {
            SetCfgError("ERROR! Can't find input preview " + szInputName + " for device '" + m_szDevice + "'");
            return false;
          }
          m_InputPreview = objFDPreview_Input as FDExtSrvdLib.IFDCaptureVideo;

        }
        step = "Obtain preview info";
        ulong nSysDate;
        m_OutputPreview.FDGetVideoTime(out m_nPreviewFrameNumber, out nSysDate);
        FDExtSrvdLib.CBoardVideoParams oiViewBuf;
        m_OutputPreview.FDGetVideoParams(out oiViewBuf);
        m_nImageSize = oiViewBuf.m_DX * oiViewBuf.m_DY * 4;
        if (m_InputPreview != null)
        {
          m_InputPreview.FDGetVideoParams(out oiViewBuf);
          int nSize = oiViewBuf.m_DX * oiViewBuf.m_DY * 4;
          if (nSize > m_nImageSize)
          {
            m_nImageSize = nSize;
          }

        }
        if (m_nImageSize < 1024 * 1024)
          m_nImageSize = 1024 * 1024;
        m_pBuffer4Image = new byte[m_nImageSize];
        m_pBuffer4Encode = new byte[m_nImageSize];

#endif
      }
      catch(Exception exStep)
      {
        SetCfgError("ERROR! Was exception on initialization:\n" + exStep.ToString() + "\nStep = " + step);
        return false;
      }

      try
      {
        ChangeConfigLocal(szInfo, nTypeUsage, nTypeIndex, nInfoType);
      }
      catch(Exception exStep)
      {
        SetCfgError("ERROR! Was exception on configuration:\n" + exStep.ToString());
        return false;
      }

      m_bInited = true;
      return true;
    }

    public void SetErrorDeviceBusy()
    {
      SetCfgError("Device is used by another player");
    }

    public void GetLicInfo(out int nTotal, out int nFree, out int nUsed)
    {
      nTotal = nFree = nUsed = 0;
      try
      {
        m_Player.GetLicInfo(out nTotal, out nFree, out nUsed);
      }
      catch
      {
      }
    }

    public string DeviceName()
    {
      return m_szDevice;
    }

    public string PlayerID()
    {
      return m_PlayerID;
    }


    public int Version()
    {
      return m_nCfgVersion;
    }

    public bool ChangeConfig(string szConfig)
    {
      if(!m_bInited || (m_Player == null))
        return false;

      m_nCfgVersion++;

      string[] szInfo;
      eCfgParamType[] nInfoType;
      int[] nTypeUsage, nTypeIndex;

      ParseConfig(szConfig, out szInfo, out nInfoType, out nTypeUsage, out nTypeIndex);

      int nCfgParamType = (int)eCfgParamType.eCfgDevice;
      if(nTypeUsage[nCfgParamType] != 1)
        return false;

      if(String.Compare(szInfo[nTypeIndex[nCfgParamType]].Substring(szCfgParamName[nCfgParamType].Length).TrimEnd(charsToTrim), m_szDevice, true) != 0)
        return false;

      try
      {
        ChangeConfigLocal(szInfo, nTypeUsage, nTypeIndex, nInfoType);

      }
      catch
      {
        return false;
      }

      return true;
    }


    public string GetConfig()
    {
      if(!m_bInited || (m_Player == null))
        return "";

      string szStart = m_Player.GPIList4Start;
      string szStop = m_Player.GPIList4Stop;

      string szConfig = "";
      szConfig += szCfgParamName[(int)eCfgParamType.eCfgName] + m_szName + "\n";
      szConfig += szCfgParamName[(int)eCfgParamType.eCfgLogo] + m_szLogo + "\n";
      szConfig += szCfgParamName[(int)eCfgParamType.eCfgDevice] + m_szDevice + "\n";
      szConfig += szCfgParamName[(int)eCfgParamType.eCfgTask] + m_szTask + "\n";
      if(szStart != null)
      {
        string[] szCues = szStart.Split('\n');
        for(int i = 0; i < szCues.Count(); i++)
        {
          if(szCues[i].Length > 0)
            szConfig += szCfgParamName[(int)eCfgParamType.eCfgStart] + szCues[i] + "\n";
        }
      }
      if(szStop != null)
      {
        string[] szCues = szStop.Split('\n');
        for(int i = 0; i < szCues.Count(); i++)
        {
          if(szCues[i].Length > 0)
            szConfig += szCfgParamName[(int)eCfgParamType.eCfgStop] + szCues[i] + "\n";
        }

      }
      szConfig += szCfgParamName[(int)eCfgParamType.eCfgTimeout] + m_fTimeout.ToString() + "\n";
      szConfig += szCfgParamName[(int)eCfgParamType.eCfgPreviewRate] + m_nPreviewRate.ToString() + "\n";
      szConfig += szCfgParamName[(int)eCfgParamType.eCfgVersion] + m_nCfgVersion.ToString() + "\n";

      return szConfig;
    }

    public bool SetState(enumSLAdsRemoverState new_state)
    {
      if(!m_bInited || (m_Player == null))
        return false;
      try
      {
        m_Player.State = (SLAdsRemoveInstanceLib.eSLAdsRemoverState)new_state;
        return true;
      }
      catch
      {
      }
      return false;
    }

    public enumSLAdsRemoverState GetState(out double fRestTime)
    {
      fRestTime = 0;
      if(m_bWasCfgError)
        return enumSLAdsRemoverState.Error;

      if(!m_bInited || (m_Player == null))
        return enumSLAdsRemoverState.None;

      try
      {
        SLAdsRemoveInstanceLib.eSLAdsRemoverState state;
        m_Player.GetState(out state, out fRestTime);
        return (enumSLAdsRemoverState)state;
      }
      catch
      {
      }
      return enumSLAdsRemoverState.Error;
    }

    public string GetError()
    {
      if(m_bWasCfgError)
        return m_szCfgError;

      if(!m_bInited || (m_Player == null))
        return "Was not inited";

      return m_Player.ErrorDescription;
    }

    public ulong PreviewFrameNumber()
    {
      if(!m_bInited || (m_Player == null))
        return 0;

      try
      {
        ulong nFrame, nSysDate;
        m_OutputPreview.FDGetVideoTime(out nFrame, out nSysDate);
        long delta = (long)(nFrame - (ulong)m_nPreviewFrameNumber);
        if((delta < -10) || (delta > 100))
        {
          m_nPreviewFrameNumber = nFrame;
        }
        else if(delta >= m_nPreviewRate)
        {
          delta -= delta % m_nPreviewRate;
          m_nPreviewFrameNumber += (uint)delta;
        }
        return m_nPreviewFrameNumber;
      }
      catch
      {
      }
      return 0;
    }


    bool CheckParam(int[] nTypeUsage, eCfgParamType eParamID, bool bOneOnly)
    {
      int nType = (int)eParamID;
      
      int cntMatches = nTypeUsage[nType];
      if(cntMatches == 0)
      {
        SetCfgError(szCfgNoParamError[nType]);
        return false;
      }
      if(bOneOnly && (cntMatches != 1))
      {
        SetCfgError(szCfgFewParamsError[nType]);
        return false;
      }

      return true;
    }

    void ChangeConfigLocal(string[] szInfo, int[] nTypeUsage, int[] nTypeIndex, eCfgParamType[] nInfoType)
    {
      int nParamType;
      nParamType = (int)eCfgParamType.eCfgName;
      m_szName = szInfo[nTypeIndex[nParamType]].Substring(szCfgParamName[nParamType].Length).TrimEnd(charsToTrim);
      try
      {
        m_Player.PlayerName = m_szName;
      }
      catch
      {
      }

      string szStart = "";
      string szStop = "";
      for(int i = 0; i < szInfo.Length; i++)
      {
        if((nInfoType[i] == eCfgParamType.eCfgStart) || (nInfoType[i] == eCfgParamType.eCfgStop))
        {
          nParamType = (int)nInfoType[i];
          string szCue = szInfo[i].Substring(szCfgParamName[nParamType].Length).TrimEnd(charsToTrim);
          if(szCue.Length > 0)
          {
            if(nInfoType[i] == eCfgParamType.eCfgStart)
              szStart += szCue + "\n";
            else
              szStop += szCue + "\n";
          }
        }
      }
      try
      {
        m_Player.GPIList4Start = szStart;
      }
      catch
      {
      }
      try
      {
        m_Player.GPIList4Stop = szStop;
      }
      catch
      {
      }
      nParamType = (int)eCfgParamType.eCfgTask;
      m_szTask = szInfo[nTypeIndex[nParamType]].Substring(szCfgParamName[nParamType].Length).TrimEnd(charsToTrim);
      try
      {
        m_Player.Task = m_szTask;
      }
      catch
      {
      }

      nParamType = (int)eCfgParamType.eCfgTimeout;
      if(nTypeUsage[nParamType] == 1)
      {
        string szTimeout = szInfo[nTypeIndex[nParamType]].Substring(szCfgParamName[nParamType].Length).TrimEnd(charsToTrim);
        double fTimeout = m_fTimeout;
        if(Double.TryParse(szTimeout, out fTimeout))
          m_fTimeout = fTimeout;
      }
      try
      {
        m_Player.Timeout = (int)m_fTimeout;
      }
      catch
      {
      }

      nParamType = (int)eCfgParamType.eCfgPreviewRate;
      if(nTypeUsage[nParamType] == 1)
      {
        string szPreviewRate = szInfo[nTypeIndex[nParamType]].Substring(szCfgParamName[nParamType].Length).TrimEnd(charsToTrim);
        int nPreviewRate = m_nPreviewRate;
        if(int.TryParse(szPreviewRate, out nPreviewRate))
          m_nPreviewRate = nPreviewRate;
      }

      nParamType = (int)eCfgParamType.eCfgLogo;
      if(nTypeUsage[nParamType] > 0)
      {
        m_szLogo = szInfo[nTypeIndex[nParamType]].Substring(szCfgParamName[nParamType].Length).TrimEnd(charsToTrim);
        m_pLogo = null;
      }

      if(m_szTask == "")
      {
        SetCfgError(szCfgNoParamError[(int)eCfgParamType.eCfgTask]);
        return;
      }

      SetCfgError("");
    }

    // source 0: the logo file; 1: the input, 2: the output, one field scaled down; a JPEG (null when there is none)
    public byte[] GetImage(MovieListLibraryLib.ISLTMMovieCreator pMLCreator, int nSourceType, ref uint nFrameIndex)
    {
      if(!m_bInited || (m_Player == null))
        return null;
      try
      {
        if(nSourceType == 0)
        {
          if(m_pLogo == null && m_szLogo != "" && pMLCreator != null)
          {
            MovieListLibraryLib.ISLTMMovie pLogo = pMLCreator.CreateMovie(MovieListLibraryLib.SLTMMovieType.eMovieType_Image, m_szLogo, 0, 0, 0);
            int cx, cy;
            pLogo.Prepare(1);
            m_pLogo = EncodeImage(pLogo.GetCurrShot(out cx, out cy), cx, cy, 96, 96);
            if(Marshal.IsComObject(pLogo))
              Marshal.ReleaseComObject(pLogo);
          }
          return m_pLogo;
        }

        FDExtSrvdLib.IFDCaptureVideo pCapture = nSourceType == 1 ? m_InputPreview : m_OutputPreview;
        if(pCapture == null)
          return null;
        FDExtSrvdLib.CBoardVideoParams oiViewBuf;
        pCapture.FDGetVideoParams(out oiViewBuf);
        ulong nFrame = m_nPreviewFrameNumber, nWSSFlags;
        pCapture.FDReadVideoFieldData(out m_pBuffer4Image[0], (uint)m_nImageSize, ref nFrame, out nWSSFlags, FDExtSrvdLib.CFDCaptureVideoFormat.FDCaptureVideoFormat_BGRA, 1);
        nFrameIndex = (uint)nFrame;
        unsafe
        {
          fixed(byte* ptr = m_pBuffer4Image)
          { // the field (dx x dy/2): SD to dx/2 x dy/2, HD to dx/4 x dy/4
            int dx = oiViewBuf.m_DX / 2, dy = oiViewBuf.m_DY / 2;
            if(oiViewBuf.m_DX > 1024)
            {
              dx = oiViewBuf.m_DX / 4;
              dy = oiViewBuf.m_DY / 4;
              Scale_4x2(ptr, dx, dy);
            }
            else
              Scale_2x1(ptr, dx, dy);
            return EncodeImage((IntPtr)ptr, dx, dy, 96, 96);
          }
        }
      }
      catch
      {
      }
      return null;
    }

    unsafe void Scale_2x1(byte* ptr, int dx, int dy)
    {
      byte* pLine_In = ptr;
      byte* pLine_Out = ptr;
      for(int y = 0; y < dy; y++)
      {
        for(int x = 0; x < dx; x++)
        {
          pLine_Out[4 * x + 0] = (byte)((pLine_In[8 * x + 0] + pLine_In[8 * x + 4]) / 2);
          pLine_Out[4 * x + 1] = (byte)((pLine_In[8 * x + 1] + pLine_In[8 * x + 5]) / 2);
          pLine_Out[4 * x + 2] = (byte)((pLine_In[8 * x + 2] + pLine_In[8 * x + 6]) / 2);
          pLine_Out[4 * x + 3] = (byte)((pLine_In[8 * x + 3] + pLine_In[8 * x + 7]) / 2);

        }
        pLine_In += dx * 8;
        pLine_Out += dx * 4;
      }
    }

    unsafe void Scale_4x2(byte* ptr, int dx, int dy)
    {
      byte* pLine_In1 = ptr;
      byte* pLine_In2 = ptr + dx * 16;
      byte* pLine_Out = ptr;
      for(int y = 0; y < dy; y++)
      {
        for(int x = 0; x < dx; x++)
        {
          pLine_Out[4 * x + 0] = (byte)((pLine_In1[16 * x + 0] + pLine_In1[16 * x + 4] + pLine_In1[16 * x + 8] + pLine_In1[16 * x + 12] + pLine_In2[16 * x + 0] + pLine_In2[16 * x + 4] + pLine_In2[16 * x + 8] + pLine_In2[16 * x + 12]) / 8);
          pLine_Out[4 * x + 1] = (byte)((pLine_In1[16 * x + 1] + pLine_In1[16 * x + 5] + pLine_In1[16 * x + 9] + pLine_In1[16 * x + 13] + pLine_In2[16 * x + 1] + pLine_In2[16 * x + 5] + pLine_In2[16 * x + 9] + pLine_In2[16 * x + 13]) / 8);
          pLine_Out[4 * x + 2] = (byte)((pLine_In1[16 * x + 2] + pLine_In1[16 * x + 6] + pLine_In1[16 * x + 10] + pLine_In1[16 * x + 14] + pLine_In2[16 * x + 2] + pLine_In2[16 * x + 6] + pLine_In2[16 * x + 10] + pLine_In2[16 * x + 14]) / 8);
          pLine_Out[4 * x + 3] = (byte)((pLine_In1[16 * x + 3] + pLine_In1[16 * x + 7] + pLine_In1[16 * x + 11] + pLine_In1[16 * x + 15] + pLine_In2[16 * x + 3] + pLine_In2[16 * x + 7] + pLine_In2[16 * x + 11] + pLine_In2[16 * x + 15]) / 8);

        }
        pLine_In1 += dx * 32;
        pLine_In2 += dx * 32;
        pLine_Out += dx * 4;
      }
    }


    byte[] EncodeImage(IntPtr buffer, int dx, int dy, double dpiX, double dpiY)
    {
      // GDI+ (System.Drawing), which Mono has, rather than WPF imaging
      using(System.Drawing.Bitmap bitmap_out = new System.Drawing.Bitmap(dx, dy, dx * 4, System.Drawing.Imaging.PixelFormat.Format32bppRgb, buffer))
      {
        bitmap_out.SetResolution((float)dpiX, (float)dpiY);
        bitmap_out.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipY);
        System.Drawing.Imaging.ImageCodecInfo enc = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == System.Drawing.Imaging.ImageFormat.Jpeg.Guid);
        System.Drawing.Imaging.EncoderParameters quality = new System.Drawing.Imaging.EncoderParameters(1);
        quality.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 60L);
        MemoryStream ms = new MemoryStream(m_pBuffer4Encode);
        bitmap_out.Save(ms, enc, quality);
        ms.SetLength(ms.Position);
        return ms.ToArray();
      }
    }

    private void Dispose(bool disposing)
    {
      // Check to see if Dispose has already been called.
      if(!this.disposed)
      {
        try
        {
          if(m_Player != null)
          {
            if(Marshal.IsComObject(m_Player))
              Marshal.ReleaseComObject(m_Player);
            m_Player = null;
          }
          if(m_OutputPreview != null)
          {
            if(Marshal.IsComObject(m_OutputPreview))
              Marshal.ReleaseComObject(m_OutputPreview);
            m_OutputPreview = null;
          }
          if(m_InputPreview != null)
          {
            if(Marshal.IsComObject(m_InputPreview))
              Marshal.ReleaseComObject(m_InputPreview);
            m_InputPreview = null;
          }
        }
        catch
        {
        }
        // Note disposing has been done.
        disposed = true;
        m_bInited = false;
      }
    }
    /// <summary> 
    /// Implementation of IDisposable.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      // This object will be cleaned up by the Dispose method.
      GC.SuppressFinalize(this);
    }

    public static string wchar2string(ushort[] src)
    {
      var sb = new System.Text.StringBuilder();

      for (int index = 0;
        index < src.Length && src[index] != 0;
        index++)
      {
        sb.Append( (char)src[index] );
      }
      
      return sb.ToString();
    }

    private static bool IsInputName(string szPlayerName, string szCaptureName)
    {
      if (szPlayerName == szCaptureName)
      {
        return true;
      }
      string szDefName = string.Format("RVirt {0} on", szPlayerName);
      if (string.Compare(szCaptureName, 0, szDefName, 0, szDefName.Length) == 0)
      {
        return true;
      }
      return false;
    }

    private bool disposed = false;
  }
}
