/*
 * Keeps one SLGetVHLInfoNS.VhlInfo message describing the game clock, the additional time, the
 * period and the shootouts. PrepareVHLInfo fills it from a VhlInfoInternal, and SendVHLInfo pushes
 * it to a remote service over a NetTcp WCF channel with SecurityMode.None. SendVHLInfo connects on
 * demand and disconnects after a connection or communication failure, so the next call tries
 * again. The message object persists between calls, so any field PrepareVHLInfo does not rewrite
 * keeps its last value, and PrepareVHLInfo writes nothing while no channel exists.
 */
using System;
using System.ServiceModel;

namespace LandeDex
{
    public class VhlInfoMgr
    {
        #region Events

        #region StatusChangedEvent

        public delegate void StatusChangedHandler(bool bConnected);

        public event StatusChangedHandler StatusChanged;
        private void OnStatusChanged(bool bConnected)
        {
            if (this.StatusChanged != null)
            {
                this.StatusChanged(bConnected);
            }
        }

        #endregion // StatusChangedEvent

        #endregion // Events

        #region Constructors

        /// <summary>
        /// Sizes the message once: five shootout slots per team, and two time entries, where
        /// Times[0] is the main clock named "Time" and Times[1] is the additional time.
        /// </summary>
        public VhlInfoMgr(Settings settings, GameDesc localGameDesc)
        {
            _settings = settings;
            _localGameDesc = localGameDesc;
            _vhlInfo.Team1Shootouts = new SLGetVHLInfoNS.ShootoutState[_cShootoutCount];
            _vhlInfo.Team2Shootouts = new SLGetVHLInfoNS.ShootoutState[_cShootoutCount];
            _vhlInfo.Times = new SLGetVHLInfoNS.TimeInfo[_cTimeCount] { new SLGetVHLInfoNS.TimeInfo(), new SLGetVHLInfoNS.TimeInfo() };
            _vhlInfo.Times[0].Name = _cTime1Name;
            _vhlInfo.Times[1].Name = _cTime2Name;
        }

        #endregion // Constructors

        #region Fields

        #region Settings

        private Settings _settings;

        #endregion // Settings

        #region LocalGameDesc

        private GameDesc _localGameDesc;

        #endregion // LocalGameDesc

        #region VhlInfoService

        private SLGetVHLInfoNS.ISLGetVHLInfoService _vhlInfoService = null;
        private ChannelFactory<SLGetVHLInfoNS.ISLGetVHLInfoService> _timeChannelFactory = null;

        #endregion
        #region Connected

        private bool _bConnected = false;

        #endregion

        #region Constants

        private const double _cSecondsInMinutes = 60.0;
        private const int _cShootoutCount = 5;
        private const int _cTimeCount = 2;
        private const string _cTime1Name = "Time";
        private const string _cTime2Name = "AdditionTime";

        #endregion // Constants

        #region VhlInfo

        SLGetVHLInfoNS.VhlInfo _vhlInfo = new SLGetVHLInfoNS.VhlInfo();

        #endregion // VhlInfo


        #endregion // Fields

        #region Properties

        #region Connected

        public bool Connected
        {
            get
            {
                return _bConnected;
            }
        }

        #endregion // Connected

        #region SecondsInMinutes

        public double SecondsInMinutes
        {
            get
            {
                return _cSecondsInMinutes;
            }
        }

        #endregion // SecondsInMinutes

        #endregion // Properties

        #region Operations

        #region Connect()

