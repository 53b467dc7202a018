/*
 * Holds a double that GetValue and SetValue read and write under a lock on the instance. The
 * parameterless constructor starts it at zero.
 */
using System;

namespace Global.SpecialClass
{
    [Serializable]
    public class MyDouble
    {
        public double value;
        
        public MyDouble()
        {
            value = 0.0;
        }

        public MyDouble(double _value)
        {
            value = _value;
        }

        public double GetValue()
        {
            lock (this)
            {
                return value;
            }
        }

        public void SetValue(double _value)
        {
            lock (this)
            {
                value = _value;
            }
        }
    }
}
