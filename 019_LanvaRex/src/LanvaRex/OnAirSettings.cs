/*
 * Holds one on-air configuration (id, alias, host name, on-air number), raises PropertyChanged
 * when a setter changes a value, and reads or writes the values as attributes of an XML element.
 * Setting OnAirNumber also derives the on-air queue name, and each new instance takes its own
 * RemoteStart queue name from a static counter. Clone and Copy go through the setters, so they
 * fire notifications too.
 */
using System;
using System.Windows;
using System.Xml;
using SLMessageQueue2Lib;
using System.ComponentModel;


namespace LanvaRex
{
  using System;
  using System.Runtime.CompilerServices;
  using System.ComponentModel;
  
  /////////////////////////////////////////////////////////
  ///  Wrapping class for XML node list containing on-air info, 
  ///  that can be actived (mirrored)
  /////////////////////////////////////////////////////////
  public class OnAirSettings : INotifyPropertyChanged, ICloneable
  {
    private const string _cOnAirSubjectQuery = "OnAir1.MirrorQuery";
    private const string _cOnAirSubject = "OnAir1.Mirror";
    private const string _cOnAirSubjectAnswer = "OnAir1.MirrorAnswer";
    private string _queueName = string.Empty;
    private int _id;
    private string _alias = string.Empty;
    private string _hostName = "localhost";
    private string _onAirNumber = string.Empty;
    private string _onAirQueueName = string.Empty;

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string name)
    {
      // Copying the handler to a local keeps it from becoming null between the check and the call
      // if the last subscriber leaves on another thread.
      var ev = PropertyChanged;
      if(ev!=null)
      {
        ev(this, new PropertyChangedEventArgs(name));
      }
    }
    public string QueueName { get { return _queueName; } }// queue name create by RemoteStart module
    public string Alias
    {
      get
      {
        return _alias;
      }
      set
      {
        // Only a value that differs under culture-sensitive, case-sensitive comparison is stored
        // and announced; assigning an equal value does nothing.
        if(string.Compare(_alias, value)!=0)
        {
          _alias = value;
          OnPropertyChanged("Alias");
        }
      }
    }
    public string HostName
    {
      get
      {
        return _hostName;
      }
      set
      {
        if(string.Compare(_hostName, value) != 0)
        {
          _hostName = value;
          OnPropertyChanged("HostName");
        }
      }
    }
    public string OnAirNumber
    {
      get
      {
        return _onAirNumber;
      }
      set
      {
        if(string.Compare(_onAirNumber, value) != 0)
        {
          // Setting "2" makes OnAirQueueName "FDOnAir2"; the queue name is set first so both
          // values are current when the event fires.
          _onAirQueueName = string.Format("FDOnAir{0}", value);
          _onAirNumber = value;
          OnPropertyChanged("OnAirNumber");
        }
      }
    }
    public string OnAirQueueName { get { return _onAirQueueName; } }
    public string SubjectQuery { get { return _cOnAirSubjectQuery; } }
    public string Subject { get { return _cOnAirSubject; } }
    public string SubjectAnswer { get { return _cOnAirSubjectAnswer; } }
    public int Id { get { return _id; } }


    /// <summary>
    /// The first instance gets RemoteStartQueue0, the next RemoteStartQueue1 and so on; a clone
    /// takes a new number instead of its source's name.
    /// </summary>
    private static int _queueNum = 0;
    public OnAirSettings(int id)
    {
      _id = id;
      _queueName = string.Format("RemoteStartQueue{0}", _queueNum);
      ++_queueNum;
    }
    public object Clone()
    {
      // The id goes through the constructor because Id has no setter.
      OnAirSettings cloneObject = new OnAirSettings(_id);
      cloneObject.HostName = this.HostName;
      cloneObject.OnAirNumber = this.OnAirNumber;
      cloneObject.Alias = this.Alias;
      return cloneObject;
    }
    public void Copy(OnAirSettings settings)
    {
      if(settings==null)
      {
        return;
      }
      this.HostName = settings.HostName;
      this.OnAirNumber = settings.OnAirNumber;
      this.Alias = settings.Alias;
    }

    /// <summary>
    /// Writes the fields directly, so no PropertyChanged is raised, and the id and RemoteStart
    /// queue name stay as they were.
    /// </summary>
    public void SetDefault()
    {
      _hostName = string.Empty;        // name subject of SolviNix Manager queue
      _onAirQueueName = string.Empty;  // name of SolviNix OnAir queue     
      _onAirNumber = string.Empty;     // number of OnAir queue (2,3,4 etc)
      _alias = string.Empty;           // alias to easely identify config
    }
    private static string XmlId = "Id";
    private static string XmlAlias = "Alias";
    private static string XmlHostName = "HostName";
    private static string XmlOnAirNumber = "OnAirNumber";
    public void Load(XmlElement currElement)
    {
      if(currElement == null)
      {
        return;
      }
      int id = 0;
      // A missing or non-numeric Id keeps the current id; GetAttribute gives an empty string for a
      // missing attribute, so the other values become empty.
      if(Int32.TryParse(currElement.GetAttribute(XmlId), out id))
      {
        _id = id;
      }
      Alias = currElement.GetAttribute(XmlAlias);
      HostName = currElement.GetAttribute(XmlHostName);
      OnAirNumber = currElement.GetAttribute(XmlOnAirNumber);
    }
    public void Save(XmlElement currElement, XmlDocument doc)
    {
      if(currElement==null || doc==null)
      {
        return;
      }
      currElement.SetAttribute(XmlId, _id.ToString());
      currElement.SetAttribute(XmlAlias, Alias.ToString());
      currElement.SetAttribute(XmlHostName, HostName.ToString());
      currElement.SetAttribute(XmlOnAirNumber, OnAirNumber.ToString());
    }
  }
}
