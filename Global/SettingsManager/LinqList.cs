/*
 * Presents a non-generic sequence as IEnumerable<T>, casting each item to T only as it is
 * enumerated. The wrapped sequence is read anew on every enumeration, and an item that is not a T
 * throws when it is reached.
 */
using System.Collections;
using System.Collections.Generic;

namespace Global.SettingsManager
{
    public class LinqList<T> : IEnumerable<T>
    {
        private readonly IEnumerable _items;

        public LinqList(IEnumerable items)
        {
            _items = items;
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (T item in _items)
                yield return item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
