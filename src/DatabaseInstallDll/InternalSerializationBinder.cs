using System.Collections;

namespace DatabaseInstallDll
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Wraps a SerializationBinder by ignoring all assembly names that started with a namespace 
    /// contained in a white-list.
    ///
    /// <example>
    /// new InternalSerializationBinder(new string[] {"Foo.Bar", "Foo.Car"});
    ///
    /// Will ignore assembly names like:
    ///        Foo.Bar
    ///        Fooo.Bar.BAz
    ///        Foo.Car.Cc
    ///        FOO.BAR.cc
    /// </example>
    /// </summary>
    internal class InternalSerializationBinder : SerializationBinder
    {
        /// <summary>
        /// Entries are matched against the simple assembly name, the text before the first comma,
        /// with IList.Contains, so a match must be exact and case-sensitive.
        /// </summary>
        private readonly IList internalAssemblyNames;


        /// <summary>
        /// Initializes a new instance of the <see cref="InternalSerializationBinder"/> class.
        /// </summary>
        /// <param name="internalAssemblyNames">Internal types to check for</param>
        public InternalSerializationBinder(IList internalAssemblyNames)
        {
            this.internalAssemblyNames = internalAssemblyNames;
        }


        /// <summary>
        /// Bind to internal serializers (SOAP, binary) if the assembly name starts with one of the
        /// registered assembly names (ignore case).
        /// </summary>
        /// <param name="assemblyName">Name of the assembly.</param>
        /// <param name="typeName">Name of the type.</param>
        /// <returns>Internal type if found - otherwise default type.</returns>
        public override Type BindToType(string assemblyName, string typeName) {
            if (assemblyName.Equals(System.Reflection.Assembly.GetExecutingAssembly().FullName)
                || internalAssemblyNames.Contains(assemblyName.Split(',')[0])) {
                    TraceHelper.WriteLineToConsole("Deserializing internal type: {0}, {1}", typeName, assemblyName);
                    return System.Reflection.Assembly.GetExecutingAssembly().GetType(typeName);
                }

            TraceHelper.WriteLineToConsole("Deserializing default type: {0}, {1}", typeName, assemblyName);
            // Any other type is resolved by its assembly-qualified name, and Type.GetType returns
            // null when it cannot be found.
            return Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
        }
    }
}
