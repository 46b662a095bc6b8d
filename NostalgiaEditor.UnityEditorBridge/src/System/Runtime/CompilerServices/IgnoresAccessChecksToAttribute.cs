/*
 * Declares an attribute that, placed on an assembly, names another assembly whose non-public
 * members the runtime lets it use. AllowMultiple allows several assemblies to be named.
 */
using System;

// ReSharper disable once CheckNamespace
namespace System.Runtime.CompilerServices {
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class IgnoresAccessChecksToAttribute : Attribute {
        public IgnoresAccessChecksToAttribute(string assemblyName) {
            AssemblyName = assemblyName;
        }

        public string AssemblyName { get; }
    }
}
