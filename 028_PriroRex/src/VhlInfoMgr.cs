/*
 * Builds one VhlInfo snapshot from a game's VhlInfoInternal and the local game description, and
 * pushes it to a table service over an unsecured NetTcp WCF channel. InitChannelFactory must run
 * first. SendVHLInfo then connects on demand, so each call retries after a failure. A connection
 * error or a CommunicationException during a send closes the channel through Disconnect but leaves
 * the factory open for the next try. PrepareVHLInfo and SendVHLInfo both hold _wcfLock, so a
 * half-filled snapshot is never sent, and DeinitChannelFactory tears everything down.
 */
using System;
using System.Linq;

using System.ServiceModel;
using System.ServiceModel.Channels;
using SLGetVHLInfoNS;

namespace PriroRex
{
    public class VhlInfoMgr
    {
        Settings _settings;
        GameDesc _localGameDesc;

        private ISLGetVHLInfoService _vhlInfoService;
        private ChannelFactory<ISLGetVHLInfoService> _timeChannelFactory;
        /// <summary>
        /// Guards the factory, the channel and _vhlInfo, which PrepareVHLInfo writes and
        /// SendVHLInfo sends.
        /// </summary>
        private object _wcfLock = new object();
        private bool _bConnected = false;
        public bool Connected
        {
            get
            {
                return _bConnected;
            }
        }
        
        const double _cSecondsInMinutes = 60; // Table service works with seconds but sometimes standart has minutes
        public double SecondsInMinutes
        {
            get
            {
                return _cSecondsInMinutes;
            }
        }

        const int _cMaxShootoutCount = 5;

        /// <summary>
        /// Single reusable snapshot; each prepare overwrites its fields instead of building a new
        /// object.
        /// </summary>
        VhlInfo _vhlInfo = new VhlInfo ();
        const int _cTimeCount = 2;
        const string _cTime1Name = "Time";
        const string _cTime2Name = "Backtimer";

        public VhlInfoMgr(Settings settings, GameDesc localGameDesc)
        {
            _settings = settings;
            _localGameDesc = localGameDesc;

            // Sized to five; PrepareVHLInfo throws if the game state's shootout arrays have
            // another length.
            _vhlInfo.Team1Shootouts = new SLGetVHLInfoNS.ShootoutState[_cMaxShootoutCount];
            _vhlInfo.Team2Shootouts = new SLGetVHLInfoNS.ShootoutState[_cMaxShootoutCount];

            // Times[0] carries the game clock and Times[1] the back timer, as the names set below
            // show.
            _vhlInfo.Times = new SLGetVHLInfoNS.TimeInfo[_cTimeCount] { new SLGetVHLInfoNS.TimeInfo(), new SLGetVHLInfoNS.TimeInfo() };

            _vhlInfo.Times[0].Name = _cTime1Name;
            _vhlInfo.Times[1].Name = _cTime2Name;
        }

        public void InitChannelFactory()
        {
            lock (_wcfLock)
            {
                if (_settings == null)
                    throw new ArgumentNullException("_settings");

                // A second initialisation is refused; DeinitChannelFactory must run before the
                // factory can be rebuilt.
                if (_timeChannelFactory != null)
                    throw new InvalidOperationException("Channel factory for time server already initialized");

                Uri uri = new Uri(_settings.VhlInfoAddr);
                var ntb = new NetTcpBinding();
                // Message, buffer and string limits are raised to 1,000,000 so larger snapshots,
                // such as ones with many penalties, are not rejected by the default quotas.
                ntb.ReaderQuotas.MaxStringContentLength = 1000000;
                ntb.MaxReceivedMessageSize = 1000000;
                ntb.MaxBufferSize = 1000000;
                ntb.Security.Mode = SecurityMode.None;

                _timeChannelFactory = new ChannelFactory<ISLGetVHLInfoService>(ntb, new System.ServiceModel.EndpointAddress(uri));
                _timeChannelFactory.Open();

                
            }
            
        }//InitChannelFactory

        public void DeinitChannelFactory()
        {
            lock (_wcfLock)
            {
                // The channel is closed before the factory that created it; Disconnect returns at
                // once when not connected.
                Disconnect();
                if (_timeChannelFactory == null)
                    return;
                WCFHelper.CloseCommunicationObject(_timeChannelFactory);
                _timeChannelFactory = null;
            }
        }//DeinitChannelFactory

