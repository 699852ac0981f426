// Stand-in for the GsmComm library's message and log types, with the members the SMS-voting code uses.
using System;
using GsmComm.PduConverter;

namespace GsmComm.GsmCommunication
{
    public enum LogLevel { Error, Warning, Info, Verbose }

    public enum DeleteScope { Read, ReadAndSent, ReadSentAndUnsent, All }

    public enum PhoneMessageStatus { ReceivedUnread, ReceivedRead, StoredUnsent, StoredSent, All }

    public class LoglineAddedEventArgs : EventArgs
    {
        public LoglineAddedEventArgs(LogLevel level, string text)
        {
            Level = level;
            Text = text;
        }

        public LogLevel Level { get; private set; }
        public string Text { get; private set; }
    }

    public class MessageStorageInfo
    {
        public string[] ReadStorages { get; set; }
    }

    public class DecodedShortMessage
    {
        public DecodedShortMessage(int index, string storage, SmsPdu data)
        {
            Index = index;
            Storage = storage;
            Data = data;
        }

        public int Index { get; private set; }
        public string Storage { get; private set; }
        public SmsPdu Data { get; private set; }
    }
}

namespace GsmComm.PduConverter
{
    public abstract class SmsPdu
    {
        public string UserDataText { get; protected set; }
    }

    public class SmsDeliverPdu : SmsPdu
    {
        public SmsDeliverPdu(string originatingAddress, string userDataText)
        {
            OriginatingAddress = originatingAddress;
            UserDataText = userDataText;
        }

        public string OriginatingAddress { get; private set; }
    }
}
