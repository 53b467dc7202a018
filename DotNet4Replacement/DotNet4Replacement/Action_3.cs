/*
 * Declares a three-argument void delegate, contravariant in every parameter, shaped like
 * System.Action.
 */
namespace DotNet4Replacement
{
	public delegate void Action<in T1, in T2, in T3>(T1 arg1, T2 arg2, T3 arg3);
}
