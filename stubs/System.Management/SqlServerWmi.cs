// Stands in for SQL Server's WMI provider (\\HOST\root\Microsoft\SqlServer\ComputerManagementNN):
// the classes ServerNetworkProtocol and ServerSettingsGeneralFlag of the SQL Server stand-in's
// instances on that host, read from and written to their instance settings.
using System.Collections.Generic;
using System.Linq;
using SqlServerStandIn;

namespace System.Management
{
    internal static class SqlServerWmi
    {
        private const string NamespacePrefix = @"root\Microsoft\SqlServer\ComputerManagement";

        /// <summary>The instances of a class in a scope; throws ManagementException as WMI does.</summary>
        internal static List<ManagementObject> Instances(string scopePath, string className)
        {
            if (!scopePath.StartsWith(@"\\") || scopePath.IndexOf('\\', 2) < 0)
            {
                throw new ManagementException("Invalid namespace " + scopePath);
            }
            string host = scopePath.Substring(2, scopePath.IndexOf('\\', 2) - 2);
            string wmiNamespace = scopePath.Substring(host.Length + 3);
            if (!wmiNamespace.StartsWith(NamespacePrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new ManagementException("Invalid namespace " + wmiNamespace);
            }
            // ComputerManagement is SQL Server 2005 (9), ComputerManagementNN version NN.
            string suffix = wmiNamespace.Substring(NamespacePrefix.Length);
            string major = suffix.Length == 0 ? "9" : suffix;
            List<InstanceSettings> instances = InstanceSettings.All()
                .Where(i => string.Equals(i.Host, host, StringComparison.OrdinalIgnoreCase)
                            || (InstanceSettings.IsLocalHost(host) && i.IsLocal))
                .ToList();
            if (instances.Count == 0)
            {
                throw new ManagementException("The RPC server is unavailable: " + host);
            }
            instances = instances.Where(i => i.Version.Split('.')[0] == major).ToList();
            if (instances.Count == 0)
            {
                throw new ManagementException("Invalid namespace " + wmiNamespace);
            }

            var result = new List<ManagementObject>();
            foreach (InstanceSettings instance in instances)
            {
                if (string.Equals(className, "ServerNetworkProtocol", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (InstanceSettings.Protocol protocol in instance.Protocols)
                    {
                        result.Add(new ManagementObject(instance, protocol));
                    }
                }
                else if (string.Equals(className, "ServerSettingsGeneralFlag", StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(new ManagementObject(instance, null));
                }
                else
                {
                    throw new ManagementException("Invalid class " + className);
                }
            }
            return result;
        }

        internal static IDictionary<string, object> Properties(InstanceSettings instance, InstanceSettings.Protocol protocol)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { "InstanceName", instance.Name } };
            if (protocol != null)
            {
                // Only InstanceName, ProtocolName and Enabled are set in this stub; SQL Server's
                // ServerNetworkProtocol class also has other properties such as
                // ProtocolDisplayName.
                values["ProtocolName"] = protocol.Name;
                values["Enabled"] = protocol.Enabled;
            }
            else
            {
                // Each instance gets a single flag, ForceEncryption, in this stub; SQL Server's
                // provider also lists other flags such as HideInstance.
                values["FlagName"] = "ForceEncryption";
                values["FlagValue"] = instance.ForceEncryption;
            }
            return values;
        }

        /// <summary>SetEnable / SetDisable of a protocol, SetValue of the flag; saved in the instance's settings.</summary>
        internal static void Invoke(InstanceSettings instance, InstanceSettings.Protocol protocol, string method, ManagementBaseObject inParams)
        {
            InstanceSettings current = InstanceSettings.Load(instance.Folder);
            if (protocol != null && (method == "SetEnable" || method == "SetDisable"))
            {
                current.Protocols.First(p => p.Name == protocol.Name).Enabled = method == "SetEnable";
            }
            else if (protocol == null && method == "SetValue")
            {
                current.ForceEncryption = (bool)inParams["Value"];
            }
            else
            {
                throw new ManagementException("Invalid method " + method);
            }
            current.Save();
        }
    }
}
