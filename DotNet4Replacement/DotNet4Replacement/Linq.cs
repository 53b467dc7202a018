/*
 * Static sequence operators that take the source as an ordinary argument. Cast, Except, Where and
 * Take are iterators and run only as they are enumerated; the rest walk the source at once.
 */
using System.Collections;
using System.Collections.Generic;

namespace DotNet4Replacement
{
	/// <summary>
	/// Sequence helpers in place of System.Linq, called as static methods.
	/// </summary>
	public static class Linq
	{
		public static IEnumerable<T> Cast<T>(IEnumerable source)
		{
			// A cast that fails throws only when that item is reached.
			foreach (object item in source)
				yield return (T)item;
		}

		public static List<T> ToList<T>(IEnumerable<T> source)
		{
			return new List<T>(source);
		}

		public static T[] ToArray<T>(IEnumerable<T> source)
		{
			return new List<T>(source).ToArray();
		}

		public static IEnumerable<T> Except<T>(IEnumerable<T> first, IEnumerable<T> second)
		{
			// Each item of first that is yielded joins the seen list too, so repeats come out
			// once: first {1,2,2,3} with second {3} gives 1, 2.
			List<T> seen = new List<T>(second);
			foreach (T item in first)
			{
				if (seen.Contains(item))
					continue;
				seen.Add(item);
				yield return item;
			}
		}

		public static T First<T>(IEnumerable<T> source)
		{
			foreach (T item in source)
				return item;
			throw new System.InvalidOperationException("Sequence contains no elements");
		}

		public static T Last<T>(IEnumerable<T> source)
		{
			// The flag tells an empty source from one whose last item equals default(T), such as a
			// final 0.
			bool found = false;
			T last = default(T);
			foreach (T item in source)
			{
				last = item;
				found = true;
			}
			if (!found)
				throw new System.InvalidOperationException("Sequence contains no elements");
			return last;
		}

		public static bool Contains<T>(IEnumerable<T> source, T value)
		{
			EqualityComparer<T> comparer = EqualityComparer<T>.Default;
			foreach (T item in source)
			{
				if (comparer.Equals(item, value))
					return true;
			}
			return false;
		}

		public static int Sum<T>(IEnumerable<T> source, Func<T, int> selector)
		{
			int sum = 0;
			// checked makes a total past int.MaxValue throw OverflowException instead of wrapping.
			foreach (T item in source)
				sum = checked(sum + selector(item));
			return sum;
		}

		public static bool Any<T>(IEnumerable<T> source)
		{
			foreach (T item in source)
				return true;
			return false;
		}

		public static bool Any<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			foreach (T item in source)
			{
				if (predicate(item))
					return true;
			}
			return false;
		}

		public static IEnumerable<T> Where<T>(IEnumerable<T> source, Func<T, int, bool> predicate)
		{
			int index = 0;
			foreach (T item in source)
			{
				// The index counts every item, matched or not: {a,b,c} with index % 2 == 0 gives
				// a, c.
				if (predicate(item, index++))
					yield return item;
			}
		}

		public static TAccumulate Aggregate<T, TAccumulate>(IEnumerable<T> source, TAccumulate seed, Func<TAccumulate, T, TAccumulate> func)
		{
			TAccumulate result = seed;
			foreach (T item in source)
				result = func(result, item);
			return result;
		}

		public static IEnumerable<T> Take<T>(IEnumerable<T> source, int count)
		{
			if (count <= 0)
				yield break;
			foreach (T item in source)
			{
				yield return item;
				// Stopping at zero keeps the source from being read further: count 2 over {1,2,3}
				// never reaches 3.
				if (--count == 0)
					yield break;
			}
		}
	}
}
