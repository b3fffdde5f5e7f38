// Stands in for System.Management (WMI): a ManagementObject bound through an object path,
// answered by the classes registered in WmiClasses.
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly string path;
        private PropertyDataCollection properties;
        private readonly SqlServerStandIn.InstanceSettings instance;
        private readonly SqlServerStandIn.InstanceSettings.Protocol protocol;

        /// <summary>An instance of SQL Server's WMI provider (SqlServerWmi).</summary>
        internal ManagementObject(SqlServerStandIn.InstanceSettings instance, SqlServerStandIn.InstanceSettings.Protocol protocol)
        {
            this.instance = instance;
            this.protocol = protocol;
        }

        /// <summary>Reads the instance's properties now.</summary>
        public void Get()
        {
            properties = new PropertyDataCollection(instance != null ? SqlServerWmi.Properties(instance, protocol) : Bind());
        }

        public object GetPropertyValue(string propertyName)
        {
            return Properties[propertyName].Value;
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            // This returns an empty object for any method name, even an unknown one. WMI fails for
            // a method that the class does not define.
            return new ManagementBaseObject();
        }

        public object InvokeMethod(string methodName, object[] args)
        {
            // The arguments are ignored and the result is always 0, not the method's own return
            // value as WMI gives it.
            SqlServerWmi.Invoke(instance, protocol, methodName, null);
            return 0;
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParams, InvokeMethodOptions options)
        {
            SqlServerWmi.Invoke(instance, protocol, methodName, inParams);
            // The returned object holds no properties, so reading ReturnValue from it throws. In
            // WMI, the out-parameters carry ReturnValue.
            return new ManagementBaseObject();
        }

        /// <summary>path: [\\server\]namespace:Class.Key='value'[,Key2='value2']</summary>
        public ManagementObject(string path)
        {
            this.path = path;
        }

        /// <summary>The instance is looked up on first use, as WMI binds lazily.</summary>
        public PropertyDataCollection Properties
        {
            get
            {
                if (properties == null)
                {
                    Get();
                }
                return properties;
            }
        }

        private IDictionary<string, object> Bind()
        {
            string localPath = path;
            if (localPath.StartsWith(@"\\"))
            {
                // The server part: WMI of this machine answers.
                localPath = localPath.Substring(localPath.IndexOf('\\', 2) + 1);
            }
            int colon = localPath.IndexOf(':');
            int dot = localPath.IndexOf('.', colon + 1);
            if (colon < 0 || dot < 0)
            {
                throw new ManagementException("Invalid object path " + path);
            }
            var keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string pair in localPath.Substring(dot + 1).Split(','))
            {
                int eq = pair.IndexOf('=');
                keys[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim().Trim('\'', '"');
            }
            IDictionary<string, object> values = WmiClasses.GetInstance(localPath.Substring(0, colon), localPath.Substring(colon + 1, dot - colon - 1), keys);
            if (values == null)
            {
                throw new ManagementException("Not found");
            }
            return values;
        }
    }

    public class PropertyDataCollection
    {
        private readonly IDictionary<string, object> values;

        internal PropertyDataCollection(IDictionary<string, object> values)
        {
            this.values = values;
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                object value;
                if (!values.TryGetValue(propertyName, out value))
                {
                    throw new ManagementException("Not found");
                }
                return new PropertyData(propertyName, value);
            }
        }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }
    }

    public class ManagementException : SystemException
    {
        internal ManagementException(string message) : base(message)
        {
        }
    }
}