        /// <summary>
        /// Does nothing when already connected. Exceptions from the Uri constructor or from Open
        /// propagate, and _bConnected is set only once the channel exists.
        /// </summary>
        public void Connect()
        {
            if (_settings == null)
            {
                throw new ArgumentNullException("_settings");
            }

            if (_bConnected)
            {
                return;
            }

            Uri vhlInfoEndPointAddress = new Uri(_settings.VhlInfoAddr);
            var netT = new NetTcpBinding();
            netT.ReaderQuotas.MaxStringContentLength = 1000000;
            netT.MaxReceivedMessageSize = 1000000;
            netT.MaxBufferSize = 1000000;
            // Transport security is off, so the service endpoint must use the same mode for the
            // connection to succeed.
            netT.Security.Mode = SecurityMode.None;
            _timeChannelFactory = new ChannelFactory<SLGetVHLInfoNS.ISLGetVHLInfoService>(netT, new EndpointAddress(vhlInfoEndPointAddress));
            _timeChannelFactory.Open();
            _vhlInfoService = _timeChannelFactory.CreateChannel(); _bConnected = true;
        }

        #endregion // Connect()

        #region Disconnect()

        /// <summary>
        /// Closes the factory only when the channel is neither Faulted nor Closed, since closing a
        /// faulted object throws, and then clears the channel in every case.
        /// </summary>
        public void Disconnect()
        {
            if (!_bConnected)
            {
                return;
            }
            ICommunicationObject iObject = _vhlInfoService as ICommunicationObject;
            if (iObject != null)
            {
                if (iObject.State != CommunicationState.Faulted && iObject.State != CommunicationState.Closed)
                {
                    _timeChannelFactory.Close();
                }
            }

            _vhlInfoService = null;
            _timeChannelFactory = null;
            _bConnected = false;
        }

        #endregion // Disconnect()

        #region PrepareVHLInfo

