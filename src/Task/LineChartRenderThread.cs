/*
 * Runs chart render commands on one background worker shared by every instance, since the queue,
 * item list, thread, flags and events are all static; only EnableAutoStart belongs to an instance.
 * Enqueue adds a RenderCommand and starts the worker when needed, and Run drains the queue,
 * merging adjacent commands of the same kind and source and calling the matching IRenderItem
 * methods. When the queue is empty the worker sleeps with a growing delay and leaves after a long
 * idle period or when no items are registered. On leaving it raises End, clears its state under
 * pThreadRoot and restarts itself if commands arrived meanwhile.
 */
namespace PELBEZA.Controls.LineChart.Task
{
    using PELBEZA.Controls.LineChart;
    using System;
    using System.Threading;
    using System.Windows;

    internal class LineChartRenderThread
    {
        /// <summary>
        /// Sleep between empty-queue checks starts here and drops back to it after every batch of
        /// commands.
        /// </summary>
        private const int Minimum_SleepTime = 50;
        /// <summary>
        /// The sleep grows by 10 ms per empty check, so from 50 it reaches 300 after 25 empty
        /// checks, about 4250 ms of sleeping in total.
        /// </summary>
        private const int Maximum_SleepTime = 300;
        /// <summary>
        /// The worker leaves once idleWatch reports this many milliseconds; the watch is reset only
        /// after a batch of commands.
        /// </summary>
        private const double Maximum_Idle_Time = 1500.0;
        private static readonly object pThreadRoot = new object();
        private static LineChartRenderThread.TaskError pLastTaskError = null;
        /// <summary>
        /// Checked only at the top of the worker loop, so a stop takes effect after the batch in
        /// progress has drained.
        /// </summary>
        private static bool doStop = false;
        private static bool isRunning = false;
        /// <summary>
        /// The one per-instance setting; the instance handed to Run decides whether the worker
        /// restarts itself in its finally block.
        /// </summary>
        private volatile bool pEnableAutoStart = true;
        /// <summary>
        /// Set from Start until the worker's finally block; Start creates a thread only while this
        /// is null.
        /// </summary>
        private static Thread pThread = null;
        private static readonly RenderCommandThreadQueue CommandQueue = new RenderCommandThreadQueue();
        /// <summary>
        /// The worker reads only the count: with no items registered, it exits once its sleep
        /// reaches the cap.
        /// </summary>
        private static readonly ThreadList<IRenderItem> RegisteredRenderItems = new ThreadList<IRenderItem>();

        /// <summary>
        /// Handlers added through any instance land in these static events and fire for the one
        /// shared worker.
        /// </summary>
        private static event EventHandler ehBegin;

        private static event EventHandler ehEnd;

        private static event EventHandler ehError;

        public event EventHandler Begin
        {
            add
            {
                ehBegin += value;
            }
            remove
            {
                ehBegin -= value;
            }
        }

        public event EventHandler End
        {
            add
            {
                ehEnd += value;
            }
            remove
            {
                ehEnd -= value;
            }
        }

        public event EventHandler Error
        {
            add
            {
                ehError += value;
            }
            remove
            {
                ehError -= value;
            }
        }

        public LineChartRenderThread()
        {
        }

        /// <summary>
        /// Queues the command and starts the worker when auto-start is on and none is running.
        /// Start does nothing while a thread object exists. The check holds pThreadRoot, which the
        /// leaving worker holds while it clears its state and looks at the queue once more.
        /// </summary>
        public void Enqueue(RenderCommand command)
        {
            CommandQueue.Enqueue(command);
            lock (pThreadRoot)
            {
                // isRunning becomes true only inside Run, so an Enqueue right after Start may call
                // Start again; pThread being set keeps that from creating a second thread.
                if (this.EnableAutoStart && !this.IsRunning)
                {
                    this.Start();
                }
            }
        }

