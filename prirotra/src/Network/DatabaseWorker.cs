/*
 * Each request is chained onto the previous task under a lock, so requests run in order on the
 * thread pool; each outcome becomes a closure in a concurrent queue that Update drains on its
 * caller's thread.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using prirotra.Tools;

namespace prirotra.Network
{
    /// <summary>
    /// Runs queued GET requests one after another off the game thread. Answers go to OnResult and
    /// failures to OnLog, both during Update.
    /// </summary>
    public class DatabaseWorker
    {
        public const int TimeoutMs = 5000;

        readonly object sync = new object();
        readonly ConcurrentQueue<Action> done = new ConcurrentQueue<Action>();
        Task last = Task.CompletedTask;

        public StringEvent OnLog { get; set; }
        public StringEvent OnResult { get; set; }

        public void QueRequest(string request)
        {
            // Without the lock, two callers could chain onto the same task and run their requests
            // at once.
            lock (sync)
                last = last.ContinueWith(t => run(request), TaskScheduler.Default);
        }

        void run(string request)
        {
            try
            {
                var answer = Net.GetWebResponse(request, TimeoutMs);
                // OnResult is read when the action runs, so handlers added after queuing still
                // hear it.
                done.Enqueue(() => OnResult?.Invoke(answer));
            }
            catch (Exception e)
            {
                done.Enqueue(() => OnLog?.Invoke($"Request failed: {request}: {e.Message}"));
            }
        }

        public void Update()
        {
            while (done.TryDequeue(out var action))
                action();
        }
    }
}
