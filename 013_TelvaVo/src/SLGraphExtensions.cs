/*
 * Extension methods that turn the SLGraphClient object model's enumerator-returning calls into
 * IEnumerable<T> sequences, so callers can use foreach and LINQ on them. Each extension method
 * only wraps its source object in a small class, and the source is asked for a fresh enumerator
 * every time the sequence is enumerated. The graph, program and task wrappers hand back the
 * source's generic enumerator as it is. The other five wrappers get a non-generic enumerator
 * through their explicit IEnumerable.GetEnumerator, reset it, and yield only the non-null items of
 * the expected type.
 */
using SLG=SLGraphClient;
using x=System.Collections;

namespace TelvaVo
{
    public static class SLGraphExtensions
    {
        /// <summary>
        /// Nothing is read from the server here. Each foreach over the result calls
        /// GetGraphsEnumerator again, so enumerating twice queries the server twice instead of
        /// replaying a stored list.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<SLG.SLGGraph> EnumerateGraphs(this SLG.SLGServer from)
        {
            return new GraphEnumerable(from);
        }
        
        public static System.Collections.Generic.IEnumerable<SLG.SLGProgram> EnumeratePrograms(this SLG.SLGGraph from)
        {
            return new ProgramsEnumerable(from);
        }
        
        public static System.Collections.Generic.IEnumerable<SLG.SLGScheduleTask> EnumerateTasks(this SLG.SLGSchedule from)
        {
            return new SheduleTaskEnumerable(from);
        }
        
        /// <summary>
        /// This overload takes a server and yields device types. The overload taking a graph yields
        /// the graph's input device objects.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<SLG.SLGDeviceType> EnumerateInputDevices(this SLG.SLGServer from)
        {
            return new InputDeviceTypesEnumerable(from);
        }
        
        public static System.Collections.Generic.IEnumerable<SLG.SLGDeviceType> EnumerateOutputDevices(this SLG.SLGServer from)
        {
            return new OutputDeviceTypesEnumerable(from);
        }

        /// <summary>
        /// Enumeration goes through ServerEnumerable, which throws a COMException when the
        /// scheduler reports failure. Because its generic enumerator is an iterator, the exception
        /// comes on the first MoveNext, not when this method returns.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<SLG.SLGServer> EnumerateServers(this SLG.SLGScheduler _this)
        {
            return new ServerEnumerable(_this);
        }

        public static System.Collections.Generic.IEnumerable<SLG.SLGInputDevice>
            EnumerateInputDevices(this SLG.SLGGraph from)
        {
            return new InputDeviceEnumerable(from);
        }

        public static System.Collections.Generic.IEnumerable<SLG.SLGOutputDevice>
            EnumerateOutputDevices(this SLG.SLGGraph from)
        {
            return new OutputDeviceEnumerable(from);
        }

