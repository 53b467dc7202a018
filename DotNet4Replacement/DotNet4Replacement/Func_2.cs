/*
 * Declares a two-argument delegate returning TResult, shaped like System.Func.
 */
namespace DotNet4Replacement
{
	public delegate TResult Func<in T1, in T2, out TResult>(T1 arg1, T2 arg2);
}
