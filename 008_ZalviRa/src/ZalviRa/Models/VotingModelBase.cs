/*
 * Shared base for voting models, holding the saved settings (statistic file name and refresh
 * timeout in seconds), validation and a background worker loop. Start calls OnStart, then runs a
 * background thread that raises Started and calls WorkingFunc on each pass, waiting WorkingTimeout
 * (500 ms) on a ManualResetEvent between passes. Stop sets the termination flag and the event,
 * joins the thread, then calls OnStop and raises Stopped. If the loop throws, the exception is
 * logged and the model stops from the worker thread instead. Run is true while a thread reference
 * is held.
 */
using DRANEZA.Common.Log;
using DRANEZA.Common.ViewModels.Base;
using ZalviRa.Helpers;
using ZalviRa.Interfaces;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml.Linq;
using XmlHelper = DRANEZA.Common.Helpers.XmlHelper;
using Strings = ZalviRa.Localization.Helper;

namespace ZalviRa.Models
{
  internal abstract class VotingModelBase : ViewModelBase, ICollectionDataValidator, ICloneable
  {
    private static readonly PropertyChangedEventArgs _pcea_statisticFileName = new PropertyChangedEventArgs("StatisticFileName");
    private static readonly PropertyChangedEventArgs _pcea_refreshTimeout = new PropertyChangedEventArgs("RefreshTimeout");
    private static readonly PropertyChangedEventArgs _pcea_title = new PropertyChangedEventArgs("Title");
    private static readonly PropertyChangedEventArgs _pcea_valid = new PropertyChangedEventArgs("Valid");
    /// <summary>
    /// Number of variants a newly built model creates.
    /// </summary>
    protected static readonly Int32 VariantsCount = 8;
    private static readonly Int32 WorkingTimeout = 500;
    private string _statisticFileName = string.Empty;
    private Boolean _bValid;
    private Int32 _refreshTimeout;
    private TimeSpan _refreshTimeoutTS;
    private String _title = string.Empty;
    private Thread _thread;
    private Boolean _bRequestTermination;
    /// <summary>
    /// Signalled to wake the worker from its wait at once. Start resets it so that an earlier Stop
    /// does not end the new thread immediately.
    /// </summary>
    private readonly ManualResetEvent _threadStopEvent = new ManualResetEvent(false);

    public event EventHandler Started;
    public event EventHandler Stopped;

    public Boolean Valid
    {
      get { return _bValid; }
      protected set
      {
        if (_bValid != value)
        {
          _bValid = value;
          OnPropertyChanged(_pcea_valid);
        }
      }
    }

    public string StatisticFileName
    {
      get { return _statisticFileName; }
      set
      {
        if (_statisticFileName != value)
        {
          _statisticFileName = value;
          ValidateStatisticFileName();
          // ValidateAll is abstract, so this also recombines the derived model's validity with its
          // variants.
          ValidateAll();
          OnPropertyChanged(_pcea_statisticFileName);
        }
      }
    }

    public Int32 RefreshTimeout
    {
      get { return _refreshTimeout; }
      set
      {
        if (_refreshTimeout != value)
        {
          _refreshTimeout = value;
          SetRefreshTimoutTS(value);
          ValidateRefreshTimeout();
          ValidateAll();
          OnPropertyChanged(_pcea_refreshTimeout);
        }
      }
    }

    public String RefreshTimeoutRegExString
    {
      // Matches any character that is not a digit.
      get { return @"[^0-9]"; }
    }

    public Int32 RefreshTimeoutMaxLength
    {
      // Digit count of the maximum: Log10(10) is 1, so the field allows 2 characters.
      get { return (Int32)Math.Log10(RefreshTimeoutMax) + 1; }
    }

    public Int32 RefreshTimeoutMin
    {
      get { return 1; }
    }

    public Int32 RefreshTimeoutMax
    {
      get { return 10; }
    }

    public DateTime LastRefreshTime { get; protected set; }
    public TimeSpan RefreshTimeoutTS
    {
      get { return _refreshTimeoutTS; }
      private set { _refreshTimeoutTS = value; }
    }

    public String Title
    {
      get { return _title; }
      set
      {
        if (_title != value)
        {
          _title = value;
          OnPropertyChanged(_pcea_title);
        }
      }
    }

    public Logger Logger { get; private set; }

    public StatisticFileGenerator StatFileGenerator { get; set; }

    public ProgramSettingsModel ProgramSettings { get; set; }

    public Boolean Run
    {
      get
      {
        return _thread != null;
      }
    }

