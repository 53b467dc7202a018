/*
 * Declares a delegate that tests one value of T, returning bool.
 */
namespace DotNet4Replacement
{
	public delegate bool Predicate<in T>(T obj);
}
