/*
 * Declares a delegate mapping TInput to TOutput, contravariant in, covariant out.
 */
namespace DotNet4Replacement
{
	public delegate TOutput Converter<in TInput, out TOutput>(TInput input);
}
