/*
 * Wraps a GsmComm connection to one phone on a serial port: it creates the connection lazily,
 * reads stored SMS and deletes them. GetAllMessages drives the flow. Under _gsmLock it calls
 * CheckPhoneConnection, which opens the connection at most once per ten seconds, and then reads
 * each storage listed in MessageStorages. The library's PhoneConnected event fills that list and
 * PhoneDisconnected clears it. LoglineAdded forwards library log lines to the shared Logger and
 * sets PhoneError. Disconnect can delete all messages before it tears the connection down. Each
 * property change raises PropertyChanged for binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using GsmComm;
using GsmComm.GsmCommunication;
using DRANEZA.Common.Log;
using DRANEZA.Common.ViewModels.Base;

namespace DRANEZA.Common.Models
{
    public class PhoneModel : ViewModelBase
    {
        /// <summary>
        /// Connected means this model has opened the port, while PhoneConnected follows the
        /// library's phone events, so the port can be open while no phone is reported.
        /// </summary>
        private bool _phoneConnected;
        private bool _connected;
        private bool _bPhoneError;
        private bool _bRemoveSmsOnDisconnect;
        private GsmCommMain _gsmComm;

        private string _phoneNumber = string.Empty;
        private string _comPortName = string.Empty;

        private string _lastPhoneErrorText = string.Empty;

        private static readonly PropertyChangedEventArgs _pcea_connected = new PropertyChangedEventArgs("Connected");
        private static readonly PropertyChangedEventArgs _pcea_comPortName = new PropertyChangedEventArgs("ComPortName");
        private static readonly PropertyChangedEventArgs _pcea_comPortBaudRate = new PropertyChangedEventArgs("ComPortBaudRate");
        private static readonly PropertyChangedEventArgs _pcea_phoneNumber = new PropertyChangedEventArgs("PhoneNumber");
        private static readonly PropertyChangedEventArgs _pcea_phoneConnected = new PropertyChangedEventArgs("PhoneConnected");
        private static readonly PropertyChangedEventArgs _pcea_phoneError = new PropertyChangedEventArgs("PhoneError");
        private static readonly PropertyChangedEventArgs _pcea_lastPhoneErrorText = new PropertyChangedEventArgs("LastPhoneErrorText");
        private static readonly PropertyChangedEventArgs _pcea_removeSmsOnDisconnect = new PropertyChangedEventArgs("RemoveSmsOnDisconnect");

        /// <summary>
        /// A new connection is attempted at most once per ten seconds after the last successful
        /// one.
        /// </summary>
        private static readonly TimeSpan ReconnectTimeout = new TimeSpan(0, 0, 10);
        public static readonly int DefaultBaudRate = 115200;
        /// <summary>
        /// Static, so the baud rate is shared by every PhoneModel; setting it on one instance
        /// changes it for all of them, but only that instance raises PropertyChanged.
        /// </summary>
        static int _comPortBaudRate      = DefaultBaudRate;

        /// <summary>
        /// Guards _gsmComm and MessageStorages; C# lock is reentrant, so the nested locks taken by
        /// the private helpers called from GetAllMessages and Disconnect do not deadlock on the
        /// same thread.
        /// </summary>
        private object _gsmLock = new object();

        private Logger _logger = LogManager.Logger;

        private List<string> _messageStorages = new List<string>();

        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                if (_phoneNumber != value)
                {
                    _phoneNumber = value;
                    OnPropertyChanged(_pcea_phoneNumber);
                }
            }
        }

        public bool PhoneConnected
        {
            get { return _phoneConnected; }
            set
            {
                if (_phoneConnected != value)
                {
                    _phoneConnected = value;
                    OnPropertyChanged(_pcea_phoneConnected);
                }
            }
        }

        public bool Connected
        {
            get { return _connected; }
            set
            {
                if (_connected != value)
                {
                    _connected = value;
                    OnPropertyChanged(_pcea_connected);
                }
            }
        }

        public string ComPortName
        {
            get { return _comPortName; }
            set
            {
                if (_comPortName != value)
                {
                    _comPortName = value;
                    OnPropertyChanged(_pcea_comPortName);
                }
            }
        }

        public int ComPortBaudRate
        {
            get { return _comPortBaudRate; }
            set
            {
                if (_comPortBaudRate != value)
                {
                    _comPortBaudRate = value;
                    OnPropertyChanged(_pcea_comPortBaudRate);
                }
            }
        }

        public bool PhoneError
        {
            get { return _bPhoneError; }
            protected set
            {
                if (_bPhoneError != value)
                {
                    _bPhoneError = value;
                    OnPropertyChanged(_pcea_phoneError);
                }
            }
        }

        public string LastPhoneErrorText
        {
            get { return _lastPhoneErrorText; }
            protected set
            {
                if (_lastPhoneErrorText != value)
                {
                    _lastPhoneErrorText = value;
                    OnPropertyChanged(_pcea_lastPhoneErrorText);
                }
            }
        }

        public bool RemoveSmsOnDisconnect
        {
            get { return _bRemoveSmsOnDisconnect; }
            set
            {
                if (_bRemoveSmsOnDisconnect != value)
                {
                    _bRemoveSmsOnDisconnect = value;
                    OnPropertyChanged(_pcea_removeSmsOnDisconnect);
                }
            }
        }

        public Logger Logger
        {
            get { return this._logger; }
        }

        /// <summary>
        /// Starts at DateTime.MinValue, so the first check always passes; e.g. a success at time t
        /// blocks any new connection until t plus 10 seconds.
        /// </summary>
        public DateTime LastConnectTime { get; private set; }

        public List<string> MessageStorages
        {
            get { return this._messageStorages; }
        }

        private void CreateGsmComm()
        {
            lock (this._gsmLock)
            {
                if (this._gsmComm == null)
                {
                    // Uses the current ComPortName and baud rate; later changes to them take
                    // effect only after the connection is destroyed and rebuilt.
                    this._gsmComm = new GsmCommMain(this.ComPortName, this.ComPortBaudRate);
                    // Handlers are attached before Open, so events raised from Open onward reach
                    // this model.
                    this._gsmComm.PhoneConnected += this._gsmComm_PhoneConnected;
                    this._gsmComm.PhoneDisconnected += this._gsmComm_PhoneDisconnected;
                    this._gsmComm.LoglineAdded += this._gsmComm_LoglineAdded;
                    // If Open throws, _gsmComm is already set, so callers such as
                    // CheckPhoneConnection destroy it to reset the state.
                    this._gsmComm.Open();
                }
            }
        }

        private void DestroyGsmComm()
        {
            lock (this._gsmLock)
            {
                if (this._gsmComm != null)
                {
                    // Closes the connection only if it is open, then detaches the handlers so the
                    // discarded instance no longer updates this model.
                    if (this._gsmComm.IsOpen())
                        this._gsmComm.Close();

                    this._gsmComm.PhoneConnected -= this._gsmComm_PhoneConnected;
                    this._gsmComm.PhoneDisconnected -= this._gsmComm_PhoneDisconnected;
                    this._gsmComm.LoglineAdded -= this._gsmComm_LoglineAdded;

                    // CheckPhoneConnection tests for null here to decide that a new connection is
                    // needed.
                    this._gsmComm = null;
                }
            }
        }

        private void CheckPhoneConnection()
        {
            if ((DateTime.Now - this.LastConnectTime) >= PhoneModel.ReconnectTimeout)
            {
                lock (this._gsmLock)
                {
                    try
                    {
                        // An existing connection is kept, even one whose phone has disconnected;
                        // only a null _gsmComm triggers a new one.
                        if (this._gsmComm == null)
                        {
                            CreateGsmComm();
                            // LastConnectTime is updated only on success, so after a failed Open
                            // the next call retries at once.
                            this.LastConnectTime = DateTime.Now;
                            this.Connected = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        this._logger.LogException(ex, false,
                            "Unable to connect to phone number {0}", this.PhoneNumber);

                        // The exception goes to the developer trace without a dialog and is not
                        // rethrown.
                        DestroyGsmComm();
                        this.Connected = false;
                    }
                }
            }
        }

        private void RemoveAllSms()
        {
            lock (this._gsmLock)
            {
                try
                {
                    if (this._gsmComm != null && this.MessageStorages != null)
                    {
                        // Deletes every message in each storage the phone listed when it
                        // connected; an empty list deletes nothing.
                        this.MessageStorages.ForEach((s) =>
                        {
                            _gsmComm.DeleteMessages(DeleteScope.All, s);
                        });
                    }
                }
                catch (Exception ex)
                {
                    // A failure drops the whole connection, so the next GetAllMessages reconnects,
                    // subject to the ten-second timeout.
                    this._logger.LogException(ex, false,
                        "Unable to remove sms from phone number {0}", this.PhoneNumber);

                    DestroyGsmComm();
                    this.Connected = false;
                }
            }
        }

        /// <summary>
        /// Reads each storage in turn and deletes the messages read, so a message is returned only once. Returns
        /// null, not an empty list, when there is no connection or nothing was stored.
        /// MessageStorages is filled by the PhoneConnected handler, so nothing is read until the
        /// phone reports in. Exceptions from reading or deleting reach the caller.
        /// </summary>
        public List<DecodedShortMessage> GetAllMessages()
        {
            List<DecodedShortMessage> result = null;

            lock (this._gsmLock)
            {
                this.CheckPhoneConnection();

                if (this._gsmComm != null)
                {
                    foreach (string storage in this.MessageStorages)
                    {
                        // PhoneMessageStatus.All reads read and unread messages alike; each one is
                        // then deleted by its index within that storage.
                        var messages = _gsmComm.ReadMessages(PhoneMessageStatus.All, storage);
                        if (messages != null)
                            foreach (DecodedShortMessage message in messages)
                                _gsmComm.DeleteMessage(message.Index, storage);

                        // Messages are added only from storages that returned some; e.g. two
                        // storages holding 0 and 3 messages give a list of 3.
                        if (messages != null && messages.Length > 0)
                        {
                            if (result == null)
                                result = new List<DecodedShortMessage>();

                            result.AddRange(messages);
                        }
                    }
                }
            }

            return result;
        }

        public void Disconnect()
        {
            // When not Connected nothing runs, so messages are not removed either.
            if (!this.Connected)
                return;

            lock (this._gsmLock)
            {
                // Removal comes before teardown because it needs the open connection; if removal
                // fails it destroys the connection itself, and DestroyGsmComm below then does
                // nothing.
                if (this.RemoveSmsOnDisconnect)
                    RemoveAllSms();

                DestroyGsmComm();
                this.Connected = false;
            }
        }

        private void _gsmComm_PhoneDisconnected(object sender, EventArgs e)
        {
            // Only the library's phone state and the storage list are reset; the port stays open
            // and Connected remains true.
            this.PhoneConnected = false;
            this.MessageStorages.Clear();
        }

        private void _gsmComm_PhoneConnected(object sender, EventArgs e)
        {
            lock (this._gsmLock)
            {
                // Returns if the connection has already been discarded.
                if (this._gsmComm == null)
                    return;

                this.PhoneConnected = true;
                this.MessageStorages.Clear();

                // The storage list is rebuilt from the phone's read storages on each connect and
                // replaces what was there.
                MessageStorageInfo messageStorages = _gsmComm.GetMessageStorages();

                for (int i = 0; i < messageStorages.ReadStorages.Length; i++)
                {
                    this.MessageStorages.Add(messageStorages.ReadStorages[i]);
                }

                // A connect clears any error flag left by an earlier Error log line.
                this.PhoneError = false;
                this.LastPhoneErrorText = String.Empty;
            }
        }

        void _gsmComm_LoglineAdded(object sender, LoglineAddedEventArgs e)
        {
            if (e == null)
                return;

            switch (e.Level)
            {
                // Error lines set PhoneError and keep their text until the next PhoneConnected
                // event clears them; the other levels only log.
                case LogLevel.Error:
                    this.Logger.LogPhoneError(this.PhoneNumber, e.Text);
                    this.PhoneError = true;
                    this.LastPhoneErrorText = e.Text;
                    break;
                case LogLevel.Info:
                    this.Logger.LogPhoneInfo(this.PhoneNumber, e.Text);
                    break;
                case LogLevel.Verbose:
                    this.Logger.LogPhoneVerbose(this.PhoneNumber, e.Text);
                    break;
                case LogLevel.Warning:
                    this.Logger.LogPhoneWarning(this.PhoneNumber, e.Text);
                    break;
                default:
                    break;
            }
        }

        public override void ValidateProperties()
        {
        }

        public override void Load(XElement customElement)
        {
        }

        public override void Save(XElement customElement)
        {
        }
    }
}
