/*
 * Declares a one-argument void delegate, contravariant in T, shaped like System.Action.
 */
namespace DotNet4Replacement
{
	public delegate void Action<in T>(T obj);
}
