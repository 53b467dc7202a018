/*
 * Exposes this assembly's embedded data to COM and .NET callers through two static lookups.
 * GetResource reads from the "resources" ResourceManager, and GetStream opens a manifest resource.
 * Both return null on any exception rather than throwing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

namespace InstResources
{
	[ComVisible(true)]
	public class ResourcesProvider
	{
		public static byte[] GetResource(string name)
		{
			byte[] result;
			try
			{
				// An object that is not a byte array makes the cast throw, so it also ends in
				// null.
				result = (byte[])ResourcesProvider.manager.GetObject(name);
			}
			catch (Exception)
			{
				result = null;
			}
			return result;
		}

		public static Stream GetStream(string name)
		{
			Stream manifestResourceStream;
			try
			{
				Assembly assembly = typeof(ResourcesProvider).Assembly;
				// Takes the full manifest name, not a key from the ResourceManager.
				manifestResourceStream = assembly.GetManifestResourceStream(name);
			}
			catch (Exception)
			{
				manifestResourceStream = null;
			}
			return manifestResourceStream;
		}

		private static readonly ResourceManager manager = new ResourceManager("resources", typeof(ResourcesProvider).Assembly);
	}
}
