/*
 * Defines the event arguments and the process-wide queue that carries them, created lazily and
 * reached through Events. Enqueue appends under the shared lock and calls the MaxCount hook when
 * the length passes its previous peak; removal uses the inherited Dequeue.
 */
using System;
using System.Collections.Generic;

namespace Global.Queues.EventsService
{
    public class EventsServiceEventArgs : EventArgs
    {
        public delegate void MethodUpdate(int obj);
        public delegate void MethodUpdateAdvance(EventArgs args);

        public MethodUpdate Update { get; set; }
        public MethodUpdateAdvance UpdateAdvance { get; set; }
        public int Value { get; set; }
        public EventArgs Args { get; set; }

        /// <summary>
        /// Volatile so that a flag set on one thread is seen on another without a lock.
        /// </summary>
        public volatile bool Handled;
    }

    /// <summary>
    /// Очередь обработки событий
    /// </summary>
    public class EventsServiceEventQueue : EventQueue<EventsServiceEventArgs>
    {
        protected EventsServiceEventQueue()
        {
            queue = new List<EventsServiceEventArgs>();
        }

        private static readonly Lazy<EventsServiceEventQueue> _instance = new Lazy<EventsServiceEventQueue>(() => new EventsServiceEventQueue());

        public static EventsServiceEventQueue Events
        {
            get { return _instance.Value; }
        }

        public override void Enqueue(EventsServiceEventArgs value)
        {
            // попытка заблокировать другие потоки
            lock (_syncObj)
            {
                // поставить данные в конец очереди
                queue.Add(value);

                // Example: with a peak of 3, a fourth waiting item raises _maxCount to 4 and calls
                // MaxCount once.
                if (queue.Count > _maxCount)
                {
                    _maxCount = queue.Count;
                    MaxCount();
                }
            }
        }
    }
}
