using System;
using NLog;
using System.Collections.Generic;
using System.Linq;
using System.Threading;


namespace Global.Queues
{
    /// <summary>
    /// Очередь обработки событий
    /// </summary>
    /// <typeparam name="T">Тип данных очереди</typeparam>
    public class EventQueue<T> where T : class
    {
        /// <summary>
        /// The constructor is protected so instances come from Instance or from subclasses.
        /// </summary>
        protected EventQueue()
        {
            queue = new List<T>();
            _maxCount = 0;
        }

        /// <summary>
        /// Each closed type T gets its own lazy singleton, so EventQueue&lt;Action&gt;.Instance and
        /// EventQueue&lt;string&gt;.Instance are separate.
        /// </summary>
        private static readonly Lazy<EventQueue<T>> _instance = new Lazy<EventQueue<T>>(() => new EventQueue<T>());

        /// <summary>
        /// Singleton
        /// <example>EventQueue&lt;Action&gt;.Instance instead of new EventQueue&lt;Action&gt;()</example>
        /// </summary>
        public static EventQueue<T> Instance
        {
            get { return _instance.Value; }
        }

        protected object _syncObj = new object();
        protected int _maxCount;
        protected List<T> queue;

        /// <summary>
        /// Поставить данные в очередь на обработку
        /// </summary>
        /// <param name="value">Событие к обработке</param>
        public virtual void Enqueue(T value)
        {
            // попытка заблокировать другие потоки
            lock (_syncObj)
            {
                // поставить данные в конец очереди
                queue.Add(value);

                // _maxCount tracks the highest queue length seen. MaxCount is a hook that runs
                // inside the lock on each new peak, so overrides must not block.
                if (queue.Count > _maxCount)
                {
                    _maxCount = queue.Count;
                    MaxCount();
                }
            }
        }

        /// <summary>
        /// Получить данные из очереди на обработку
        /// </summary>
        /// <returns>Событие на обработку</returns>
        public virtual T Dequeue()
        {
            // попытка заблокировать другие потоки
            lock (_syncObj)
            {
                // проверить есть ли данные в очереди
                if (queue.Count == 0) return null;

                // получить данные из начала очереди
                var val = queue.First();

                // удалить данные из очереди
                queue.RemoveAt(0);

                return val;
            }
        }

        public virtual void MaxCount()
        {
        }
    }

    /// <summary>
    /// Очередь, которая выполняет действия типа Action
    /// </summary>
    public class DefaultEventQueue : EventQueue<Action>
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
        public DefaultEventQueue(string name, int timeout = 30)
        {
            // The worker thread starts from the constructor, so every instance runs its own thread
            // for the life of the process.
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

        public void ReplaceEnqueue(Action value)
        {
            // попытка заблокировать другие потоки
            lock (_syncObj)
            {
                // Pending actions are dropped, so only the newest one runs. The peak check can
                // only fire while _maxCount is 0.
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

        /// <summary>
        /// Стартует поток, выполняющий действия в очереди событий
        /// </summary>
        protected void StartEventThread()
        {
            // A background thread, so it runs for the life of the process and does not keep it
            // alive after the forms close.
            new Thread(o =>
                        {
                            while (true)
                            {
                                // The queue is drained fully before sleeping, and each action's
                                // exception is logged so one failure does not stop the loop.
                                for (var fqEvent = Dequeue(); fqEvent != null; fqEvent = Dequeue())
                                {
                                    try
                                    {
                                        fqEvent();
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.DebugException(string.Format("Error in {0} DefaultEventQueue.EventThread", _name), ex);
                                    }
                                }
                                // The timeout is in milliseconds, 30 by default. Changing Timeout
                                // takes effect from the next sleep.
                                Thread.Sleep(_timeout);
                            }
                        })
            {
                Name = _name,
                IsBackground = true,
            }.Start();

        }
    }
}
