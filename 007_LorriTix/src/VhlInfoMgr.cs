/*
 * Pushes match state to a remote service over a WCF net.tcp channel. InitChannelFactory must run
 * first. SendVHLInfo then creates a channel on demand and calls SetVHLParams with a single VhlInfo
 * snapshot, which PrepareVHLInfo refills from a VhlInfoInternal. Connection failures, and
 * communication failures while sending, drop the channel so that the next send creates a new one,
 * and DeinitChannelFactory closes channel and factory. Init, Deinit and SendVHLInfo work under
 * _wcfLock, while the snapshot copy locks the source object.
 */
using System;
using System.ServiceModel;
using SLGetVHLInfoNS;

namespace LorriTix
{
  public class VhlInfoMgr
  {
    public delegate void StatusChangedHandler(bool bConnected);
    public event StatusChangedHandler StatusChanged;
    private void OnStatusChanged(bool bConnected)
    {
      if (StatusChanged != null) StatusChanged(bConnected);
    }

    // Модуль отвечает за сетевой модуль подключения к автомату и непосредственной передачи информации в автомат. Ниже параметры для этого

    // Настройки программы
    private Settings _settings;

    // Локальное описание игрового регламента
    private GameDesc _localGameDesc;
    public bool Connected { get { return (_bConnected); } }

    // Локальные параметры соединения по сети
    private SLGetVHLInfoNS.ISLGetVHLInfoService _vhlInfoService;
    private ChannelFactory<SLGetVHLInfoNS.ISLGetVHLInfoService> _timeChannelFactory;
    private readonly object _wcfLock = new object();
    private bool _bConnected;

    // Информация об игре (волейбол), которую мы передаем по сети
    private SLGetVHLInfoNS.VhlInfo _vhlInfo = new VhlInfo();

    // Локальные константы
    private const double _cSecondsInMinutes = 60;
    /// <summary>
    /// Five shootout slots and two timers, named by the two strings below.
    /// </summary>
    private const int _cShootoutCount = 5;
    private const int _cTimeCount = 2;
    private const string _cTime1Name = "Time";
    private const string _cTime2Name = "Backtimer";
    public double SecondsInMinutes { get { return (_cSecondsInMinutes); } }

    /// <summary>
    /// Timer 0 is the main timer, whose direction PrepareVHLInfo sets on each call; timer 1 is the
    /// back timer and is always reverse.
    /// </summary>
    public VhlInfoMgr(Settings settings, GameDesc localGameDesc)
    {
      _settings = settings;
      _localGameDesc = localGameDesc;

      _vhlInfo.Team1Shootouts = new ShootoutState[_cShootoutCount];
      _vhlInfo.Team2Shootouts = new ShootoutState[_cShootoutCount];
      _vhlInfo.Times = new TimeInfo[_cTimeCount] { new TimeInfo(), new TimeInfo() };
      _vhlInfo.Times[0].Name = _cTime1Name;
      _vhlInfo.Times[1].Name = _cTime2Name;
      _vhlInfo.Times[1].IsReverse = true;
    }

    /// <summary>
    /// Throws if settings are missing or the factory already exists, and the Uri constructor throws
    /// on a malformed address. Message, buffer and string quotas are raised to 1,000,000, and
    /// transport security is turned off.
    /// </summary>
    public void InitChannelFactory()
    {
      lock (_wcfLock)
      {
        if (_settings == null)
          throw new ArgumentNullException("_settings");
        if (_timeChannelFactory != null)
          throw new InvalidOperationException("Channel factory for time server already initialized");
        var baseAddress = new Uri(_settings.VhlInfoAddr);
        var netTcpBinding = new NetTcpBinding();
        netTcpBinding.ReaderQuotas.MaxStringContentLength = 1000000;
        netTcpBinding.MaxReceivedMessageSize = 1000000;
        netTcpBinding.MaxBufferSize = 1000000;
        netTcpBinding.Security.Mode = SecurityMode.None;
        _timeChannelFactory = new ChannelFactory<SLGetVHLInfoNS.ISLGetVHLInfoService>(netTcpBinding, new EndpointAddress(baseAddress));
        _timeChannelFactory.Open();
      }
    }

