/*
 * Runs a static scheduler over the shared TaskQueue. Start creates a timer that fires at once and
 * then every Interval milliseconds. Each tick starts waiting tasks in queue order until MaxCount
 * tasks are running. Stop disposes the timer so that Start can create a new one.
 */
using Sylevex.Plugin.Contract;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Sylevex.Plugin.VideoClipPlugin
{
    internal class ClipTaskManager
    {
        public static ConcurrentQueue<ClipTask> TaskQueue { get; } = new ConcurrentQueue<ClipTask>();

        /// <summary>
        /// Caps how many tasks may run at once; each timer tick rechecks it.
        /// </summary>
        public static int MaxCount { get; set; } = 5;

        private static Timer timer { get; set; } = null;

        /// <summary>
        /// Read only when the timer is created, so a change takes effect after Stop and Start.
        /// </summary>
        public static int Interval { get; set; } = 2000;
        public static bool IsStart => timer != null;

        public static void Start()
        {
            // A second Start while running does nothing, so no second timer appears.
            if (timer == null)
                timer = new Timer(timerCallback, null, 0, Interval);
        }

        public static void Stop()
        {
            timer?.Dispose();
            timer = null;
        }

        private static void timerCallback(object state)
        {
            // Counts tasks already running: those marked Executing, plus any other non-waiting,
            // non-cancelled task whose Task has not completed.
            int count = TaskQueue.Count(p => p.ClipTaskStatus == ClipTaskStatus.Executing || (p.ClipTaskStatus != ClipTaskStatus.Waiting && p.ClipTaskStatus != ClipTaskStatus.Cancel && !p.Task.IsCompleted));
            // The ConcurrentQueue enumerator works on a snapshot, so tasks enqueued during the
            // tick wait for the next one.
            foreach (var task in TaskQueue)
            {
                if (count >= MaxCount)
                    return;
                if (task.ClipTaskStatus == ClipTaskStatus.Waiting)
                {
                    task.ClipTaskStatus = ClipTaskStatus.Executing;
                    // Task.Start needs a task that was created but never started; otherwise it
                    // throws. The status is set to Executing before the start, so the next count
                    // includes this task.
                    task.Task.Start();
                    count++;
                }
            }
        }
    }
}