        class GraphEnumerable
            : System.Collections.Generic.IEnumerable<SLG.SLGGraph>
        {
            public GraphEnumerable(SLG.SLGServer from)
            {
                From = from;
            }

            public SLG.SLGServer From { get; }

            public System.Collections.Generic.IEnumerator<SLG.SLGGraph> GetEnumerator()
            {
                // The source's typed enumerator is passed through with no filtering, so any null
                // elements it produces reach the caller.
                return From.GetGraphsEnumerator();
            }

            x.IEnumerator x.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        class ProgramsEnumerable
            : System.Collections.Generic.IEnumerable<SLG.SLGProgram>
        {
            public ProgramsEnumerable(SLG.SLGGraph from)
            {
                From = from;
            }

            public SLG.SLGGraph From { get; }

            public System.Collections.Generic.IEnumerator<SLG.SLGProgram> GetEnumerator()
            {
                return From.GetProgramsEnumerator();
            }

            x.IEnumerator x.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        class SheduleTaskEnumerable
            : System.Collections.Generic.IEnumerable<SLG.SLGScheduleTask>
        {
            public SheduleTaskEnumerable(SLG.SLGSchedule from)
            {
                From = from;
            }

            public SLG.SLGSchedule From { get; }

            public System.Collections.Generic.IEnumerator<SLG.SLGScheduleTask> GetEnumerator()
            {
                return From.GetTaskEnumerator();
            }

            x.IEnumerator x.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        class InputDeviceTypesEnumerable
            : System.Collections.Generic.IEnumerable<SLG.SLGDeviceType>
        {
            public InputDeviceTypesEnumerable(SLG.SLGServer from)
            {
                From = from;
            }

            public SLG.SLGServer From { get; }

            public System.Collections.Generic.IEnumerator<SLG.SLGDeviceType> GetEnumerator()
            {
                // The cast is needed to reach the explicit non-generic implementation below. An
                // unqualified GetEnumerator() call would resolve to this generic method and call
                // itself.
                var e = ((x.IEnumerable)this).GetEnumerator();
                // Reset runs once, before the first MoveNext, so the walk starts at the beginning
                // of the source enumerator.
                e.Reset();
                // Null items and items of any other type are skipped without notice, so the
                // sequence can be shorter than the source. A source with no matching items gives
                // an empty sequence.
                while (e.MoveNext())
                    if (e.Current != null && e.Current is SLG.SLGDeviceType)
                    yield return e.Current as SLG.SLGDeviceType;
            }

            x.IEnumerator x.IEnumerable.GetEnumerator()
            {
                // This returns the server's untyped input-device enumerator, which the generic
                // method above filters down to SLGDeviceType.
                return From.GetInputDevicesEnumenator();
            }
        }

        class OutputDeviceTypesEnumerable
            : System.Collections.Generic.IEnumerable<SLG.SLGDeviceType>
        {
            public OutputDeviceTypesEnumerable(SLGraphClient.SLGServer from) {
                From = from;
            }

            public SLG.SLGServer From { get; }

            public System.Collections.Generic.IEnumerator<SLG.SLGDeviceType> GetEnumerator()
            {
                // This uses the same filtering walk as the input device types, over the server's
                // output-device enumerator from the explicit method below.
                var e = ((x.IEnumerable)this).GetEnumerator();
                e.Reset();
                while (e.MoveNext())
                    if (e.Current != null && e.Current is SLG.SLGDeviceType)
                    yield return e.Current as SLG.SLGDeviceType;
            }

            x.IEnumerator x.IEnumerable.GetEnumerator()
            {
                return From.GetOutputDevicesEnumenator();
            }
        }

        class ServerEnumerable
            :
         System.Collections.Generic.IEnumerable<SLG.SLGServer>
         {
            public ServerEnumerable(SLG.SLGScheduler scheduler)
            {
                Scheduler = scheduler;
            }

            public SLG.SLGScheduler Scheduler { get; }

            public System.Collections.Generic.IEnumerator<SLG.SLGServer> GetEnumerator()
            {
                // The servers are walked the same way. The explicit method below supplies the
                // enumerator, or throws before any item is yielded.
                var e = ((x.IEnumerable)this).GetEnumerator();
                e.Reset();
                while (e.MoveNext())
                    if (e.Current != null && e.Current is SLG.SLGServer)
                    yield return e.Current as SLG.SLGServer;
            }

            x.IEnumerator x.IEnumerable.GetEnumerator()
            {
                // The call reports success as a zero status and passes the enumerator through an
                // out parameter. Any nonzero hr, such as a negative HRESULT, becomes a
                // COMException whose ErrorCode carries that value, so an enumerator is returned
                // only when hr is 0.
                var hr = Scheduler.GetServersEnumerator(out var enumerator);
                if (hr != 0)
                    throw new System.Runtime.InteropServices.COMException("GetServersEnumerator failed", hr);
                return enumerator;
            }
        }

        class InputDeviceEnumerable
            : System.Collections.Generic.IEnumerable<SLG.SLGInputDevice>
        {
            public InputDeviceEnumerable(SLG.SLGGraph from)
            {
                From = from;
            }

            public SLG.SLGGraph From { get; }

            public System.Collections.Generic.IEnumerator<SLG.SLGInputDevice> GetEnumerator()
            {
                // This filters the graph's untyped input-device enumerator down to SLGInputDevice
                // items.
                var e = ((x.IEnumerable)this).GetEnumerator();
                e.Reset();
                while (e.MoveNext())
                    if (e.Current != null && e.Current is SLG.SLGInputDevice)
                    yield return e.Current as SLG.SLGInputDevice;
            }

            x.IEnumerator x.IEnumerable.GetEnumerator()
            {
                return From.GetInputDevicesEnumerator();
            }
        }

        class OutputDeviceEnumerable
            : System.Collections.Generic.IEnumerable<SLG.SLGOutputDevice>
        {
            public OutputDeviceEnumerable(SLG.SLGGraph from)
            {
                From = from;
            }

            public SLG.SLGGraph From { get; }

            public System.Collections.Generic.IEnumerator<SLG.SLGOutputDevice> GetEnumerator()
            {
                // This filters the graph's untyped output-device enumerator down to
                // SLGOutputDevice items.
                var e = ((x.IEnumerable)this).GetEnumerator();
                e.Reset();
                while (e.MoveNext())
                    if (e.Current != null && e.Current is SLG.SLGOutputDevice)
                    yield return e.Current as SLG.SLGOutputDevice;
            }

            x.IEnumerator x.IEnumerable.GetEnumerator()
            {
                // The graph supplies this enumerator, and each call asks the graph for a new one.
                return From.GetOutputDevicesEnumerator();
            }
        }
    }
}
