// The web methods of the ReportingService2005 proxy that ReportingMgr calls (generated code).
namespace ReportingSSRS.ReportService2005 {
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;
    using System.Xml.Serialization;

    public partial class ReportingService2005 {
        /// <summary>
        /// In document/literal wrapped style the arguments go inside one element named after the
        /// operation in Ns.Value, and the SOAPAction is Ns.Value followed by "/ListChildren". Every
        /// method in this file uses the same attribute shape.
        /// </summary>
        [SoapDocumentMethodAttribute(Ns.Value + "/ListChildren", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlArrayAttribute("CatalogItems")]
        public CatalogItem[] ListChildren(string Item, bool Recursive) {
            // Invoke finds this method's SOAP metadata by the name it is given, so the string must
            // equal the C# method name. Arguments are matched to parameters by position, so
            // ListChildren("/", true) sends Item "/" and Recursive true.
            object[] results = this.Invoke("ListChildren", new object[] {Item, Recursive});
            // Invoke's array holds the return value first and then any out values. There are no
            // out values here, so only results[0] is read and cast to the array type.
            return ((CatalogItem[])(results[0]));
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/GetItemType", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("Type")]
        public ItemTypeEnum GetItemType(string Item) {
            object[] results = this.Invoke("GetItemType", new object[] {Item});
            // The result arrives boxed, so this cast unboxes it to ItemTypeEnum; it is read from
            // the response element named Type.
            return ((ItemTypeEnum)(results[0]));
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/CreateFolder", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void CreateFolder(string Folder, string Parent, Property[] Properties) {
            // The response carries no values, so Invoke's result is discarded. An error response
            // from the server is thrown by Invoke as a SoapException, which is the only failure
            // signal a void call like this gives.
            this.Invoke("CreateFolder", new object[] {Folder, Parent, Properties});
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/CreateReport", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlArrayAttribute("Warnings")]
        public Warning[] CreateReport(string Report, string Parent, bool Overwrite, byte[] Definition, Property[] Properties) {
            // Definition is a byte array, which XmlSerializer sends as base64 text; the Warning
            // array in results[0] is the only result.
            object[] results = this.Invoke("CreateReport", new object[] {Report, Parent, Overwrite, Definition, Properties});
            return ((Warning[])(results[0]));
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/CreateDataSource", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void CreateDataSource(string DataSource, string Parent, bool Overwrite, DataSourceDefinition Definition, Property[] Properties) {
            // Definition is typed as the concrete DataSourceDefinition, so this parameter needs no
            // choice between subtypes.
            this.Invoke("CreateDataSource", new object[] {DataSource, Parent, Overwrite, Definition, Properties});
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/GetDataSourceContents", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("Definition")]
        public DataSourceDefinition GetDataSourceContents(string DataSource) {
            object[] results = this.Invoke("GetDataSourceContents", new object[] {DataSource});
            // A null in results[0] stays null through this reference cast.
            return ((DataSourceDefinition)(results[0]));
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/SetDataSourceContents", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void SetDataSourceContents(string DataSource, DataSourceDefinition Definition) {
            this.Invoke("SetDataSourceContents", new object[] {DataSource, Definition});
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/GetItemDataSources", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlArrayAttribute("DataSources")]
        public DataSource[] GetItemDataSources(string Item) {
            object[] results = this.Invoke("GetItemDataSources", new object[] {Item});
            // The response's DataSources element is read into this array, as the XmlArray
            // attribute on the return value directs.
            return ((DataSource[])(results[0]));
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/SetItemDataSources", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void SetItemDataSources(string Item, DataSource[] DataSources) {
            // The whole DataSources array goes out in a single request.
            this.Invoke("SetItemDataSources", new object[] {Item, DataSources});
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/GetProperties", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlArrayAttribute("Values")]
        public Property[] GetProperties(string Item, Property[] Properties) {
            // The Properties array is sent with the request, and a separate array comes back in
            // results[0].
            object[] results = this.Invoke("GetProperties", new object[] {Item, Properties});
            return ((Property[])(results[0]));
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/SetProperties", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void SetProperties(string Item, Property[] Properties) {
            this.Invoke("SetProperties", new object[] {Item, Properties});
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/DeleteItem", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void DeleteItem(string Item) {
            // As with the other void methods, success means only that Invoke threw no exception.
            this.Invoke("DeleteItem", new object[] {Item});
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/GetReportParameters", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlArrayAttribute("Parameters")]
        public ReportParameter[] GetReportParameters(string Report, string HistoryID, bool ForRendering, ParameterValue[] Values, DataSourceCredentials[] Credentials) {
            // The five arguments sit in parameter order. A null array or string still takes its
            // slot, so positions never shift.
            object[] results = this.Invoke("GetReportParameters", new object[] {Report, HistoryID, ForRendering, Values, Credentials});
            return ((ReportParameter[])(results[0]));
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/ListRoles", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlArrayAttribute("Roles")]
        public Role[] ListRoles(SecurityScopeEnum SecurityScope) {
            object[] results = this.Invoke("ListRoles", new object[] {SecurityScope});
            return ((Role[])(results[0]));
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/CreateRole", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void CreateRole(string Name, string Description, Task[] Tasks) {
            // Tasks is sent as an array of Task objects, each with its TaskID, Name and
            // Description.
            this.Invoke("CreateRole", new object[] {Name, Description, Tasks});
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/GetRoleProperties", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlArrayAttribute("Tasks")]
        public Task[] GetRoleProperties(string Name, out string Description) {
            // Only Name is sent, because Description is an out parameter and has no place in the
            // request.
            object[] results = this.Invoke("GetRoleProperties", new object[] {Name});
            // Out values follow the return value in Invoke's array: results[0] is the Task array
            // and results[1] is the Description string.
            Description = ((string)(results[1]));
            return ((Task[])(results[0]));
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/GetPolicies", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlArrayAttribute("Policies")]
        public Policy[] GetPolicies(string Item, out bool InheritParent) {
            object[] results = this.Invoke("GetPolicies", new object[] {Item});
            // Same layout with an out bool: results[1] is unboxed to bool, and results[0] below
            // holds the policies.
            InheritParent = ((bool)(results[1]));
            return ((Policy[])(results[0]));
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/SetPolicies", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void SetPolicies(string Item, Policy[] Policies) {
            this.Invoke("SetPolicies", new object[] {Item, Policies});
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/GetSystemPolicies", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlArrayAttribute("Policies")]
        public Policy[] GetSystemPolicies() {
            // With no parameters an empty argument array is passed, and the wrapped request
            // element is still sent.
            object[] results = this.Invoke("GetSystemPolicies", new object[] {});
            return ((Policy[])(results[0]));
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/SetSystemPolicies", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void SetSystemPolicies(Policy[] Policies) {
            this.Invoke("SetSystemPolicies", new object[] {Policies});
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/GetSystemProperties", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlArrayAttribute("Values")]
        public Property[] GetSystemProperties(Property[] Properties) {
            // Mirrors GetProperties without an item argument.
            object[] results = this.Invoke("GetSystemProperties", new object[] {Properties});
            return ((Property[])(results[0]));
        }

        [SoapDocumentMethodAttribute(Ns.Value + "/SetSystemProperties", RequestNamespace=Ns.Value, ResponseNamespace=Ns.Value, Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void SetSystemProperties(Property[] Properties) {
            // Sends the array and returns nothing; an error from the server surfaces as an
            // exception from Invoke.
            this.Invoke("SetSystemProperties", new object[] {Properties});
        }
    }
}
