using System;

namespace Global.SpecialClass
{
    /// <summary>
    /// Класс представляющий собой потокобезопасный bool
    /// </summary>
    [Serializable]
    public class MyBool
    {
        /// <summary>
        /// All reads and writes go through lock(this), so callers that lock on the instance itself
        /// share the same monitor.
        /// </summary>
        private bool _value;

        /// <summary>
        /// Создать экземпляр
        /// </summary>
        public MyBool ()
        {
            _value = false;
        }

        /// <summary>
        /// Создать экземпляр
        /// </summary>
        /// <param name="value">Значение</param>
        public MyBool (bool value)
        {
            _value = value;
        }

        /// <summary>
        /// Изменить значение на противоположное
        /// </summary>
        public void Reverse()
        {
            // Locking makes the read-negate-write a single step; without it two concurrent Reverse
            // calls could both read the same value and cancel out.
            lock (this)
            {
                _value = !_value;
            }
        }

        /// <summary>
        /// Получить значение bool
        /// </summary>
        public bool GetValue()
        {
            lock (this)
            {
                return _value;
            }
        }
        
        /// <summary>
        /// Задать значение
        /// </summary>
        /// <param name="value">Значение</param>
        public void SetValue(bool value)
        {
            lock (this)
            {
                _value = value;
            }
        }
    }
}
