// Stand-in for clsSKI123Client of the Ski123Client library, the client of the live ski-timing
// server, which can't be had here. The server address names a folder: each race is a file
// <RaceId>.xml in it (the format dsClientRace.Load reads), and the schedule is those races.
// The files are read at each call, so a result a user writes there shows at the next read.
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Ski123Client
{
    public delegate void ScheduleInitializedEventHandler();

    public class clsSKI123Client
    {
        private static readonly int s_pollInterval = 50;

        private readonly string _folder;
        private Timer _timer;

        /// <summary>Raised once, off the caller's thread, when the folder holds a race.</summary>
        public event ScheduleInitializedEventHandler ScheduleInitialized;

        public clsSKI123Client(string address)
        {
            _folder = address;
            _timer = new Timer(WaitForSchedule, null, s_pollInterval, s_pollInterval);
        }

        private string[] RaceFiles()
        {
            if (!Directory.Exists(_folder))
                return new string[0];
            return Directory.GetFiles(_folder, "*.xml").OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        private void WaitForSchedule(object state)
        {
            if (RaceFiles().Length == 0)
                return;
            Timer timer = Interlocked.Exchange(ref _timer, null);
            if (timer == null)
                return;
            timer.Dispose();
            ScheduleInitialized?.Invoke();
        }

        public dsClientGeneral GeneralData()
        {
            dsClientGeneral general = new dsClientGeneral();
            foreach (string file in RaceFiles())
                general.Races.AddRacesRow(Path.GetFileNameWithoutExtension(file));
            return general;
        }

        public dsClientRace RaceData(string raceId)
        {
            string file = Path.Combine(_folder, raceId + ".xml");
            if (!File.Exists(file))
                throw new ArgumentException("Unknown race " + raceId);
            return dsClientRace.Load(file);
        }

        /// <summary>Disconnects from the server.</summary>
        public void Showdown()
        {
            Interlocked.Exchange(ref _timer, null)?.Dispose();
        }
    }
}
