/*
 * Declares a two-argument void delegate, contravariant in both parameters, shaped like
 * System.Action.
 */
namespace DotNet4Replacement
{
	public delegate void Action<in T1, in T2>(T1 arg1, T2 arg2);
}