    public void DeinitChannelFactory()
    {
      lock (_wcfLock)
      {
        // The channel is closed before its factory.
        Disconnect();
        if (_timeChannelFactory == null)
          return;
        WCFHelper.CloseCommunicationObject(_timeChannelFactory);
        _timeChannelFactory = null;
      }
    }

    /// <summary>
    /// Not locked itself; SendVHLInfo calls it under _wcfLock. It does nothing when already
    /// connected; otherwise it creates a channel from the factory and records the connected state.
    /// </summary>
    public void Connect()
    {
      if (_settings == null)
        throw new ArgumentNullException("_settings");
      if (_timeChannelFactory == null)
        throw new InvalidOperationException("Channel factory for time server not initialized");
      if (_bConnected == true)
        return;
      _vhlInfoService = _timeChannelFactory.CreateChannel();
      _bConnected = true;
    }

    /// <summary>
    /// Closing goes through WCFHelper, and clearing the flag makes the next send reconnect.
    /// </summary>
    public void Disconnect()
    {
      if (_bConnected == false)
        return;
      WCFHelper.CloseCommunicationObject(_vhlInfoService as ICommunicationObject);
      _vhlInfoService = null;
      _bConnected = false;
    }

    /// <summary>
    /// Returns without change on null input or while no channel exists, so the snapshot is
    /// refreshed only when connected.
    /// </summary>
    public void PrepareVHLInfo(VhlInfoInternal vhlInfoInternal)
    {
      if (vhlInfoInternal == null)
        return;
      lock (vhlInfoInternal)
      {
        if ((_settings != null) && (_vhlInfoService != null))
        {
          _vhlInfo.Times[0].IsReverse = vhlInfoInternal.IsReverseTime;
          _vhlInfo.Times[0].IsRunning = vhlInfoInternal.IsTimeRunning;
          _vhlInfo.Times[0].IsShow = true;
          // Period length comes from the local game description with a zero-based index, and the
          // main time follows the same board and reverse rule as VhlInfoInternal.Time.
          double periodDuration = _localGameDesc.GetPeriodDuration(vhlInfoInternal.Period - 1);
          if (_settings.UseBoard)
          {
            if (vhlInfoInternal.IsReverseTime)
              _vhlInfo.Times[0].Time = vhlInfoInternal.Time;
            else
              _vhlInfo.Times[0].Time = periodDuration - vhlInfoInternal.Time;
          }
          else
          {
            if (vhlInfoInternal.IsReverseTime)
              _vhlInfo.Times[0].Time = periodDuration - vhlInfoInternal.Time;
            else
              _vhlInfo.Times[0].Time = vhlInfoInternal.Time;
          }
          // DateTime.MinValue is sent while the main timer is stopped.
          _vhlInfo.NonStopPlayStartTime = vhlInfoInternal.IsTimeRunning ? vhlInfoInternal.LastStartTime : DateTime.MinValue;
          _vhlInfo.Period = vhlInfoInternal.Period;
          _vhlInfo.Times[0].LastUpdateTime = vhlInfoInternal.TimeLastUpdateTime;
          _vhlInfo.Times[0].MaxTime = periodDuration;
          _vhlInfo.Times[0].MinTime = 0;
          _vhlInfo.Times[0].RangedTime = true;
          _vhlInfo.Times[1].Time = vhlInfoInternal.BackTime;
          _vhlInfo.Times[1].LastUpdateTime = vhlInfoInternal.BackTimeLastUpdateTime;
          _vhlInfo.Times[1].IsShow = vhlInfoInternal.IsBackTimeShow;
          // The back timer is always sent as stopped; its value and update time go both to the
          // timer entry and to the separate back timer fields.
          _vhlInfo.Times[1].IsRunning = false;
          _vhlInfo.Times[1].MaxTime = vhlInfoInternal.MaxBackTime;
          _vhlInfo.Times[1].RangedTime = true;
          _vhlInfo.BackTimerTime = vhlInfoInternal.BackTime;
          _vhlInfo.BackTimerLastUpdateTime = vhlInfoInternal.BackTimeLastUpdateTime;
          _vhlInfo.MinBackTimerTime = 0;
          // With a game description, the limit and names come from arrays indexed by LimitPeriod,
          // and PeriodNames is replaced only when extra names exist for that index. Without one,
          // the names are formatted from the period number.
          if (_localGameDesc.Exist)
          {
            int limitPeriod = _localGameDesc.LimitPeriod(vhlInfoInternal.Period - 1);
            _vhlInfo.MinPeriodTime = 0;
            _vhlInfo.MaxPeriodTime = _localGameDesc.PeriodsDuration[limitPeriod];
            _vhlInfo.PeriodName = _localGameDesc.PeriodsNames[limitPeriod];
            _vhlInfo.PeriodShortName = _localGameDesc.PeriodsShortNames[limitPeriod];
            if (_localGameDesc.AdditionPeriodsNames.ContainsKey(limitPeriod))
              _vhlInfo.PeriodNames = _localGameDesc.AdditionPeriodsNames[limitPeriod];
          }
          else
          {
            _vhlInfo.MinPeriodTime = 0;
            _vhlInfo.MaxPeriodTime = periodDuration;
            _vhlInfo.PeriodName = string.Format("{0}-ая четверть", vhlInfoInternal.Period);
            _vhlInfo.PeriodShortName = string.Format("{0}-ая", vhlInfoInternal.Period);
          }
          // Copies only as many shootout entries as both arrays hold, which is five with the
          // default arrays.
          for (int i = 0; (i < vhlInfoInternal.Team1ShootoutsState.Length) && (i < _vhlInfo.Team1Shootouts.Length); i++)
            _vhlInfo.Team1Shootouts[i] = vhlInfoInternal.Team1ShootoutsState[i];
          for (int i = 0; (i < vhlInfoInternal.Team2ShootoutsState.Length) && (i < _vhlInfo.Team2Shootouts.Length); i++)
            _vhlInfo.Team2Shootouts[i] = vhlInfoInternal.Team2ShootoutsState[i];
          _vhlInfo.IsShootouts = vhlInfoInternal.IsShootouts;
          _vhlInfo.Team1FoulsCount = vhlInfoInternal.Team1Fouls;
          _vhlInfo.Team2FoulsCount = vhlInfoInternal.Team2Fouls;
          _vhlInfo.Team1TimeoutsCount = vhlInfoInternal.Team1Timeouts;
          _vhlInfo.Team2TimeoutsCount = vhlInfoInternal.Team2Timeouts;
          _vhlInfo.TeamTimoutsCountMax = vhlInfoInternal.MaxTimeoutsCount;
          _vhlInfo.FeedingTeam = vhlInfoInternal.GetFeedingTeamId();
          _vhlInfo.UseFeeding = vhlInfoInternal.UseFeeding;
          _vhlInfo.VolleyballGameState = vhlInfoInternal.VolleyballGameState;
        }
      }
    }

    /// <summary>
    /// A connection error of any kind disconnects and skips this send. During the call, a
    /// CommunicationException drops the channel. Other exceptions, including TimeoutException,
    /// which does not derive from CommunicationException, are swallowed and the channel is kept.
    /// </summary>
    public void SendVHLInfo()
    {
      lock (_wcfLock)
      {
        try
        {
          if (_bConnected == false)
            Connect();
        }
        catch (TimeoutException)
        {
          Disconnect();
          return;
        }
        catch (CommunicationException)
        {
          Disconnect();
          return;
        }
        catch
        {
          Disconnect();
          return;
        }
        if (_vhlInfoService != null)
        {
          try
          {
            _vhlInfoService.SetVHLParams(_vhlInfo);
            return;
          }
          catch (CommunicationException)
          {
            Disconnect();
            return;
          }
          catch
          {
            return;
          }
        }
      }
    }
  }
}
