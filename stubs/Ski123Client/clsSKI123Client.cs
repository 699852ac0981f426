// Stand-in for clsSKI123Client of the Ski123Client library, the client of the live ski-timing
// server. There is no timing server here: a server address answers with the schedule and race
// data that were published for it (by a test or a demo) through Publish.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Ski123Client
{
    public delegate void ScheduleInitializedEventHandler();

    public class clsSKI123Client
    {
        private class ServerData
        {
            public dsClientGeneral General;
            public Dictionary<string, dsClientRace> Races = new Dictionary<string, dsClientRace>();
        }

        private static readonly Dictionary<string, ServerData> s_servers = new Dictionary<string, ServerData>();
        private static readonly int s_pollInterval = 50;

        private readonly string _address;
        private Timer _timer;

        /// <summary>Raised once, off the caller's thread, when the server's schedule has arrived.</summary>
        public event ScheduleInitializedEventHandler ScheduleInitialized;

        /// <summary>The timing server at the address now holds this schedule and these races.</summary>
        public static void Publish(string address, dsClientGeneral general, params dsClientRace[] races)
        {
            ServerData data = new ServerData { General = general };
            foreach (dsClientRace race in races)
                data.Races[race.RaceId] = race;
            lock (s_servers)
                s_servers[address] = data;
        }

        public static void Withdraw(string address)
        {
            lock (s_servers)
                s_servers.Remove(address);
        }

        public clsSKI123Client(string address)
        {
            _address = address;
            _timer = new Timer(WaitForSchedule, null, s_pollInterval, s_pollInterval);
        }

        private void WaitForSchedule(object state)
        {
            if (Server() == null)
                return;
            Timer timer = Interlocked.Exchange(ref _timer, null);
            if (timer == null)
                return;
            timer.Dispose();
            ScheduleInitialized?.Invoke();
        }

        private ServerData Server()
        {
            lock (s_servers)
            {
                ServerData data;
                s_servers.TryGetValue(_address, out data);
                return data;
            }
        }

        public dsClientGeneral GeneralData()
        {
            ServerData data = Server();
            if (data == null)
                throw new InvalidOperationException("No schedule from " + _address);
            return data.General;
        }

        public dsClientRace RaceData(string raceId)
        {
            ServerData data = Server();
            dsClientRace race = null;
            if (data == null || !data.Races.TryGetValue(raceId, out race))
                throw new ArgumentException("Unknown race " + raceId);
            return race;
        }

        /// <summary>Disconnects from the server.</summary>
        public void Showdown()
        {
            Interlocked.Exchange(ref _timer, null)?.Dispose();
        }
    }
}
