/*
 * Declares an empty attribute with no members, applicable to classes, methods and assemblies.
 */
using System;

// ReSharper disable once CheckNamespace
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Assembly)]
    public class ExtensionMarkerAttribute : Attribute
    {

    }
}
