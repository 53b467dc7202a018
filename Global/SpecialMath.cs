using System;
using Global.SpecialClass;

namespace Global
{
    public class SpecialMath
    {
        /// <summary>
        /// Averages `height` uniform draws and repeats until the mean is at most `part`; after
        /// 100000 tries the mean counts as `part`. It then divides by `part` and maps the result
        /// onto [begin, end]. For example, mean 0.3 with part 0.5 gives begin + 0.6 * (end - begin).
        /// </summary>
        public static int NormalDistribution(int height, double part, int begin, int end)
        {
            if (part < 0.01)
                return begin;

            if (part > 1)
                part = 1;

            if (height <= 0)
                return begin;

            if (begin == end)
                return begin;

            if (begin > end)
            {
                var tmp = begin;
                begin = end;
                end = tmp;
            }
            
            Random randomizer;
            // Seeds a per-call Random from the shared source under its lock.
            lock (Variables.MainRandom)
                randomizer = new Random(Variables.MainRandom.GetNext());

            var value = 3d;
            var tries = 0;

            while (value > part && tries++ < 100000)
            {
                value = 0;
                for (var i = 0; i < height; i++)
                {
                    value += randomizer.NextDouble();
                }

                value = value/height;
            }

            value = Math.Min(value, part)/part;

            return Convert.ToInt32(value*(end-begin) + begin);
        }
    }
}
