/*
 * Holds a long, starting at zero, that GetValue and SetValue read and write under a lock on the
 * instance.
 */
using System;

namespace Global.SpecialClass
{
    [Serializable]
    public class MyLong
    {
        public long value;
        
        public MyLong()
        {
            value = 0;
        }
        
        public long GetValue()
        {
            lock (this)
            {
                return value;
            }
        }

        public void SetValue(long _value)
        {
            lock (this)
            {
                value = _value;
            }
        }
    }
}
