// Stands in for the report server's catalog and the ReportService2005 web methods ReportingMgr
// calls: folders, reports (parameters and data sources read from the stored definition), shared
// data sources, item properties, roles with their task lists, item and system policies and
// system properties, all kept in memory. Missing items and invalid requests answer SOAP faults.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace ReportServer
{
    public class Catalog
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Ns = "http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices";
        private static readonly XNamespace ErrorNs = "http://www.microsoft.com/sql/reportingservices";

        private class Item
        {
            public string Path, Type, Definition;
            public Dictionary<string, string> Properties = new Dictionary<string, string>();
            public List<Policy> Policies; // null: inherited from the parent
            public List<KeyValuePair<string, XElement>> DataSources; // a report's: name, definition or reference
            public XElement Contents; // a shared data source's definition
        }

        private class Policy
        {
            public string User;
            public List<string> Roles;
        }

        private class Role
        {
            public string Name, Description;
            public bool System;
            public List<string> Tasks;
        }

        private class Fault : Exception
        {
            public readonly string Code;
            public Fault(string code, string format, params object[] args) : base(string.Format(format, args))
            {
                Code = code;
            }
        }

        // Task ID -> name. The catalog tasks carry the IDs ReportingMgr names; the system tasks,
        // which no caller names, use their names as IDs.
        private static readonly Dictionary<string, string> catalogTasks = new Dictionary<string, string>
        {
            { "E96A7928-F3A5-409d-A6AA-0808172B28CB", "CreateDataSources" },
            { "3246FDF7-16FB-4802-ABFA-76D4F4A8AD62", "CreateFolders" },
            { "E2723F22-E29C-496b-B981-1D775F45FC09", "ConsumeReports" },
            { "88552A24-99BA-46ab-90CD-EF66FD3E444D", "CreateAndSaveReports" },
            { "993C580B-3FBF-444b-B85E-A8DA50ADF40F", "CreateAndSaveLinkedReports" },
            { "1D574E69-B01D-4278-A25A-DEE6B3790F81", "CreateModels" },
            { "2FBF7AE5-0DB6-46f2-B9BB-480794FBC97E", "CreateLinkedReports" },
            { "683665AB-EE4B-4026-99AE-68A9899F8B6E", "DeleteDataSources" },
            { "75D856B8-2FC1-41c9-8DFA-FE0FF6153C20", "DeleteFolders" },
            { "F95F31D0-834A-4c0e-B290-E3E4477908CA", "ExecuteAndViewReports" },
            { "7813C99B-3F84-4d02-930F-72FA3B86024A", "ListAllModelItems" },
            { "B96D28BB-23D0-4a32-B57A-7C12EBDD0704", "ListAllReportServerInfo" },
            { "AD4523AD-09B6-46ab-A7F0-AD1F52449FE1", "ListAllSubscriptions" },
            { "A1BDCA29-F891-418f-BEAA-43E937F800C4", "GenerateModelReports" },
            { "F59546B7-49A1-41de-8E9A-34137F3D677F", "ReadModelItemContentsAndProperties" },
            { "4BF862B5-10D0-4793-B075-802F7775561E", "ListChildren" },
        };
        private static readonly string[] systemTasks =
        {
            "ExecuteReportDefinitions", "ManageJobs", "ManageReportServerProperties", "ManageReportServerSecurity",
            "ManageRoles", "ManageSharedSchedules", "ViewReportServerProperties", "ViewSharedSchedules",
        };

        // The roles a new server has: name | description | task names in the server's order.
        private static readonly string[] builtInRoles =
        {
            "Browser|May view folders and reports.|ConsumeReports ExecuteAndViewReports ListChildren",
            "Content Manager|May manage content in the Report Server.|CreateDataSources CreateFolders ConsumeReports CreateAndSaveReports CreateAndSaveLinkedReports CreateModels CreateLinkedReports DeleteDataSources DeleteFolders ExecuteAndViewReports ListAllModelItems ListAllReportServerInfo ListAllSubscriptions GenerateModelReports ReadModelItemContentsAndProperties ListChildren",
            "My Reports|May publish reports and manage folders, reports and data sources in My Reports.|CreateDataSources CreateFolders CreateAndSaveReports CreateLinkedReports DeleteDataSources DeleteFolders ExecuteAndViewReports ListChildren",
            "Publisher|May publish reports and linked reports to the Report Server.|CreateDataSources CreateFolders CreateAndSaveReports CreateLinkedReports CreateModels ListChildren",
            "Report Builder|May view report definitions.|ConsumeReports CreateAndSaveLinkedReports CreateLinkedReports ExecuteAndViewReports GenerateModelReports ListChildren",
            "System Administrator|View and modify system role assignments, system role definitions, system properties, and shared schedules.|ExecuteReportDefinitions ManageJobs ManageReportServerProperties ManageReportServerSecurity ManageRoles ManageSharedSchedules",
            "System User|View system properties and shared schedules.|ExecuteReportDefinitions ViewReportServerProperties ViewSharedSchedules",
        };

        private readonly SortedDictionary<string, Item> items = new SortedDictionary<string, Item>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Role> roles = new List<Role>();
        private List<Policy> systemPolicies;
        /// <summary>
        /// Only these five system properties exist here, and GetSystemProperties answers from them
        /// alone; the real report server keeps and reports further ones as well, such as
        /// SystemSnapshotLimit.
        /// </summary>
        private readonly Dictionary<string, string> systemProperties = new Dictionary<string, string>
        {
            { "SiteName", "SQL Server Reporting Services" },
            { "EnableMyReports", "False" },
            { "MyReportsRole", "My Reports" },
            { "SessionTimeout", "600" },
            { "EnableRemoteErrors", "False" },
        };

        public Catalog()
        {
            foreach (string line in builtInRoles)
            {
                string[] parts = line.Split('|');
                bool system = systemTasks.Contains(parts[2].Split(' ')[0]);
                roles.Add(new Role
                {
                    Name = parts[0], Description = parts[1], System = system,
                    Tasks = parts[2].Split(' ').Select(name => system ? name : catalogTasks.First(t => t.Value == name).Key).ToList()
                });
            }
            const string admins = @"BUILTIN\Administrators";
            items["/"] = new Item { Path = "/", Type = "Folder", Policies = new List<Policy> { new Policy { User = admins, Roles = new List<string> { "Content Manager" } } } };
            systemPolicies = new List<Policy> { new Policy { User = admins, Roles = new List<string> { "System Administrator" } } };
        }

        /// <summary>Answers one SOAP 1.1 request envelope; a fault comes with HTTP status 500.</summary>
        public string HandleSoap(string envelope, out int status)
        {
            status = 200;
            XElement body;
            try
            {
                XElement request = XDocument.Parse(envelope).Root.Element(Soap + "Body").Elements().First();
                body = new XElement(Ns + (request.Name.LocalName + "Response"), Invoke(request.Name.LocalName, request));
            }
            catch (Exception ex)
            {
                status = 500;
                Fault fault = ex as Fault ?? new Fault("rsInternalError", ex.Message);
                // The fault detail carries only ErrorCode and Message, whereas the real report
                // server's detail also holds elements such as HttpStatus, ProductName and
                // ProductVersion.
                body = new XElement(Soap + "Fault",
                    new XElement("faultcode", "soap:Server"),
                    new XElement("faultstring", fault.Message),
                    new XElement("detail", new XElement(ErrorNs + "ErrorCode", fault.Code), new XElement(ErrorNs + "Message", fault.Message)));
            }
            return new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", body)).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Policies set through SetPolicies and SetSystemPolicies are stored and read back, but no
        /// method checks them against the caller, so every request is carried out; the real report
        /// server answers rsAccessDenied when the caller's roles lack the task the method needs.
        /// </summary>
        private object Invoke(string method, XElement r)
        {
            switch (method)
            {
                case "ListChildren":
                    Item folder = Find(Arg(r, "Item"), "Folder");
                    string prefix = folder.Path == "/" ? "/" : folder.Path + "/";
                    // Each CatalogItem has only Name, Path and Type, unlike the real server's,
                    // which also carry ID, Description, CreationDate, ModifiedDate and CreatedBy
                    // and list only the items the caller may see.
                    return E("CatalogItems", items.Values
                        .Where(i => i.Path != "/" && i.Path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                                    && (Arg(r, "Recursive") == "true" || Parent(i.Path).Equals(folder.Path, StringComparison.OrdinalIgnoreCase)))
                        .Select(i => E("CatalogItem", E("Name", Name(i.Path)), E("Path", i.Path), E("Type", i.Type))));
                case "GetItemType":
                    Item found;
                    return E("Type", items.TryGetValue(Arg(r, "Item"), out found) ? found.Type : "Unknown");
                case "CreateFolder":
                    Add(Arg(r, "Parent"), Arg(r, "Folder"), "Folder", false, r);
                    return null;
                case "CreateReport":
                    string rdl = Encoding.UTF8.GetString(Convert.FromBase64String(Arg(r, "Definition")));
                    XElement root;
                    // The definition is only checked to be well-formed XML, and the response holds
                    // no warnings; the real server validates it against the report definition
                    // schema and returns a Warnings array from CreateReport.
                    try
                    {
                        root = XDocument.Parse(rdl).Root;
                    }
                    catch (Exception ex)
                    {
                        throw new Fault("rsInvalidReportDefinition", "The definition of this report is not valid: {0}", ex.Message);
                    }
                    Item report = Add(Arg(r, "Parent"), Arg(r, "Report"), "Report", Arg(r, "Overwrite") == "true", r);
                    report.Definition = rdl;
                    report.DataSources = Local(root, "DataSources").SelectMany(d => Local(d, "DataSource"))
                        .Select(d => new KeyValuePair<string, XElement>((string)d.Attribute("Name"), ReportDataSource(report, d))).ToList();
                    return null;
                case "CreateDataSource":
                    Add(Arg(r, "Parent"), Arg(r, "DataSource"), "DataSource", Arg(r, "Overwrite") == "true", r).Contents = r.Element(Ns + "Definition");
                    return null;
                case "GetDataSourceContents":
                    XElement contents = new XElement(Find(Arg(r, "DataSource"), "DataSource").Contents);
                    contents.Elements(Ns + "Password").Remove(); // never handed out
                    return contents;
                case "SetDataSourceContents":
                    Find(Arg(r, "DataSource"), "DataSource").Contents = r.Element(Ns + "Definition");
                    return null;
                case "GetItemDataSources":
                    return E("DataSources", Find(Arg(r, "Item"), "Report").DataSources.Select(d => E("DataSource", E("Name", d.Key), d.Value)));
                case "SetItemDataSources":
                    SetItemDataSources(Find(Arg(r, "Item"), "Report"), r);
                    return null;
                case "GetProperties":
                    Item item = Find(Arg(r, "Item"), null);
                    List<string> names = Names(r);
                    // Only Name and the properties callers have set are returned; the real server
                    // also reports built-in properties such as CreationDate, ModifiedDate and
                    // Path.
                    return E("Values", item.Properties.Where(p => names.Count == 0 || names.Contains(p.Key)).Select(p => E("Property", E("Name", p.Key), E("Value", p.Value))));
                case "SetProperties":
                    SetProperties(Find(Arg(r, "Item"), null).Properties, r);
                    return null;
                case "DeleteItem":
                    string path = Find(Arg(r, "Item"), null).Path;
                    if (path == "/")
                    {
                        throw new Fault("rsCannotDeleteRootItem", "The root folder cannot be deleted.");
                    }
                    foreach (string key in items.Keys.Where(k => k.Equals(path, StringComparison.OrdinalIgnoreCase) || k.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase)).ToList())
                    {
                        items.Remove(key);
                    }
                    return null;
                case "GetReportParameters":
                    // Each parameter comes with only Name, Type and Prompt, and the request's
                    // ForRendering, Values and other arguments are ignored; the real server also
                    // reports Nullable, AllowBlank, MultiValue, default values and valid values.
                    return E("Parameters", Local(XDocument.Parse(Find(Arg(r, "Report"), "Report").Definition).Root, "ReportParameters")
                        .SelectMany(p => Local(p, "ReportParameter"))
                        .Select(p => E("ReportParameter", E("Name", (string)p.Attribute("Name")),
                            E("Type", Local(p, "DataType").Select(t => t.Value).FirstOrDefault() ?? "String"),
                            Local(p, "Prompt").Select(t => E("Prompt", t.Value)))));
                case "ListRoles":
                    string scope = Arg(r, "SecurityScope");
                    return E("Roles", roles.Where(x => scope == "All" || x.System == (scope == "System"))
                        .Select(x => E("Role", E("Name", x.Name), E("Description", x.Description))));
                case "GetRoleProperties":
                    Role role = FindRole(Arg(r, "Name"));
                    return new object[]
                    {
                        E("Tasks", role.Tasks.Select(id => E("Task", E("TaskID", id), E("Name", role.System ? id : catalogTasks[id])))),
                        E("Description", role.Description)
                    };
                case "CreateRole":
                    CreateRole(r);
                    return null;
                case "GetPolicies":
                    Item secured = Find(Arg(r, "Item"), null), from = secured;
                    while (from.Policies == null)
                    {
                        from = items[Parent(from.Path)];
                    }
                    return new object[] { Policies(from.Policies), E("InheritParent", secured.Policies == null ? "true" : "false") };
                case "SetPolicies":
                    // Group and user names are stored as given; the real server resolves each one
                    // to an account and faults with rsUnknownUserName when it cannot.
                    Find(Arg(r, "Item"), null).Policies = ReadPolicies(r, false);
                    return null;
                case "GetSystemPolicies":
                    return Policies(systemPolicies);
                case "SetSystemPolicies":
                    systemPolicies = ReadPolicies(r, true);
                    return null;
                case "GetSystemProperties":
                    List<string> wanted = Names(r);
                    return E("Values", systemProperties.Where(p => wanted.Count == 0 || wanted.Contains(p.Key)).Select(p => E("Property", E("Name", p.Key), E("Value", p.Value))));
                case "SetSystemProperties":
                    SetProperties(systemProperties, r);
                    if (string.Equals(systemProperties["EnableMyReports"], "true", StringComparison.OrdinalIgnoreCase))
                    {
                        // The users' folders and the My Reports folder come with the feature.
                        foreach (string name in new[] { "Users Folders", "My Reports" })
                        {
                            if (!items.ContainsKey("/" + name))
                            {
                                Add("/", name, "Folder", false, null);
                            }
                        }
                    }
                    return null;
                default:
                    throw new Fault("rsNotSupported", "The web method {0} is not supported.", method);
            }
        }

        private static XElement E(string name, params object[] content)
        {
            return new XElement(Ns + name, content);
        }

        private static string Arg(XElement r, string name)
        {
            XElement e = r.Element(Ns + name);
            return e == null ? null : e.Value;
        }

        private static IEnumerable<XElement> Local(XElement e, string localName)
        {
            return e.Elements().Where(c => c.Name.LocalName == localName);
        }

        private static string Parent(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash <= 0 ? "/" : path.Substring(0, slash);
        }

        private static string Name(string path)
        {
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        private static List<string> Names(XElement r)
        {
            XElement list = r.Element(Ns + "Properties");
            return list == null ? new List<string>() : list.Elements(Ns + "Property").Select(p => Arg(p, "Name")).ToList();
        }

        private Item Find(string path, string type)
        {
            Item item;
            if (path == null || !items.TryGetValue(path, out item))
            {
                throw new Fault("rsItemNotFound", "The item '{0}' cannot be found.", path);
            }
            if (type != null && item.Type != type)
            {
                throw new Fault("rsWrongItemType", "The operation is not supported for the item '{0}' of type {1}.", path, item.Type);
            }
            return item;
        }

        private Item Add(string parent, string name, string type, bool overwrite, XElement r)
        {
            Find(parent, "Folder");
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(new[] { '/', '\\', ':', '?', ';', '@', '&', '=', '+', '$', ',', '*', '<', '>', '|', '"' }) >= 0)
            {
                throw new Fault("rsInvalidItemName", "The name of the item '{0}' is not valid.", name);
            }
            string path = (parent == "/" ? "" : parent) + "/" + name;
            Item item;
            if (items.TryGetValue(path, out item))
            {
                if (!overwrite || item.Type != type)
                {
                    throw new Fault("rsItemAlreadyExists", "The item '{0}' already exists.", path);
                }
                return item; // replaced in place: properties and policies stay
            }
            item = items[path] = new Item { Path = path, Type = type };
            item.Properties["Name"] = name;
            if (r != null)
            {
                SetProperties(item.Properties, r);
            }
            return item;
        }

        private static void SetProperties(Dictionary<string, string> properties, XElement r)
        {
            XElement list = r.Element(Ns + "Properties");
            foreach (XElement p in list == null ? Enumerable.Empty<XElement>() : list.Elements(Ns + "Property"))
            {
                properties[Arg(p, "Name")] = Arg(p, "Value") ?? string.Empty;
            }
        }

        /// <summary>A data source of a report definition: an embedded definition or a reference to a shared one.</summary>
        private XElement ReportDataSource(Item report, XElement d)
        {
            string reference = Local(d, "DataSourceReference").Select(x => x.Value).FirstOrDefault();
            if (reference != null)
            {
                // A relative reference names a data source in the report's folder.
                string path = reference.StartsWith("/") ? reference : (Parent(report.Path) == "/" ? "" : Parent(report.Path)) + "/" + reference;
                Item shared;
                return items.TryGetValue(path, out shared) && shared.Type == "DataSource"
                    ? E("DataSourceReference", E("Reference", shared.Path)) : E("InvalidDataSourceReference");
            }
            XElement connection = Local(d, "ConnectionProperties").FirstOrDefault() ?? new XElement("none");
            Func<string, string> value = name => Local(connection, name).Select(x => x.Value).FirstOrDefault();
            return E("DataSourceDefinition", E("Extension", value("DataProvider")), E("ConnectString", value("ConnectString")),
                E("CredentialRetrieval", value("IntegratedSecurity") == "true" ? "Integrated" : value("Prompt") != null ? "Prompt" : "None"),
                E("Enabled", "true"));
        }

        private void SetItemDataSources(Item report, XElement r)
        {
            foreach (XElement d in r.Element(Ns + "DataSources").Elements(Ns + "DataSource"))
            {
                string name = Arg(d, "Name");
                int index = report.DataSources.FindIndex(x => string.Equals(x.Key, name, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                {
                    throw new Fault("rsDataSourceNotFound", "The data source '{0}' cannot be found.", name);
                }
                XElement value = d.Elements().First(x => x.Name != Ns + "Name");
                if (value.Name == Ns + "DataSourceReference")
                {
                    value = E("DataSourceReference", E("Reference", Find(Arg(value, "Reference"), "DataSource").Path));
                }
                report.DataSources[index] = new KeyValuePair<string, XElement>(report.DataSources[index].Key, value);
            }
        }

        private Role FindRole(string name)
        {
            Role role = roles.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            if (role == null)
            {
                throw new Fault("rsUnknownRoleName", "The role '{0}' cannot be found.", name);
            }
            return role;
        }

        private void CreateRole(XElement r)
        {
            string name = Arg(r, "Name");
            if (roles.Any(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new Fault("rsRoleAlreadyExists", "The role '{0}' already exists.", name);
            }
            List<string> tasks = r.Element(Ns + "Tasks").Elements(Ns + "Task").Select(t => Arg(t, "TaskID")).ToList();
            string unknown = tasks.FirstOrDefault(t => !catalogTasks.ContainsKey(t) && !systemTasks.Contains(t));
            if (unknown != null)
            {
                throw new Fault("rsUnknownTaskId", "The task '{0}' cannot be found.", unknown);
            }
            bool system = tasks.Count > 0 && systemTasks.Contains(tasks[0]);
            if (tasks.Count == 0 || tasks.Any(t => systemTasks.Contains(t) != system))
            {
                throw new Fault("rsMixedTasks", "A role must hold at least one task, all of one security scope.");
            }
            roles.Add(new Role { Name = name, Description = Arg(r, "Description"), System = system, Tasks = tasks });
        }

        private XElement Policies(List<Policy> policies)
        {
            return E("Policies", policies.Select(p => E("Policy", E("GroupUserName", p.User),
                E("Roles", p.Roles.Select(name => E("Role", E("Name", name), E("Description", FindRole(name).Description)))))));
        }

        private List<Policy> ReadPolicies(XElement r, bool system)
        {
            var policies = new List<Policy>();
            foreach (XElement p in r.Element(Ns + "Policies").Elements(Ns + "Policy"))
            {
                var policy = new Policy { User = Arg(p, "GroupUserName"), Roles = new List<string>() };
                if (policies.Any(x => string.Equals(x.User, policy.User, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new Fault("rsInvalidPolicyDefinition", "The user or group name '{0}' appears more than once in the policy.", policy.User);
                }
                foreach (XElement x in p.Element(Ns + "Roles").Elements(Ns + "Role"))
                {
                    Role role = FindRole(Arg(x, "Name"));
                    if (role.System != system)
                    {
                        throw new Fault("rsWrongRoleType", "The role '{0}' cannot be used here.", role.Name);
                    }
                    policy.Roles.Add(role.Name);
                }
                policies.Add(policy);
            }
            return policies;
        }

        /// <summary>What the server holds, as plain text.</summary>
        public string Dump()
        {
            var text = new StringBuilder();
            Func<List<Policy>, string> policies = list => string.Join("; ", list.Select(p => p.User + ": " + string.Join(", ", p.Roles)));
            foreach (Item item in items.Values)
            {
                text.AppendFormat("{0} [{1}]", item.Path, item.Type);
                foreach (var p in item.Properties.Where(p => p.Key != "Name"))
                {
                    text.AppendFormat(" {0}={1}", p.Key, p.Value);
                }
                text.AppendLine();
                if (item.Contents != null)
                {
                    text.AppendFormat("    {0}, credentials {1}{2}\n", Arg(item.Contents, "ConnectString"), Arg(item.Contents, "CredentialRetrieval") ?? "Prompt",
                        Arg(item.Contents, "UserName") == null ? "" : " as " + Arg(item.Contents, "UserName"));
                }
                foreach (var d in item.DataSources ?? new List<KeyValuePair<string, XElement>>())
                {
                    text.AppendFormat("    data source {0}: {1}\n", d.Key, d.Value.Name.LocalName == "DataSourceReference" ? Arg(d.Value, "Reference") : d.Value.Name.LocalName);
                }
                if (item.Definition != null)
                {
                    text.AppendFormat("    parameters: {0}\n", string.Join(", ", Local(XDocument.Parse(item.Definition).Root, "ReportParameters").SelectMany(p => Local(p, "ReportParameter")).Select(p => (string)p.Attribute("Name"))));
                }
                if (item.Policies != null)
                {
                    text.AppendFormat("    policies: {0}\n", policies(item.Policies));
                }
            }
            text.AppendFormat("System policies: {0}\n", policies(systemPolicies));
            text.AppendFormat("System properties: {0}\n", string.Join(", ", systemProperties.Select(p => p.Key + "=" + p.Value)));
            foreach (Role role in roles)
            {
                text.AppendFormat("Role {0} ({1}): {2} tasks\n", role.Name, role.System ? "system" : "catalog", role.Tasks.Count);
            }
            return text.ToString();
        }
    }
}
