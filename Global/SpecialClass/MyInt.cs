/*
 * Holds an int counter that Increment, Decrement, GetValue and SetValue change or read under a
 * lock on the instance. It starts at zero unless a value is given.
 */
using System;

namespace Global.SpecialClass
{
    [Serializable]
    public class MyInt
    {
        public int value;
        
        public MyInt()
        {
            value = 0;
        }

        public MyInt(int _value)
        {
            value = _value;
        }

        public void Increment()
        {
            lock (this)
            {
                // In the default unchecked context, incrementing int.MaxValue wraps to
                // int.MinValue.
                value++;
            }
        }

        public void Decrement()
        {
            lock (this)
            {
                value--;
            }
        }

        public int GetValue()
        {
            lock (this)
            {
                return value;
            }
        }

        public void SetValue(int _value)
        {
            lock (this)
            {
                value = _value;
            }
        }
    }
}
