/*
 * Declares a parameterless delegate returning void, shaped like System.Action.
 */
namespace DotNet4Replacement
{
	public delegate void Action();
}
