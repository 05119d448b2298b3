/*
 * QueueProbe subclasses BaseOptController so a test can see the queue that SendCommand builds.
 * Each test queues commands with type 0, then one with type 2 or type 1, and only after that sets
 * Look. ProcessCmdCallback therefore ignores every call until the queue is complete, then takes
 * one snapshot of it. Seen waits up to 5 s for that snapshot, and Release is called before the
 * assertion.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorviZa.Controller;
using Xunit;

namespace LorviZa.Tests.Controllers
{
    /// <summary>
    /// Projector sub-controllers queue their commands: type 2 replaces a queued command of the
    /// same kind and code, type 1 drops everything queued before.
    /// </summary>
    public class BaseOptControllerTests
    {
        private sealed class QueueProbe : BaseOptController
        {
            /// <summary>
            /// TrySetResult keeps only the first snapshot and ignores later callbacks.
            /// </summary>
            private readonly TaskCompletionSource<List<TaskData>> _seen = new TaskCompletionSource<List<TaskData>>();
            /// <summary>
            /// Marked volatile so a callback running on another thread sees the flag that the test
            /// thread sets.
            /// </summary>
            public volatile bool Look;

            public void Send(TaskData data, int type) => SendCommand(data, type);

            /// <summary>
            /// Returns null on a timeout, and the caller's Select then throws.
            /// </summary>
            public List<TaskData> Seen() => _seen.Task.Wait(5000) ? _seen.Task.Result : null;

            protected override void ProcessCmdCallback(Queue<TaskData> cmdQueue)
            {
                if (!Look)
                {
                    return;
                }
                // The queue is copied under its own lock, so the snapshot is a single consistent
                // state.
                lock (cmdQueue)
                {
                    _seen.TrySetResult(cmdQueue.ToList());
                }
            }
        }

        /// <summary>
        /// The command string is the kind plus the code, for example "Light" and 1 give "Light1",
        /// so the asserts can compare plain strings.
        /// </summary>
        private static BaseOptController.TaskData Cmd(string type, uint code) => new BaseOptController.TaskData { controlType = "Probe", commondType = type, commondCode = code, command = type + code };

        [Fact]
        public void Type2ReplacesTheQueuedSameCommand()
        {
            var probe = new QueueProbe();
            probe.Send(Cmd("Light", 1), 0);
            probe.Send(Cmd("Mode", 1), 0);
            probe.Send(Cmd("Light", 2), 0);
            // The queue holds Light1, Mode1, Light2. A type-2 Light1 removes the queued Light1 and
            // goes to the end, giving Mode1, Light2, Light1.
            probe.Send(Cmd("Light", 1), 2);
            probe.Look = true;

            var queued = probe.Seen().Select(t => (string)t.command).ToList();
            probe.Release();

            Assert.Equal(new[] { "Mode1", "Light2", "Light1" }, queued);
        }

        [Fact]
        public void Type1ClearsTheQueueFirst()
        {
            var probe = new QueueProbe();
            probe.Send(Cmd("Light", 1), 0);
            probe.Send(Cmd("Mode", 1), 0);
            // The type-1 Mode3 drops the queued Light1 and Mode1, leaving only itself.
            probe.Send(Cmd("Mode", 3), 1);
            probe.Look = true;

            var queued = probe.Seen().Select(t => (string)t.command).ToList();
            probe.Release();

            Assert.Equal(new[] { "Mode3" }, queued);
        }
    }
}
