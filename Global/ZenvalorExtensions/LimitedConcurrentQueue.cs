namespace Global.ZenvalorExtensions
{
    using System;
    using System.Collections.Concurrent;

    using Global.Args;

    /// <summary>
    /// The limited concurrent queue.
    /// </summary>
    /// <typeparam name="T">
    /// </typeparam>
    public class LimitedConcurrentQueue<T> : ConcurrentQueue<T>
    {
        #region Fields

        /// <summary>
        /// The _max capacity.
        /// </summary>
        private readonly int _maxCapacity;

        #endregion

        public event EventHandler<ItemRemovedArgs> ItemRemoved;

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LimitedConcurrentQueue{T}"/> class.
        /// </summary>
        /// <param name="maxCapacity">
        /// The max capacity.
        /// </param>
        public LimitedConcurrentQueue(int maxCapacity)
        {
            _maxCapacity = maxCapacity;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the max capacity.
        /// </summary>
        public int MaxCapacity
        {
            get
            {
                return _maxCapacity;
            }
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
            // When full, the oldest item is dropped first. The count check and the dequeue are
            // separate steps, so concurrent callers can leave the queue briefly over capacity.
            if (Count >= this._maxCapacity)
            {
                T removedItem;
                TryDequeue(out removedItem);

                if (this.ItemRemoved != null)
                {
                    // Raised on the calling thread before the new item is added. If TryDequeue
                    // found nothing, removedItem is default(T).
                    this.ItemRemoved(this, new ItemRemovedArgs(removedItem));
                }
            }

            base.Enqueue(item);
        }

        #endregion
    }
}
