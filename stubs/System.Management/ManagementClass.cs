// Stands in for System.Management (WMI): scopes, classes and their instances as SQL Server's WMI
// provider serves them (see SqlServerWmi), with property values and method calls.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementScope
    {
        /// <summary>path: \\HOST\namespace</summary>
        public ManagementScope(string path)
        {
            Path = path;
            Options = new ConnectionOptions();
        }

        public string Path { get; private set; }
        public ConnectionOptions Options { get; private set; }
    }

    public class ConnectionOptions
    {
        public ManagementNamedValueCollection Context { get; } = new ManagementNamedValueCollection();
    }

    public class ManagementNamedValueCollection : Dictionary<string, object>
    {
    }

    public class ManagementPath
    {
        public ManagementPath(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    public class ObjectGetOptions
    {
    }

    public class InvokeMethodOptions
    {
        /// <summary>
        /// Both arguments are discarded in this stub, so neither the context values nor the timeout
        /// reach the method call.
        /// </summary>
        public InvokeMethodOptions(ManagementNamedValueCollection context, TimeSpan timeout)
        {
        }
    }

    public class ManagementClass : IDisposable
    {
        private readonly ManagementScope scope;
        private readonly string className;

        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
        {
            this.scope = scope;
            className = path.Path;
        }

        /// <summary>Binds the class: an unknown host, namespace or class fails as WMI does.</summary>
        public void Get()
        {
            SqlServerWmi.Instances(scope.Path, className);
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(SqlServerWmi.Instances(scope.Path, className));
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly IEnumerable<ManagementObject> items;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementBaseObject
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            // An unknown property name throws KeyNotFoundException from the dictionary here.
            // System.Management throws ManagementException (not found) instead.
            get { return values[propertyName]; }
            set { values[propertyName] = value; }
        }
    }
}
