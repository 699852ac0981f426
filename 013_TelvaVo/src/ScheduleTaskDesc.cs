/*
 * Plain data holder for one scheduled graph task: graph name, daily flag, start and stop times,
 * and a get-only list of SLGTaskTimeDesc entries that callers fill.
 */
namespace TelvaVo
{
    using System;
    using System.Collections.Generic;
    using SLGraphClient;

    public class ScheduleTaskDesc
    {

        public string GraphName { get; set; } = "";

        public bool Daily { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime StopTime { get; set; }

        public List<SLGTaskTimeDesc> TaskTimeDescs { get; } = new List<SLGTaskTimeDesc>();

    }
}
