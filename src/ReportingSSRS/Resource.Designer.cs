namespace ReportingSSRS {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ReportingSSRS.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string RoleNotFound {
            get {
                return ResourceManager.GetString("RoleNotFound");
            }
        }
        
        internal static string ZENTAVIOContentManagerRoleDescription {
            get {
                return ResourceManager.GetString("ZENTAVIOContentManagerRoleDescription");
            }
        }
        
        internal static string ZENTAVIOReportBuilderRoleDescription {
            get {
                return ResourceManager.GetString("ZENTAVIOReportBuilderRoleDescription");
            }
        }
    }
}
