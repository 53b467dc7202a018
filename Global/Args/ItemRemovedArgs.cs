/*
 * Event data carrying the removed item, which is set once in the constructor.
 */
using System;

namespace Global.Args
{
    public class ItemRemovedArgs : EventArgs
    {
        public ItemRemovedArgs(object item)
        {
            Item = item;
        }

        public object Item { get; private set; }
    }
}
