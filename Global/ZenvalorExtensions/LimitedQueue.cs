namespace Global.ZenvalorExtensions
{
    using System.Collections.Generic;

    /// <summary>
    /// The limited queue.
    /// </summary>
    /// <typeparam name="T">
    /// </typeparam>
    public class LimitedQueue<T> : Queue<T>
    {
        #region Fields

        /// <summary>
        /// The _max capacity.
        /// </summary>
        private readonly int _maxCapacity;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LimitedQueue{T}"/> class.
        /// </summary>
        /// <param name="maxCapacity">
        /// The max capacity.
        /// </param>
        public LimitedQueue(int maxCapacity)
        {
            _maxCapacity = maxCapacity;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The enqueue.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        public new void Enqueue(T item)
        {
            // With a capacity of zero or less, every call dequeues first, which throws on an empty
            // queue. The check is only reached through this new method; a call through a Queue<T>
            // reference skips it.
            if (Count >= this._maxCapacity)
            {
                Dequeue();
            }

            base.Enqueue(item);
        }

        #endregion
    }
}
