/*
 * Fills the public fields of a type with delegates of that same type, each built from a method
 * found by metadata token in the manifest module that the static constructor caches before any
 * binding runs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Reflection;

using DotNet4Replacement;

namespace DelegateProxies {
    internal partial class ProxyBinder {
        internal static Module manifestModule;

        [MethodImplAttribute(MethodImplOptions.NoInlining)] internal static void BindDelegates(int typemdt) {
            // The argument is a TypeDef row number, and adding 0x02000000 makes the full token, so
            // row 3 gives 0x02000003.
            Type type = manifestModule.ResolveType(0x02000000 + typemdt);
            var fields = type.GetFields();
            for (int i = 0; i < fields.Length; i++) {
                var fi = fields[i];
                // Adding 0x06000000 to a field token moves it to the MemberRef table at the same
                // row, so 0x04000005 becomes 0x0A000005.
                var run = (MethodInfo)manifestModule.ResolveMethod(fi.MetadataToken + 0x06000000);
                fi.SetValue(null, System.Delegate.CreateDelegate(type, run));
            }
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)] public ProxyBinder() {
            o2K6dq4bowH4cVWhSF7(this);
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)] static ProxyBinder() {
            manifestModule = typeof(ProxyBinder).Assembly.ManifestModule;
        }

        internal delegate void InstanceCallback(object o);
    }
}
