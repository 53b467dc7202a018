/*
 * Init hands COM-visible callers the Type of a newly created Loader.
 */
using System;
using System.Runtime.InteropServices;

namespace Instructions
{
	[ComVisible(true)]
	public class Loader
	{
		public static Type Init()
		{
			return new Loader().GetType();
		}
	}
}
