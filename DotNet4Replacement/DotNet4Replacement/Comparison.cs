/*
 * Declares a delegate that compares two values of T, returning an int.
 */
namespace DotNet4Replacement
{
	public delegate int Comparison<in T>(T x, T y);
}
