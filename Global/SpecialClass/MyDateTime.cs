/*
 * Holds a DateTime that callers read, shift or replace under a lock on the instance. The
 * parameterless constructor starts it at the current local time.
 */
using System;

namespace Global.SpecialClass
{
    [Serializable]
    public class MyDateTime
    {
        DateTime value;
        
        public MyDateTime()
        {
            value = DateTime.Now;
        }

        public MyDateTime(DateTime _value)
        {
            value = _value;
        }

        public DateTime GetValue()
        {
            lock (this)
            {
                return value;
            }
        }

        public void AddTime(TimeSpan _ts)
        {
            lock (this)
            {
                // DateTime addition throws ArgumentOutOfRangeException when the result falls
                // outside the range of DateTime.
                value += _ts;
            }
        }

        public void SetValue(DateTime _value)
        {
            lock (this)
            {
                value = _value;
            }
        }
    }
}
