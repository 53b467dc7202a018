/*
 * Fetches embedded data from this assembly, either as bytes from the "resources" resource set or
 * as a manifest stream, and returns null on failure.
 */
using System;
using System.IO;
using System.Reflection;
using System.Resources;

namespace InstResources
{
	public class ResourcesProvider
	{
		private static readonly ResourceManager manager = new ResourceManager("resources", typeof(ResourcesProvider).Assembly);

		public static byte[] GetResource(string name)
		{
			try
			{
				// An entry that is not a byte array fails the cast, so it also returns null.
				return (byte[])manager.GetObject(name);
			}
			catch (Exception)
			{
			}
			return null;
		}

		public static Stream GetStream(string name)
		{
			try
			{
				Assembly executingAssembly = typeof(ResourcesProvider).Assembly;
				return executingAssembly.GetManifestResourceStream(name);
			}
			catch (Exception)
			{
			}
			return null;
		}
	}
}
