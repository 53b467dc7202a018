using System;

namespace Global.SpecialClass
{
    /// <summary>
    /// Класс представляющий собой потокобезопасный Random
    /// </summary>
    [Serializable]
    public class MyRandom
    {
        /// <summary>
        /// Значение Random
        /// </summary>
        private Random value; //Random не сериализуется, но в наших целях это и не нужно

        /// <summary>
        /// Инициализация потоков статическим Random'ом (так начальные сиды будут разные)
        /// </summary>
        private static Random statRnd = new Random(Environment.TickCount); //Random не сериализуется, но в наших целях это и не нужно

        /// <summary>
        /// Создать экземпляр
        /// </summary>
        public MyRandom ()
        {
            // Instances created within the same TickCount millisecond get identical seeds and
            // produce identical sequences; GetSeed gives distinct seeds for that case.
            value = new Random (Environment.TickCount);
        }

        /// <summary>
        /// Создать экземпляр с указанием начального сида
        /// </summary>
        /// <param name="seed">Сид</param>
        public MyRandom (int seed)
        {
            value = new Random (seed);
        }

        /// <summary>
        /// Получить следующее псевдослучайное число
        /// </summary>
        public int GetNext ()
        {
            // Random is not thread-safe and concurrent Next calls can corrupt its state, so every
            // call locks on the instance it uses.
            lock (value)
            {
                return value.Next ();
            }
        }
        
        /// <summary>
        /// Получить следующее псевдослучайное число
        /// </summary>
        /// <param name="max">Верхняя граница для псевдослучайного числа</param>
        public int GetNext (int max)
        {
            lock (value)
            {
                // Next(max) returns 0 to max-1 and throws for a negative max; max 0 returns 0.
                return value.Next (max);
            }
        }
        
        /// <summary>
        /// Получить следующее псевдослучайное число
        /// </summary>
        /// <param name="min">Нижняя граница для псевдослучайного числа</param>
        /// <param name="max">Верхняя граница для псевдослучайного числа</param>
        public int GetNext (int min, int max)
        {
            lock (value)
            {
                // min is inclusive and max exclusive, e.g. (1, 6) yields 1..5; min greater than
                // max throws.
                return value.Next (min, max);
            }
        }

        /// <summary>
        /// Получить следующее псевдослучайное логическое значение
        /// </summary>
        public bool GetNextBoolean()
        {
            lock (value)
            {
                // NextDouble is in [0, 1), so the split is close to even with true slightly less
                // likely, since 0.5 itself gives false.
                return value.NextDouble () > 0.5;
            }
        }
        
        /// <summary>
        /// Получить следующее псевдослучайное вещественное число
        /// </summary>
        public double GetNextDouble()
        {
            lock (value)
            {
                return value.NextDouble ();
            }
        }
        
        /// <summary>
        /// Получить начальный сид, основанный на системном времени 
        /// и последовательности Random, как потоко безопасный метод
        /// </summary>
        public static int GetSeed()
        {
            // Successive calls advance one shared sequence, so threads seeded from this get
            // different seeds even when started in the same millisecond.
            lock (statRnd)
            {
                return statRnd.Next ();
            }
        }
    }
}
