// Stand-in for the message-queue COM server (coclass SLMSConnection, CLSID F392FA1B-1348-4AAD-8A0E-F1B0FFE6A893)
// that links the programs with the playout hosts; it can't be had here. Its queues are kept in this
// process, whatever machine a message is sent to. Its licence check (ISLRemoteSecurity) always refuses.
using System;
using System.Collections.Generic;

namespace SLMessageQueue2Lib
{
    public interface ISLMSConnection
    {
        /// <summary>Opens the named queue of this process, creating it when missing; the four numbers are unused here.</summary>
        void CreateQueue(out SLMSErrorCode ErrorCode, out int ResultCode, string Name, int Param1, int Param2, int Param3, int Param4, out object Queue);

        /// <summary>Sends a message that names no queue of origin.</summary>
        void SendMessage(out SLMSErrorCode ErrorCode, out int ResultCode, int MessId, int ReplyTo, string toMachine, string ToQueue, string Subject, string Body);
    }

    public interface ISLRemoteSecurity
    {
        /// <summary>State is nonzero when the host holds a licence for the software id.</summary>
        void CheckSoftwareId(string HostName, uint SoftwareId, out int State);
    }

    public class SLMSConnection : ISLMSConnection, ISLRemoteSecurity
    {
        private static readonly Dictionary<string, SLMSQueue> s_queues = new Dictionary<string, SLMSQueue>(StringComparer.OrdinalIgnoreCase);

        public void CreateQueue(out SLMSErrorCode ErrorCode, out int ResultCode, string Name, int Param1, int Param2, int Param3, int Param4, out object Queue)
        {
            ResultCode = 0;
            Queue = null;
            if (string.IsNullOrEmpty(Name))
            {
                ErrorCode = SLMSErrorCode.mcQueueError;
                return;
            }
            lock (s_queues)
            {
                SLMSQueue queue;
                if (!s_queues.TryGetValue(Name, out queue))
                    s_queues.Add(Name, queue = new SLMSQueue(Name));
                Queue = queue;
            }
            ErrorCode = SLMSErrorCode.mcSuccess;
        }

        public void SendMessage(out SLMSErrorCode ErrorCode, out int ResultCode, int MessId, int ReplyTo, string toMachine, string ToQueue, string Subject, string Body)
        {
            Send(out ErrorCode, out ResultCode, string.Empty, MessId, ReplyTo, ToQueue, Subject, Body);
        }

        /// <summary>The stand-in holds no licences: every check is refused.</summary>
        public void CheckSoftwareId(string HostName, uint SoftwareId, out int State)
        {
            State = 0;
        }

        internal static void Send(out SLMSErrorCode ErrorCode, out int ResultCode, string fromQueue, int MessId, int ReplyTo, string ToQueue, string Subject, string Body)
        {
            ResultCode = 0;
            SLMSQueue queue = null;
            lock (s_queues)
            {
                if (ToQueue != null)
                    s_queues.TryGetValue(ToQueue, out queue);
            }
            if (queue == null)
            {
                ErrorCode = SLMSErrorCode.mcNoQueue;
                return;
            }
            queue.Put(new SLMSQueue.Message(fromQueue, MessId, ReplyTo, Subject, Body));
            ErrorCode = SLMSErrorCode.mcSuccess;
        }
    }

    public class SLMSQueue : ISLMSQueue
    {
        internal sealed class Message
        {
            public readonly string FromQueue, Subject, Body;
            public readonly int MessId, ReplyTo;
            public readonly long Sent = DateTime.Now.ToFileTime();

            public Message(string fromQueue, int messId, int replyTo, string subject, string body)
            {
                FromQueue = fromQueue;
                MessId = messId;
                ReplyTo = replyTo;
                Subject = subject;
                Body = body;
            }
        }

        private readonly Queue<Message> _messages = new Queue<Message>();
        private readonly string _name;

        internal SLMSQueue(string name)
        {
            _name = name;
        }

        internal void Put(Message message)
        {
            lock (_messages)
                _messages.Enqueue(message);
        }

        /// <summary>Count is the number of messages waiting; none is ever lost in the process.</summary>
        public void GetCounts(out int Count, out int Lost)
        {
            lock (_messages)
                Count = _messages.Count;
            Lost = 0;
        }

        /// <summary>Takes the oldest message; mcNoMessage when the queue is empty.</summary>
        public void GetMessage(out SLMSErrorCode ErrorCode, out int ResultCode, out SLMSMessageType MessType, out int MessId, out int ReplyTo,
            out int SentLo, out int SentHi, out string FromMachine, out string FromQueue, out string Subject, out string Body)
        {
            Message m = null;
            lock (_messages)
            {
                if (_messages.Count > 0)
                    m = _messages.Dequeue();
            }
            ResultCode = 0;
            ErrorCode = m != null ? SLMSErrorCode.mcSuccess : SLMSErrorCode.mcNoMessage;
            MessType = m != null ? SLMSMessageType.mtMessage : SLMSMessageType.mtIgnore;
            MessId = m?.MessId ?? 0;
            ReplyTo = m?.ReplyTo ?? 0;
            SentLo = unchecked((int)(m?.Sent ?? 0));
            SentHi = (int)((m?.Sent ?? 0) >> 32);
            FromMachine = m != null ? Environment.MachineName : null;
            FromQueue = m?.FromQueue;
            Subject = m?.Subject;
            Body = m?.Body;
        }

        /// <summary>Sends a message from this queue; the stand-in sends no delivery notice (Notify).</summary>
        public void SendMessage(out SLMSErrorCode ErrorCode, out int ResultCode, int MessId, int ReplyTo, int Notify,
            string toMachine, string ToQueue, string Subject, string Body)
        {
            SLMSConnection.Send(out ErrorCode, out ResultCode, _name, MessId, ReplyTo, ToQueue, Subject, Body);
        }
    }
}
