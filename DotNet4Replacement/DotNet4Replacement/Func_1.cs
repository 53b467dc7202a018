/*
 * Declares a one-argument delegate returning TResult, shaped like System.Func.
 */
namespace DotNet4Replacement
{
	public delegate TResult Func<in T, out TResult>(T arg);
}
