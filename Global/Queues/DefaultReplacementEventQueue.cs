using System;
using NLog;
using System.Threading;

namespace Global.Queues
{
    /// <summary>
    /// A queue that keeps at most one pending action, since each Enqueue replaces the last, and
    /// runs it on its own thread.
    /// </summary>
    public class DefaultReplacementEventQueue : EventQueue<Action>
    {
        /// <summary>
        /// таймаут перед проверкой очереди на наличие данных
        /// </summary>
        private int _timeout;


        /// <summary>
        /// имя очереди, используется для диагностики
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="name">имя очереди, используется для диагностики</param>
        /// <param name="timeout">таймаут перед проверкой очереди на наличие данных</param>
        public DefaultReplacementEventQueue(string name, int timeout = 30)
        {
            _name = name;
            _timeout = timeout;
            StartEventThread();
        }

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Таймаут
        /// </summary>
        public int Timeout
        {
            get
            {
                return _timeout;
            }
            set
            {
                _timeout = value;
            }
        }

        /// <summary>
        /// Стартует поток, выполняющий действия в очереди событий
        /// </summary>
        protected void StartEventThread()
        {
            // A background thread, one per instance, so it does not keep the process alive. The
            // drain-then-sleep loop matches DefaultEventQueue.
            new Thread(o =>
            {
                while (true)
                {
                    for (var fqEvent = Dequeue(); fqEvent != null; fqEvent = Dequeue())
                    {
                        try
                        {
                            fqEvent();
                        }
                        catch (Exception ex)
                        {
                            Log.DebugException(string.Format("Error in {0} DefaultReplacementEventQueue.EventThread", _name), ex);
                        }
                    }
                    // The sleep, 30 ms by default, sets how long a fresh action waits before it
                    // runs.
                    Thread.Sleep(_timeout);
                }
            })
            {
                Name = _name,
                IsBackground = true,
            }.Start();

        }

        public override void Enqueue(Action value)
        {
            // попытка заблокировать другие потоки
            lock (_syncObj)
            {
                // Clearing first keeps only the newest action, so intermediate requests made while
                // the worker sleeps never run.
                queue.Clear();
                queue.Add(value);
                // поставить данные в конец очереди
                if (queue.Count > _maxCount)
                {
                    _maxCount = queue.Count;
                    MaxCount();
                }
            }
        }
    }
}