        /// <summary>
        /// Takes no lock itself; SendVHLInfo calls it while holding _wcfLock.
        /// </summary>
        public void Connect()
        {
            if (_settings == null)
                throw new ArgumentNullException("_settings");

            if (_timeChannelFactory == null)
                throw new InvalidOperationException("Channel factory for time server not initialized");

            if (_bConnected)
                return;

            // CreateChannel does not open a connection, so reaching the service is first tried by
            // the SetVHLParams call in SendVHLInfo.
            _vhlInfoService = _timeChannelFactory.CreateChannel();
            _bConnected = true;
        }

        public void Disconnect()
        {
            if (!_bConnected)
                return;

            WCFHelper.CloseCommunicationObject(_vhlInfoService as ICommunicationObject);
            _vhlInfoService = null;
            _bConnected = false;


        }


        public delegate void StatusChangedHandler( bool bConnected);
        public event StatusChangedHandler StatusChanged;

        void OnStatusChanged( bool bConnected)
        {
            if( StatusChanged != null)
            {
                StatusChanged(bConnected);
            }
        }

        public void PrepareVHLInfo(VhlInfoInternal vhlInfoInternal)
        {
            if (vhlInfoInternal == null)
            {
                return;
            }
            // Takes the game state's monitor before _wcfLock, the same monitor its penalty methods
            // use, so the lists cannot change mid-copy; code taking both locks must keep this
            // order to avoid deadlock.
            lock (vhlInfoInternal)
            lock (_wcfLock)
            {
                // Nothing is copied while disconnected, so the snapshot is filled only once a
                // channel exists.
                if ((_settings != null) && (_vhlInfoService != null))
                {
                    _vhlInfo.IsRunning = vhlInfoInternal.IsRunning;

                    _vhlInfo.IsReverseTime = vhlInfoInternal.IsReverseTime;
                    if (vhlInfoInternal.IsReverseTime && !_settings.UseBoard)
                    {
                        // For reverse time without a board, the remaining time is sent: the
                        // duration of period Period - 1 times 60 minus elapsed, e.g. a 20 gives
                        // 1200 - 300 = 900 after 300 s.
                        _vhlInfo.Time = SecondsInMinutes * _localGameDesc.PeriodDuration(vhlInfoInternal.Period - 1) - vhlInfoInternal.Time;
                    }
                    else
                    {
                        _vhlInfo.Time = vhlInfoInternal.Time;
                    }

                    // DateTime.MinValue marks that no non-stop span is to be shown.
                    _vhlInfo.NonStopPlayStartTime = (vhlInfoInternal.ShowNonStop && vhlInfoInternal.IsRunning) ? vhlInfoInternal.LastStartTime : DateTime.MinValue;
                    _vhlInfo.MinPeriodTime = 0;
                    _vhlInfo.Period = vhlInfoInternal.Period;
                    // ToArray copies the list, though the PenaltyInfo objects inside are the same
                    // instances the game state holds.
                    _vhlInfo.PenaltyCount = vhlInfoInternal.Penalties.Count;
                    _vhlInfo.Penalties = vhlInfoInternal.Penalties.ToArray();
                    _vhlInfo.LastUpdateTime = vhlInfoInternal.LastUpdateTime;


                    _vhlInfo.BackTimerTime = vhlInfoInternal.BackTimerTime;
                    _vhlInfo.BackTimerLastUpdateTime = vhlInfoInternal.BackTimerLastUpdateTime;


                    _vhlInfo.HideZero = _localGameDesc.HideZero;


                    if (_localGameDesc.Exist)
                    {
                        // Period is counted from 1, so Period - 1 goes through LimitPeriod before
                        // indexing the description's arrays.
                        int nFixedPeriod = _localGameDesc.LimitPeriod(vhlInfoInternal.Period - 1);
                        // Standard periods
                        _vhlInfo.MaxPeriodTime = SecondsInMinutes * _localGameDesc.PeriodsDuration[nFixedPeriod];
                        _vhlInfo.PeriodName = _localGameDesc.PeriodsName[nFixedPeriod];
                        _vhlInfo.PeriodShortName = _localGameDesc.PeriodsShortNames[nFixedPeriod];
                        if (_localGameDesc.PeriodsNames.ContainsKey(nFixedPeriod))     //Its a shootout
                        {
                            _vhlInfo.PeriodNames = _localGameDesc.PeriodsNames[nFixedPeriod];
                        }
                    }
                    else
                    {
                        // Without a description, a default duration and a name built from the
                        // period number are used.
                        _vhlInfo.MaxPeriodTime = SecondsInMinutes * _localGameDesc.DefaultPeriodDuration;
                        _vhlInfo.PeriodName = String.Format("{0}-й период", vhlInfoInternal.Period);
                        _vhlInfo.PeriodShortName = String.Format("{0}-й", vhlInfoInternal.Period);
                    }

                    // Throws instead of truncating; the exception is not caught here and reaches
                    // the caller.
                    if (vhlInfoInternal.Team1ShootoutsState.Length != _vhlInfo.Team1Shootouts.Length || vhlInfoInternal.Team2ShootoutsState.Length != _vhlInfo.Team2Shootouts.Length)
                    {
                        throw new InvalidOperationException("Max shootouts number is not corresponding to SLGetVHLInfo library !!!");
                    }

                    for (int i = 0; (i < vhlInfoInternal.Team1ShootoutsState.Length) && (i < _vhlInfo.Team1Shootouts.Length); ++i)
                    {
                        _vhlInfo.Team1Shootouts[i] = vhlInfoInternal.Team1ShootoutsState[i];
                    }
                    for (int i = 0; (i < vhlInfoInternal.Team2ShootoutsState.Length) && (i < _vhlInfo.Team2Shootouts.Length); ++i)
                    {
                        _vhlInfo.Team2Shootouts[i] = vhlInfoInternal.Team2ShootoutsState[i];
                    }
                    _vhlInfo.IsShootouts = vhlInfoInternal.IsShootouts;

                    _vhlInfo.Team1FoulsCount = vhlInfoInternal.Team1Fouls;
                    _vhlInfo.Team2FoulsCount = vhlInfoInternal.Team2Fouls;

                    _vhlInfo.GoalkeeperUsage = vhlInfoInternal.GoalkeeperUsage;

                    // First timer
                    _vhlInfo.Times[0].IsReverse = vhlInfoInternal.IsReverseTime;
                    _vhlInfo.Times[0].IsRunning = vhlInfoInternal.IsRunning;
                    _vhlInfo.Times[0].IsShow = true;
                    _vhlInfo.Times[0].LastUpdateTime = vhlInfoInternal.LastUpdateTime;
                    _vhlInfo.Times[0].MaxTime = _vhlInfo.MaxPeriodTime;
                    _vhlInfo.Times[0].MinTime = 0;
                    _vhlInfo.Times[0].RangedTime = true;
                    _vhlInfo.Times[0].Time = _vhlInfo.Time;

                    // Second timer
                    _vhlInfo.Times[1].IsReverse = true;
                    _vhlInfo.Times[1].IsRunning = false;
                    // The back timer is hidden only when zero hiding is on and its time is zero or
                    // below.
                    _vhlInfo.Times[1].IsShow = !_localGameDesc.HideZero || (vhlInfoInternal.BackTimerTime > 0);
                    _vhlInfo.Times[1].LastUpdateTime = vhlInfoInternal.BackTimerLastUpdateTime;
                    _vhlInfo.Times[1].MaxTime = _localGameDesc.BackTimerDuration;
                    _vhlInfo.Times[1].MinTime = 0;
                    _vhlInfo.Times[1].RangedTime = true;
                    _vhlInfo.Times[1].Time = vhlInfoInternal.BackTimerTime;
                }
            }
        }//PrepareVHLInfo

        public void SendVHLInfo()
        {
            lock (_wcfLock)
            {
                try
                {
                    // A failed attempt disconnects and returns without sending, and the next call
                    // tries again.
                    if (!_bConnected)
                    {
                        Connect();
                    }
                }
                catch (System.TimeoutException)
                {
                    Disconnect();
                    return;
                }
                catch (System.ServiceModel.CommunicationException)
                {
                    Disconnect();
                    return;
                }
                catch
                {
                    // Any other failure, such as Connect throwing when the factory is not
                    // initialised, is handled the same way.
                    Disconnect();
                    return;

                }

                if (_vhlInfoService != null)
                {
                    try
                    {
                        // A communication failure drops the channel so the next send reconnects;
                        // other exceptions are swallowed and the channel is kept.
                        _vhlInfoService.SetVHLParams(_vhlInfo);
                    }
                    catch (System.ServiceModel.CommunicationException)
                    {
                        Disconnect();
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
