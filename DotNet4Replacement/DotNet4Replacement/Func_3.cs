namespace DotNet4Replacement
{
	/// <summary>
	/// Three-argument function, contravariant inputs and a covariant result.
	/// </summary>
	public delegate TResult Func<in T1, in T2, in T3, out TResult>(T1 arg1, T2 arg2, T3 arg3);
}
