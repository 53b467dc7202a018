/*
 * Declares a parameterless delegate returning TResult, covariant in its result type.
 */
namespace DotNet4Replacement
{
	public delegate TResult Func<out TResult>();
}
