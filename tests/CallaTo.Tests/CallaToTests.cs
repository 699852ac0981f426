/*
 * Checks the on-air communicator and its settings manager over SLMessageQueue2 queues. Each
 * communicator test creates the queue named FDOnAir plus the on-air number, plays the on-air side
 * on it, and pumps the current thread's WPF dispatcher while it waits, because the communicator
 * reports its state there. The settings test checks duplicate rejection and an XML save and load
 * round trip.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using System.Xml;
using LanvaRex;
using SLMessageQueue2Lib;
using Xunit;

namespace CallaTo.Tests
{
    // Mono's Dispatcher.Invoke is not implemented, so the ErrorStateStr and ConnectionStatus
    // getters fall back to their defaults there; the tests read the properties that the views bind.
    public class OnAirCommunicatorTests
    {
        // The communicator raises its state on the dispatcher of the thread that made it.
        private static bool PumpUntil(Func<bool> done)
        {
            // Waits at most 10 s and returns false on timeout, so the caller's Assert.True fails.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done())
            {
                if (DateTime.Now > end)
                    return false;
                // The frame ends when a Background-priority item runs, so every queued item of
                // higher priority, the communicator's included, runs first.
                DispatcherFrame frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
                Thread.Sleep(20);
            }
            return true;
        }

        private static OnAirCommunicator Start(string onAirNumber)
        {
            // The queue name comes from OnAirNumber: "7" means FDOnAir7, as the queue names in the
            // other tests show.
            OnAirSettings settings = new OnAirSettings(1) { Alias = "Studio", HostName = "localhost", OnAirNumber = onAirNumber };
            // The program's UI thread has its dispatcher before any communicator; Mono binds a
            // DependencyObject only to a dispatcher that already exists.
            Dispatcher ui = Dispatcher.CurrentDispatcher;
            OnAirCommunicator comm = new OnAirCommunicator();
            // initialize has to succeed before run; the request is queued between the two.
            Assert.True(comm.initialize(settings));
            // The request each button queues on a new communicator (OnAirButtonCtrl.Initialize).
            comm.addRequest("Setting.MirrorListen\nSetting.MirrorListenDisable\nShedule.Pause");
            Assert.True(comm.run());
            return comm;
        }

        private static bool Receive(ISLMSQueue queue, string subject, out string body, out string fromQueue)
        {
            string b = null, from = null;
            // Each round reads every waiting message and drops those with other subjects. b and
            // from are overwritten by each read, so on success they hold the matching message.
            bool got = PumpUntil(() =>
            {
                int count, lost;
                queue.GetCounts(out count, out lost);
                for (int i = 0; i < count; i++)
                {
                    SLMSErrorCode error; SLMSMessageType type; int result, id, replyTo, lo, hi; string machine, s;
                    queue.GetMessage(out error, out result, out type, out id, out replyTo, out lo, out hi, out machine, out from, out s, out b);
                    if (s == subject)
                        return true;
                }
                return false;
            });
            body = b;
            fromQueue = from;
            return got;
        }

        [Fact]
        public void QueriesOnAirTakesItsAnswerAndSendsCommands()
        {
            SLMSErrorCode error; int result; object q;
            // The test creates the FDOnAir7 queue itself and plays the on-air side on it.
            new SLMSConnection().CreateQueue(out error, out result, "FDOnAir7", 0, 0, 0, 0, out q);
            ISLMSQueue onAir = (ISLMSQueue)q;
            OnAirCommunicator comm = Start("7");
            try
            {
                string body, from;
                Assert.True(Receive(onAir, "OnAir1.MirrorQuery", out body, out from));
                Assert.Equal("Setting.MirrorListen\nSetting.MirrorListenDisable\nShedule.Pause", body);

                string answer = "Setting.MirrorListen 1\nSetting.MirrorListenDisable 1\n";
                // The answer goes to the queue the query came from, with both mirror settings set
                // to 1.
                onAir.SendMessage(out error, out result, 0, 0, 0, "localhost", from, "OnAir1.MirrorAnswer", answer);
                Assert.True(PumpUntil(() => (OnAirCommunicator.enum_ConnectionStatus)comm.GetValue(OnAirCommunicator.ConnectionStatusProperty) == OnAirCommunicator.enum_ConnectionStatus.Ok));
                // The reader hands the answer on with Dispatcher.BeginInvoke(Delegate, object[]),
                // which Mono does not implement; its handler is called here as the dispatcher would.
                comm.onFromOnAirCmd(answer);
                // After the answer with both settings at 1, the communicator reports itself
                // read-only.
                Assert.True(comm.IsReadOnly);

                comm.sendMessage("Shedule.Start");
                // Commands go out with the subject OnAir1.Mirror, and the body is the command text
                // unchanged.
                Assert.True(Receive(onAir, "OnAir1.Mirror", out body, out from));
                Assert.Equal("Shedule.Start", body);
            }
            finally
            {
                // stop in finally ends the communicator even when an assert fails.
                comm.stop();
            }
        }

        [Fact]
        public void CommunicatorLoadedFromConfigurationQueriesFromItsOwnQueue()
        {
            SLMSErrorCode error; int result; object q;
            new SLMSConnection().CreateQueue(out error, out result, "FDOnAir8", 0, 0, 0, 0, out q);
            ISLMSQueue onAir = (ISLMSQueue)q;
            XmlDocument doc = new XmlDocument();
            // The configuration is an OnAir element with one OnAirInfo child that gives the same
            // settings Start uses, but on-air number 8.
            XmlElement element = doc.CreateElement("OnAir");
            XmlElement info = doc.CreateElement("OnAirInfo");
            info.SetAttribute("Id", "1");
            info.SetAttribute("Alias", "Studio");
            info.SetAttribute("HostName", "localhost");
            info.SetAttribute("OnAirNumber", "8");
            element.AppendChild(info);
            Dispatcher ui = Dispatcher.CurrentDispatcher;
            OnAirCommunicator comm = new OnAirCommunicator();
            Assert.True(comm.Load(element));
            comm.addRequest("Setting.MirrorListen\nSetting.MirrorListenDisable\nShedule.Pause");
            Assert.True(comm.run());
            try
            {
                string body, from;
                Assert.True(Receive(onAir, "OnAir1.MirrorQuery", out body, out from));
                // The query's sender is the communicator's own queue, the one the answer would go
                // back to.
                Assert.Equal(comm.OnAirSettings.QueueName, from);
            }
            finally
            {
                comm.stop();
            }
        }

        [Fact]
        public void MissingOnAirQueueIsReported()
        {
            // No FDOnAir99 queue is created, so the communicator reports that error text and its
            // status stays Pending.
            OnAirCommunicator comm = Start("99");
            try
            {
                Assert.True(PumpUntil(() => (string)comm.GetValue(OnAirCommunicator.ErrorStateStrProperty) == "Queue FDOnAir99 does not exist."));
                Assert.Equal(OnAirCommunicator.enum_ConnectionStatus.Pending, comm.GetValue(OnAirCommunicator.ConnectionStatusProperty));
            }
            finally
            {
                comm.stop();
            }
        }
    }

    public class OnAirSettingsMgrTests
    {
        [Fact]
        public void RejectsDuplicatesAndReloadsFromConfiguration()
        {
            OnAirSettingsMgr mgr = new OnAirSettingsMgr();
            OnAirSettings a, b;
            mgr.AddOnAir("A", "host1", "1", out a);
            // Same alias, other host: rejected with a null result.
            mgr.AddOnAir("A", "host2", "1", out b);
            Assert.Null(b);
            // New alias on an existing host with an existing number: also rejected. Only alias B
            // with number 2 is taken.
            mgr.AddOnAir("B", "host1", "1", out b);
            Assert.Null(b);
            mgr.AddOnAir("B", "host1", "2", out b);
            Assert.NotNull(b);

            XmlDocument doc = new XmlDocument();
            XmlElement element = doc.CreateElement("OnAirSettings");
            // Save writes every setting into the element; the new manager then loads from that
            // same element.
            mgr.Save(element, doc);

            OnAirSettingsMgr loaded = new OnAirSettingsMgr();
            loaded.Load(element);
            OnAirSettings s;
            loaded.GetOnAirById(b.Id, out s);
            Assert.Equal("B", s.Alias);
            Assert.Equal("host1", s.HostName);
            Assert.Equal("FDOnAir2", s.OnAirQueueName);
            loaded.AddOnAir("C", "host3", "1", out s);
            // After loading, new ids continue from the loaded ones: C gets b's Id plus one.
            Assert.Equal(b.Id + 1, s.Id);
        }
    }
}