        /// <summary>
        /// The worker loop and StopThread use the doStop field directly rather than these locked
        /// accessors.
        /// </summary>
        protected bool DoStop
        {
            get
            {
                bool flag;
                Monitor.Enter(pThreadRoot);
                try
                {
                    flag = doStop;
                }
                finally
                {
                    Monitor.Exit(pThreadRoot);
                }
                return flag;
            }
            set
            {
                Monitor.Enter(pThreadRoot);
                try
                {
                    doStop = value;
                }
                finally
                {
                    Monitor.Exit(pThreadRoot);
                }
            }
        }

        /// <summary>
        /// Set true when Run begins and false under pThreadRoot in its finally block.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return isRunning;
            }
        }

        public TaskError LastTaskError
        {
            get
            {
                TaskError error;
                Monitor.Enter(pThreadRoot);
                try
                {
                    error = pLastTaskError;
                }
                finally
                {
                    Monitor.Exit(pThreadRoot);
                }
                return error;
            }
            private set
            {
                Monitor.Enter(pThreadRoot);
                try
                {
                    pLastTaskError = value;
                }
                finally
                {
                    Monitor.Exit(pThreadRoot);
                }
            }
        }

        public bool EnableAutoStart
        {
            get
            {
                return this.pEnableAutoStart;
            }
            set
            {
                this.pEnableAutoStart = value;
            }
        }

        /// <summary>
        /// Raised on the worker thread with a null sender, so handlers run on that thread.
        /// </summary>
        protected static void OnBegin(object sender, EventArgs args)
        {
            if (ehBegin != null)
            {
                ehBegin(sender, args);
            }
        }

        protected static void OnEnd(object sender, EventArgs args)
        {
            if (ehEnd != null)
            {
                ehEnd(sender, args);
            }
        }

        /// <summary>
        /// Raised after the failure is stored, so handlers can read LastTaskError.
        /// </summary>
        protected static void OnError(object sender, EventArgs args)
        {
            if (ehError != null)
            {
                ehError(sender, args);
            }
        }

        /// <summary>
        /// Registering the same item twice throws InvalidOperationException; commands can name
        /// items that were never registered.
        /// </summary>
        public void Register(IRenderItem item)
        {
            if (RegisteredRenderItems.Contains(item))
            {
                throw new InvalidOperationException("Das IRenderItem-Objekt ist bereits registriert.");
            }
            RegisteredRenderItems.Add(item);
        }

        /// <summary>
        /// The stop flag is cleared before the thread is created, so an earlier Stop doesn't end
        /// the new worker at once; the instance is passed to Run for the restart check.
        /// </summary>
        public void Start()
        {
            if (pThread == null)
            {
                this.DoStop = false;
                pThread = new Thread(new ParameterizedThreadStart(LineChartRenderThread.Run));
                pThread.Start(this);
            }
        }

        public void Stop()
        {
            StopThread();
        }

        /// <summary>
        /// Only sets the flag; queued commands stay in the queue, the finally block won't restart
        /// while it is set, and a later Enqueue clears it again through Start.
        /// </summary>
        public static void StopThread()
        {
            doStop = true;
        }

        public bool Unregister(IRenderItem item)
        {
            return RegisteredRenderItems.Remove(item);
        }

        private static void Run(object args)
        {
            try
            {
                int sleepTime = Minimum_SleepTime;
                RenderCommand command;
                StopWatch idleWatch = new StopWatch();
                isRunning = true;
                OnBegin(null, EventArgs.Empty);
                while (!doStop)
                {
                    if (CommandQueue.Count != 0)
                    {
                        // Finding work resets the sleep to 50 ms.
                        sleepTime = Minimum_SleepTime;
                        while (CommandQueue.Count != 0)
                        {
                            command = CommandQueue.Dequeue();
                            // Merges a run of adjacent commands with the same kind and source into
                            // the last one: Update(A), Update(A), Resize(B), Update(A) runs as
                            // Update(A), Resize(B), Update(A). Merged-away commands keep
                            // IsProcessed false.
                            while (CommandQueue.Count > 0
                                && CommandQueue.Peek().Command == command.Command
                                && CommandQueue.Peek().Source == command.Source)
                            {
                                command = CommandQueue.Dequeue();
                            }
                            // A value outside these four cases is dropped without IsProcessed
                            // being set.
                            switch (command.Command)
                            {
                                case RenderCommandKind.UpdateRender:
                                    command.Source.Render();
                                    // In each case IsProcessed is set after the work and before
                                    // OnRenderUpdated; if the work throws, neither happens.
                                    command.IsProcessed = true;
                                    command.Source.OnRenderUpdated();
                                    break;
                                case RenderCommandKind.RefreshRender:
                                    // RefreshRender differs from UpdateRender only by clearing the
                                    // image first.
                                    command.Source.ClearImage();
                                    command.Source.Render();
                                    command.IsProcessed = true;
                                    command.Source.OnRenderUpdated();
                                    break;
                                case RenderCommandKind.Clear:
                                    command.Source.ClearImage();
                                    command.IsProcessed = true;
                                    command.Source.OnRenderUpdated();
                                    break;
                                case RenderCommandKind.Resize:
                                    command.Source.RefreshChartSize(command.P1, command.P2);
                                    command.IsProcessed = true;
                                    command.Source.OnRenderUpdated();
                                    break;
                            }
                        }
                        // Idle time counts from the end of the last batch.
                        idleWatch.Reset();
                    }
                    else
                    {
                        Thread.Sleep(sleepTime);
                        if (sleepTime < Maximum_SleepTime)
                        {
                            sleepTime += 10;
                        }
                        // This exit applies only when no items are registered; with items, only
                        // the idle limit or a stop ends the loop.
                        if (sleepTime >= Maximum_SleepTime && RegisteredRenderItems.Count == 0)
                        {
                            return;
                        }
                        // With items registered, the worker leaves after 1500 ms without commands.
                        if (idleWatch.RunTimeMillisecond >= Maximum_Idle_Time)
                        {
                            return;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // An exception from any render item ends the worker. Commands still queued start
                // the next worker from the finally block.
                pLastTaskError = new TaskError("[LineChartRenderThread] Unerwartete Ausnahme, der Prozess wurde abgebrochen.", exception);
                OnError(null, EventArgs.Empty);
            }
            finally
            {
                // End is raised after normal exit and after Error. pThread is still set here, so a
                // Start called from an End handler does nothing. A command queued while the worker
                // was leaving starts the next worker.
                OnEnd(null, EventArgs.Empty);
                lock (pThreadRoot)
                {
                    isRunning = false;
                    pThread = null;
                    // The cast relies on Start passing the instance as the thread argument; if
                    // doStop was set, queued commands wait for the next Enqueue.
                    if (CommandQueue.Count != 0 && !doStop && ((LineChartRenderThread)args).EnableAutoStart)
                        ((LineChartRenderThread)args).Start();
                }
            }
        }

        /// <summary>
        /// Pairs the message with the exception caught in Run.
        /// </summary>
        public class TaskError
        {
            private readonly string pMessage;
            private readonly Exception pException;

            public TaskError(string message, Exception exception)
            {
                this.pMessage = message;
                this.pException = exception;
            }

            public string Message
            {
                get
                {
                    return this.pMessage;
                }
            }

            public Exception Exception
            {
                get
                {
                    return this.pException;
                }
            }
        }

        /// <summary>
        /// P1 and P2 are read only for Resize, where they go to RefreshChartSize; the two-argument
        /// constructor leaves them at their default.
        /// </summary>
        public class RenderCommand
        {
            public RenderCommand(IRenderItem Source, RenderCommandKind Command)
            {
                this.Source = Source;
                this.Command = Command;
                IsProcessed = false;
            }

            public RenderCommand(IRenderItem Source, RenderCommandKind Command, Point p1, Point p2)
            {
                this.Source = Source;
                this.Command = Command;
                this.IsProcessed = false;
                this.P1 = p1;
                this.P2 = p2;
            }

            public IRenderItem Source { get; private set; }

            public RenderCommandKind Command { get; private set; }

            public Point P1 { get; private set; }

            public Point P2 { get; private set; }

            /// <summary>
            /// Set by the worker; stays false for commands merged into a later one or cut off by an
            /// exception.
            /// </summary>
            public bool IsProcessed { get; protected internal set; }
        }
    }
}
