// Stand-in for the TorlaVex SDK's TaskQueue: runs queued actions on a bounded set of worker threads.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace TorlaVex.Tool.Utils
{
    /// <summary>
    /// Actions run in the order they were added, on at most MaxThreadCount threads at once. A
    /// worker with nothing left to do ends unless MinThreadCount workers would remain. Monitor is
    /// raised (on a worker or the caller's thread) whenever the number of waiting actions or
    /// running threads changes.
    /// </summary>
    public class TaskQueue
    {
        private readonly object _sync = new object();
        private readonly Queue<Action<object>> _tasks = new Queue<Action<object>>();
        private int _threadCount;
        private int _idleCount;

        public int MaxThreadCount { get; set; } = 1;
        public int MinThreadCount { get; set; }

        /// <summary>Actions waiting for a thread.</summary>
        public int CurrentTaskCount
        {
            get { lock (_sync) { return _tasks.Count; } }
        }

        /// <summary>Worker threads that are alive.</summary>
        public int CurrentThreadCount
        {
            get { lock (_sync) { return _threadCount; } }
        }

        public event EventHandler Monitor;

        /// <summary>
        /// Queues action; it is called with the queue on a worker thread.
        /// </summary>
        public void Add(Action<object> action)
        {
            bool startThread = false;
            lock (_sync)
            {
                _tasks.Enqueue(action);
                if (_idleCount > 0)
                {
                    System.Threading.Monitor.Pulse(_sync);
                }
                else if (_threadCount < Math.Max(1, MaxThreadCount))
                {
                    _threadCount++;
                    startThread = true;
                }
            }
            if (startThread)
            {
                new Thread(Work) { IsBackground = true, Name = "TaskQueue" }.Start();
            }
            OnMonitor();
        }

        /// <summary>
        /// Drops the actions still waiting; running ones finish.
        /// </summary>
        public void Clear()
        {
            lock (_sync)
            {
                _tasks.Clear();
            }
            OnMonitor();
        }

        private void Work()
        {
            while (true)
            {
                Action<object> task;
                lock (_sync)
                {
                    while (_tasks.Count == 0)
                    {
                        if (_threadCount > MinThreadCount)
                        {
                            _threadCount--;
                            break;
                        }
                        _idleCount++;
                        System.Threading.Monitor.Wait(_sync);
                        _idleCount--;
                    }
                    if (_tasks.Count == 0)
                    {
                        break;
                    }
                    task = _tasks.Dequeue();
                }
                OnMonitor();
                try
                {
                    task(this);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("TaskQueue: " + e);
                }
                OnMonitor();
            }
            OnMonitor();
        }

        private void OnMonitor()
        {
            Monitor?.Invoke(this, EventArgs.Empty);
        }
    }
}
