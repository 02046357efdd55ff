using System.Diagnostics.CodeAnalysis;
using System;
namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>Specifies that an output will not be <see langword="null"/> even if the corresponding type allows it.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue, Inherited = false)]
    sealed class NotNullAttribute : Attribute
    {
    }

    /// <summary>Specifies that the output will be non-null if the named parameter is non-null.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = true, Inherited = false)]
    sealed class NotNullIfNotNullAttribute : Attribute
    {
        /// <summary>Initializes the attribute with the associated parameter name.</summary>
        /// <param name="parameterName">The associated parameter name.  The output will be non-null if the argument to the parameter specified is non-null.</param>
        public NotNullIfNotNullAttribute(String parameterName)
        {
            // Stores the name as given, without checking it. The compiler matches these attributes
            // by namespace and name, so they only take effect under
            // System.Diagnostics.CodeAnalysis, which .NET Framework 4.8 does not supply.
            ParameterName = parameterName;
        }

        /// <summary>Gets the associated parameter name.</summary>
        public String ParameterName { get; }
    }
}