        public void PrepareVHLInfo(VhlInfoInternal vhlInfoInternal)
        {
            if (vhlInfoInternal == null)
            {
                return;
            }
            lock (vhlInfoInternal)
            {
                if (_settings != null && _vhlInfoService != null)
                {
                    #region Time

                    _vhlInfo.Times[0].IsReverse = vhlInfoInternal.IsReverseTime;
                    _vhlInfo.Times[0].IsRunning = vhlInfoInternal.IsTimeRunning;
                    _vhlInfo.Times[0].IsShow = true;

                    // In reverse mode the remaining time is sent. Without a description file,
                    // DefaultPeriodDuration 1 and Time 45 s give 60 × 1 − 45 = 15 s.
                    if (_vhlInfo.Times[0].IsReverse)
                    {
                        // Внимание!
                        // Вычисления для обратного отсчета!
                        if (_localGameDesc.Exist)
                        {
                            _vhlInfo.Times[0].Time = Helper.GetPeriodMaxTime(vhlInfoInternal.Period, _localGameDesc) - vhlInfoInternal.Time;
                        }
                        else
                        {
                            _vhlInfo.Times[0].Time = _cSecondsInMinutes * _localGameDesc.DefaultPeriodDuration - vhlInfoInternal.Time;
                        }
                    }
                    else
                    {
                        _vhlInfo.Times[0].Time = vhlInfoInternal.Time;
                    }

                    // The start time is sent only while the game clock runs.
                    _vhlInfo.NonStopPlayStartTime = vhlInfoInternal.IsTimeRunning ? vhlInfoInternal.LastStartTime : DateTime.MinValue;
                    _vhlInfo.Period = vhlInfoInternal.Period;
                    _vhlInfo.Times[0].LastUpdateTime = vhlInfoInternal.TimeLastUpdateTime;
                    _vhlInfo.Times[0].MaxTime = Helper.GetPeriodMaxTime(vhlInfoInternal.Period, _localGameDesc);
                    _vhlInfo.Times[0].MinTime = Helper.GetPeriodMinTime(vhlInfoInternal.Period, _localGameDesc);
                    // Only the main clock follows the StopTimeDuringAddTime setting; the
                    // additional time is never ranged.
                    _vhlInfo.Times[0].RangedTime = _settings.StopTimeDuringAddTime;
                    _vhlInfo.Times[1].Time = vhlInfoInternal.AddTime;
                    _vhlInfo.Times[1].LastUpdateTime = vhlInfoInternal.AddTimeLastUpdateTime;
                    // Additional time is shown only while it runs and its show flag is set.
                    _vhlInfo.Times[1].IsShow = vhlInfoInternal.IsAddTimeRunning && vhlInfoInternal.IsAddTimeShow;
                    _vhlInfo.Times[1].IsRunning = vhlInfoInternal.IsAddTimeRunning;
                    _vhlInfo.Times[1].MaxTime = vhlInfoInternal.MaxAddTime;
                    _vhlInfo.Times[1].RangedTime = false;

                    if (_localGameDesc.Exist)
                    {
                        // A period outside 1..Length falls back to the first entry: with three
                        // periods, Period 0 or Period 5 both use index 0.
                        _vhlInfo.PeriodName = _localGameDesc.PeriodsName[
                            (vhlInfoInternal.Period > 0 && vhlInfoInternal.Period <= _localGameDesc.PeriodsName.Length) ? vhlInfoInternal.Period - 1 : 0];
                        _vhlInfo.PeriodShortName = _localGameDesc.PeriodsShortNames[
                            (vhlInfoInternal.Period > 0 && vhlInfoInternal.Period <= _localGameDesc.PeriodsShortNames.Length) ? vhlInfoInternal.Period - 1 : 0];
                        // When the period has no extra attributes, PeriodNames keeps whatever
                        // value the previous call left.
                        if (_localGameDesc.PeriodsNames.ContainsKey((vhlInfoInternal.Period > 0) ? vhlInfoInternal.Period - 1 : 0 ))
                        {
                            _vhlInfo.PeriodNames = _localGameDesc.PeriodsNames[(vhlInfoInternal.Period > 0) ? vhlInfoInternal.Period - 1 : 0];
                        }
                    }
                    else
                    {
                        // Without a description file the names are built from the number, for
                        // example period 2 gives "2-й период" and "2-й".
                        _vhlInfo.PeriodName = String.Format("{0}-й период", vhlInfoInternal.Period);
                        _vhlInfo.PeriodShortName = String.Format("{0}-й", vhlInfoInternal.Period);
                    }

                    #endregion // Time

                    #region Shootouts

                    // Copies up to the shorter length; message slots beyond the source array keep
                    // their earlier states.
                    for (int i = 0; i < vhlInfoInternal.Team1ShootoutsState.Length && i < _vhlInfo.Team1Shootouts.Length; ++i)
                    {
                        _vhlInfo.Team1Shootouts[i] = vhlInfoInternal.Team1ShootoutsState[i];
                    }
                    for (int j = 0; j < vhlInfoInternal.Team2ShootoutsState.Length && j < _vhlInfo.Team2Shootouts.Length; ++j)
                    {
                        _vhlInfo.Team2Shootouts[j] = vhlInfoInternal.Team2ShootoutsState[j];
                    }

                    _vhlInfo.IsShootouts = vhlInfoInternal.IsShootouts;

                    #endregion // Shootouts
                }
            }
        }

        #endregion // PrepareVHLInfo

        #region SendVHLInfo

        /// <summary>
        /// Sends are serialized on this instance. Any connect failure disconnects and skips the
        /// send. A CommunicationException during the send drops the channel for a reconnect, while
        /// other exceptions, including TimeoutException, which is not a CommunicationException,
        /// leave the channel in place.
        /// </summary>
        public void SendVHLInfo()
        {
            lock (this)
            {
                try
                {
                    if (!_bConnected)
                    {
                        this.Connect();
                    }
                }
                catch (TimeoutException)
                {
                    this.Disconnect();
                    return;
                }
                catch (CommunicationException)
                {
                    this.Disconnect();
                    return;
                }
                catch
                {
                    this.Disconnect();
                    return;
                }

                if (_vhlInfoService != null)
                {
                    try
                    {
                        _vhlInfoService.SetVHLParams(_vhlInfo);
                    }
                    catch (CommunicationException)
                    {
                        this.Disconnect();
                    }
                    catch
                    {
                        return;
                    }
                }
            }
        }

        #endregion // SendVHLInfo

        #endregion // Operations
    }
}
