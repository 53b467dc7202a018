/*
 * Static helpers that share no state, each usable on its own; the only call chain is Copy, which
 * recurses into itself once per directory entry and passes its filters down unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace InstInterface {
	public static class Utils {

		[MethodImplAttribute(MethodImplOptions.NoInlining)] public static List<T> Clones<T>(List<T> source) where T : ICloneable {
			List<T> target = new List<T>();
			foreach (T t in source) {
				target.Add((T)t.Clone());
			}
			return target;
		}

		/// <summary>
		/// Lists are equal when both are null, or when they have the same count and every pair's
		/// CompareTo returns 0; the loop keeps going after a mismatch instead of stopping early.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)] public static bool Compare<T>(List<T> source, List<T> target) where T : IComparable {
			if (source == null) {
				return target == null;
			}
			if (target == null) {
				return false;
			}
			bool equal = true;
			if (source.Count != target.Count) {
				return false;
			}
			for (int i = 0; i < source.Count; i++) {
				equal &= source[i].CompareTo(target[i]) == 0;
			}
			return equal;
		}
		[MethodImplAttribute(MethodImplOptions.NoInlining)] public static string JoinToString<T>(List<T> source, string separator) {
			return String.Join(separator, source.ConvertAll(t=>{return t.ToString();}).ToArray());
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)] public static List<string> SplitToList(string source, string separator) {
			// Empty pieces are dropped, so splitting "a,,b" on "," gives two items.
			return new List<string>(source.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries));
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)] public static string ProgramFilesx86() {
			// On a 64-bit OS the 32-bit folder is under ProgramFiles(x86); otherwise plain
			// ProgramFiles is already that folder.
			return Environment.GetEnvironmentVariable(OSVersionInfo.SoftwareArchitecture.Bit64 == OSVersionInfo.OSBits ? "ProgramFiles(x86)" : "ProgramFiles");
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)] public static Encoding DetectEncodingUtf8OrAnsi(string fileName) {
			// Read the BOM
			Encoding enc = Encoding.Default;
			var bom = new byte[3];
			using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read)) {
				file.Read(bom, 0, 3);
			}
			// The array always has length 3; for a file shorter than three bytes the unread bytes
			// stay zero, so they can never match EF BB BF and the result falls back to
			// Encoding.Default.
			if (bom.Length > 2) {
				if (bom[0] == 0xEF && bom[1] == 0xBB && bom[2] == 0xBF) {
					enc = Encoding.UTF8;
				}
			}
			return enc;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)] public static void Copy(string pathSource, string pathTarget, string hasExtensions, string notEndWith) {
			try {
				var extensions = new List<string>();
				if (!String.IsNullOrEmpty(hasExtensions)) {
					extensions.AddRange(hasExtensions.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries));
				}
				var excluding = new List<string>();
				if (!String.IsNullOrEmpty(notEndWith)) {
					excluding.AddRange(notEndWith.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries));
				}
				// A source whose path ends with any excluded suffix is skipped whole, including a
				// directory and everything under it.
				if (DotNet4Replacement.Linq.Any<string>(excluding, pathSource.EndsWith)) {
					return;
				}
				if ((File.GetAttributes(pathSource) & FileAttributes.Directory) == FileAttributes.Directory) {
					if (!Directory.Exists(pathTarget)) {
						Directory.CreateDirectory(pathTarget);
					}
					var entries = Directory.GetFileSystemEntries(pathSource);
					for (int i = 0; i < entries.Length; i++) {
						string path = entries[i];
						Copy(path, pathTarget + "/" + Path.GetFileName(path), hasExtensions, notEndWith);
					}
				}
				else {
					if (extensions.Count > 0) {
						// Extensions are compared exactly, dot and case included, so ".cs" matches
						// a.cs but not a.CS; with no extension filters every file is copied.
						bool isSuitable = DotNet4Replacement.Linq.Aggregate<string, bool>(extensions, false, (current, ext)=>{return current | (Path.GetExtension(pathSource) == ext);});
						if (!isSuitable) {
							return;
						}
					}
					// An existing target file is overwritten.
					File.Copy(pathSource, pathTarget, true);
				}
			} catch (Exception e) {
				throw e;
			}
		}
	}
}
