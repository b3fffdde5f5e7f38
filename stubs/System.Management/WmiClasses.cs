// Stands in for the WMI providers of this machine: each class is a function from the key
// values of an object path to the instance's properties (null when there is no such instance).
using System.Collections.Generic;

namespace System.Management
{
    internal static class WmiClasses
    {
        private static readonly Dictionary<string, Func<IDictionary<string, string>, IDictionary<string, object>>> classes =
            new Dictionary<string, Func<IDictionary<string, string>, IDictionary<string, object>>>(StringComparer.OrdinalIgnoreCase)
            {
                { @"root\cimv2:Win32_SID", Win32_SID.Get },
            };

        internal static IDictionary<string, object> GetInstance(string wmiNamespace, string className, IDictionary<string, string> keys)
        {
            Func<IDictionary<string, string>, IDictionary<string, object>> get;
            if (!classes.TryGetValue(wmiNamespace + ":" + className, out get))
            {
                throw new ManagementException("Invalid class " + wmiNamespace + ":" + className);
            }
            return get(keys);
        }
    }
}