    public VotingModelBase(Logger logger)
    {
      // _refreshTimeout starts at 0, so this assignment runs the setter. That setter calls the
      // derived ValidateAll before the derived constructor body has run.
      RefreshTimeout = RefreshTimeoutMin;
      Logger = logger;
    }

    private void ValidateRefreshTimeout()
    {
      ClearErrors(_pcea_refreshTimeout.PropertyName);
      if (_refreshTimeout < RefreshTimeoutMin || _refreshTimeout > RefreshTimeoutMax)
      {
        AddError(_pcea_refreshTimeout.PropertyName, Strings.ResolveString("Validation_Err_RefreshTimeout_Invalid"));
      }

      Valid = !HasErrors;
    }

    private void ValidateStatisticFileName()
    {
      ClearErrors(_pcea_statisticFileName.PropertyName);
      if (String.IsNullOrWhiteSpace(_statisticFileName))
      {
        AddError(_pcea_statisticFileName.PropertyName, Strings.ResolveString("Validation_Err_StatisticFileName_Empty"));
      }

      Valid = !HasErrors;
    }

    public void Start()
    {
      // Calling Start while the model is running does nothing.
      if (Run) return;

      OnStart();

      _bRequestTermination = false;
      _threadStopEvent.Reset();
      _thread = new Thread(() => ThreadFunc());
      _thread.Name = "Voting Thread";
      _thread.IsBackground = true;
      _thread.Start();
    }

    public void Stop()
    {
      if (!Run) return;

      // signal to terminate work functions
      _bRequestTermination = true;
      // set event to exit thread
      _threadStopEvent.Set();

      // The Set above makes the worker's wait return at once, so Join waits at most for the
      // current pass. Stop must not be called from the worker thread itself, or Join would wait on
      // its own thread.
      _thread.Join();
      _thread = null;

      OnStop();

      OnStopped();
    }

    private void SetRefreshTimoutTS(Int32 seconds)
    {
      try
      {
        RefreshTimeoutTS = TimeSpan.FromSeconds(_refreshTimeout);
      }
      catch (Exception) { }
    }

    /// <summary>
    /// Runs on the worker thread after an exception, so it drops the thread reference without
    /// joining. Run becomes false, Start can be called again, and Stopped is raised on the worker
    /// thread.
    /// </summary>
    private void StopInternal()
    {
      if (_thread != null)
      {
        _bRequestTermination = true;
        _threadStopEvent.Set();
        _thread = null;

        OnStopInternal();

        OnStopped();
      }
    }

    private void ThreadFunc()
    {
      try
      {
        // Started is raised on the worker thread, not on the thread that called Start.
        OnStarted();

        while (!_bRequestTermination)
        {
          WorkingFunc();

          // WaitOne returns true when Stop or StopInternal sets the event, which ends the loop.
          // Otherwise it times out after 500 ms and the next pass runs.
          if (_threadStopEvent.WaitOne(WorkingTimeout))
            return;
        }
      }
      catch (ThreadAbortException) { }
      catch (Exception e)
      {
        Logger.LogException(e);
        StopInternal();
      }
    }

    internal abstract void OnStart();
    internal abstract void OnStop();
    internal abstract void OnStopInternal();
    internal abstract void WorkingFunc();
    public abstract void OnLanguageChanged();

    public abstract void ValidateAll();

    public abstract Object Clone();

    protected void OnStarted()
    {
      EventHandler handler = Started;
      handler?.Invoke(this, EventArgs.Empty);
    }

    protected void OnStopped()
    {
      EventHandler handler = Stopped;
      handler?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Sets Valid only from this model's own errors; callers then run ValidateAll to take the
    /// variants into account.
    /// </summary>
    public override void ValidateProperties()
    {
      ValidateRefreshTimeout();
      ValidateStatisticFileName();
    }

    public override void Load(XElement customElement)
    {
      if (customElement is null)
        return;
      // STATISTIC FILENAME
      StatisticFileName = XmlHelper.GetAttributeValue(customElement, _pcea_statisticFileName.PropertyName);
      // REFRESHTIMEOUT
      Int32 val = 0;
      // A missing or unparsable value gives 0, which is below RefreshTimeoutMin and is reported as
      // invalid.
      Int32.TryParse(XmlHelper.GetAttributeValue(customElement, _pcea_refreshTimeout.PropertyName), out val);
      RefreshTimeout = val;
    }

    public override void Save(XElement customElement)
    {
      if (customElement is null)
        return;
      // STATISTIC FILENAME
      customElement.Add(new XAttribute(_pcea_statisticFileName.PropertyName, StatisticFileName));
      // REFRESHTIMEOUT
      customElement.Add(new XAttribute(_pcea_refreshTimeout.PropertyName, RefreshTimeout));
    }
  }
}
