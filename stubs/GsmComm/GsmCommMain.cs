// Stand-in for the GsmComm library's GsmCommMain (a GSM phone or modem on a serial port), which is not served here.
// A phone is attached to a port name in this process; it keeps the SMS it receives until they are deleted.
using System;
using System.Collections.Generic;
using GsmComm.PduConverter;

namespace GsmComm.GsmCommunication
{
    public delegate void LoglineAddedEventHandler(object sender, LoglineAddedEventArgs e);

    public class GsmCommMain
    {
        private const string Storage = "SM";
        private static readonly Dictionary<string, List<DecodedShortMessage>> Phones =
            new Dictionary<string, List<DecodedShortMessage>>(StringComparer.OrdinalIgnoreCase);

        private readonly string _portName;
        private readonly int _baudRate;
        private bool _open;

        public event EventHandler PhoneConnected;
        public event EventHandler PhoneDisconnected;
        public event LoglineAddedEventHandler LoglineAdded;

        public GsmCommMain(string portName, int baudRate)
        {
            _portName = portName;
            _baudRate = baudRate;
        }

        /// <summary>Attaches a phone to the port (if none is there) and gives it an SMS from the number.</summary>
        public static void ReceiveSms(string portName, string originatingAddress, string text)
        {
            lock (Phones)
            {
                AttachPhone(portName);
                // Each SMS is stored at the lowest free index, from 1, as on a SIM.
                List<DecodedShortMessage> messages = Phones[portName];
                int index = 1;
                while (messages.Exists(m => m.Index == index))
                    index++;
                messages.Add(new DecodedShortMessage(index, Storage, new SmsDeliverPdu(originatingAddress, text)));
            }
        }

        /// <summary>Attaches a phone with no messages to the port.</summary>
        public static void AttachPhone(string portName)
        {
            lock (Phones)
            {
                if (!Phones.ContainsKey(portName))
                    Phones.Add(portName, new List<DecodedShortMessage>());
            }
        }

        public void Open()
        {
            bool attached;
            lock (Phones)
                attached = Phones.ContainsKey(_portName ?? string.Empty);
            if (!attached)
            {
                Log(LogLevel.Error, "No phone on port " + _portName);
                throw new System.IO.IOException("The port '" + _portName + "' does not exist.");
            }
            _open = true;
            Log(LogLevel.Info, string.Format("Port {0} opened at {1} baud", _portName, _baudRate));
            PhoneConnected?.Invoke(this, EventArgs.Empty);
        }

        public void Close()
        {
            _open = false;
            Log(LogLevel.Info, "Port " + _portName + " closed");
            PhoneDisconnected?.Invoke(this, EventArgs.Empty);
        }

        public bool IsOpen()
        {
            return _open;
        }

        public MessageStorageInfo GetMessageStorages()
        {
            return new MessageStorageInfo { ReadStorages = new[] { Storage } };
        }

        public DecodedShortMessage[] ReadMessages(PhoneMessageStatus status, string storage)
        {
            lock (Phones)
                return Messages(storage).ToArray();
        }

        public void DeleteMessages(DeleteScope scope, string storage)
        {
            lock (Phones)
                Messages(storage).Clear();
        }

        public void DeleteMessage(int index, string storage)
        {
            lock (Phones)
                Messages(storage).RemoveAll(m => m.Index == index);
        }

        private List<DecodedShortMessage> Messages(string storage)
        {
            if (!_open)
                throw new InvalidOperationException("Port not open.");
            return storage == Storage ? Phones[_portName] : new List<DecodedShortMessage>();
        }

        private void Log(LogLevel level, string text)
        {
            LoglineAdded?.Invoke(this, new LoglineAddedEventArgs(level, text));
        }
    }
}
