namespace ReportingSSRS.ReportService2005 {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class WeeklyRecurrence : RecurrencePattern {
        
        private int weeksIntervalField;
        
        private bool weeksIntervalFieldSpecified;
        
        private DaysOfWeekSelector daysOfWeekField;
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public int WeeksInterval {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.weeksIntervalField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.weeksIntervalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool WeeksIntervalSpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.weeksIntervalFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.weeksIntervalFieldSpecified = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public DaysOfWeekSelector DaysOfWeek {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.daysOfWeekField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.daysOfWeekField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class ReportHistorySnapshot {
        
        private string historyIDField;
        
        private System.DateTime creationDateField;
        
        private int sizeField;
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string HistoryID {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.historyIDField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.historyIDField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public System.DateTime CreationDate {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.creationDateField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.creationDateField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public int Size {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.sizeField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.sizeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class DataSourcePrompt {
        
        private string nameField;
        
        private string dataSourceIDField;
        
        private string promptField;
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string Name {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.nameField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.nameField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string DataSourceID {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.dataSourceIDField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.dataSourceIDField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string Prompt {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.promptField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.promptField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class DataSource {
        
        private string nameField;
        
        private DataSourceDefinitionOrReference itemField;
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string Name {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.nameField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DataSourceDefinition", typeof(DataSourceDefinition))]
        [System.Xml.Serialization.XmlElementAttribute("DataSourceReference", typeof(DataSourceReference))]
        [System.Xml.Serialization.XmlElementAttribute("InvalidDataSourceReference", typeof(InvalidDataSourceReference))]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public DataSourceDefinitionOrReference Item {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.itemField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.itemField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class Job {
        
        private string jobIDField;
        
        private string nameField;
        
        private string pathField;
        
        private string descriptionField;
        
        private string machineField;
        
        private string userField;
        
        private System.DateTime startDateTimeField;
        
        private JobActionEnum actionField;
        
        private JobTypeEnum typeField;
        
        private JobStatusEnum statusField;
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string JobID {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.jobIDField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.jobIDField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string Name {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.nameField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.nameField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string Path {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.pathField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.pathField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string Description {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.descriptionField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.descriptionField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string Machine {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.machineField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.machineField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string User {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.userField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.userField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public System.DateTime StartDateTime {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.startDateTimeField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.startDateTimeField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public JobActionEnum Action {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.actionField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.actionField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public JobTypeEnum Type {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.typeField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.typeField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public JobStatusEnum Status {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.statusField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.statusField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class ReportParameter {
        
        private string nameField;
        
        private ParameterTypeEnum typeField;
        
        private bool typeFieldSpecified;
        
        private bool nullableField;
        
        private bool nullableFieldSpecified;
        
        private bool allowBlankField;
        
        private bool allowBlankFieldSpecified;
        
        private bool multiValueField;
        
        private bool multiValueFieldSpecified;
        
        private bool queryParameterField;
        
        private bool queryParameterFieldSpecified;
        
        private string promptField;
        
        private bool promptUserField;
        
        private bool promptUserFieldSpecified;
        
        private string[] dependenciesField;
        
        private bool validValuesQueryBasedField;
        
        private bool validValuesQueryBasedFieldSpecified;
        
        private ValidValue[] validValuesField;
        
        private bool defaultValuesQueryBasedField;
        
        private bool defaultValuesQueryBasedFieldSpecified;
        
        private string[] defaultValuesField;
        
        private ParameterStateEnum stateField;
        
        private bool stateFieldSpecified;
        
        private string errorMessageField;
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string Name {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.nameField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.nameField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public ParameterTypeEnum Type {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.typeField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool TypeSpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.typeFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.typeFieldSpecified = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool Nullable {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.nullableField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.nullableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool NullableSpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.nullableFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.nullableFieldSpecified = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool AllowBlank {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.allowBlankField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.allowBlankField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool AllowBlankSpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.allowBlankFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.allowBlankFieldSpecified = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool MultiValue {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.multiValueField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.multiValueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool MultiValueSpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.multiValueFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.multiValueFieldSpecified = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool QueryParameter {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.queryParameterField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.queryParameterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool QueryParameterSpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.queryParameterFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.queryParameterFieldSpecified = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string Prompt {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.promptField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.promptField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool PromptUser {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.promptUserField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.promptUserField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool PromptUserSpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.promptUserFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.promptUserFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Dependency")]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string[] Dependencies {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.dependenciesField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.dependenciesField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool ValidValuesQueryBased {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.validValuesQueryBasedField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.validValuesQueryBasedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool ValidValuesQueryBasedSpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.validValuesQueryBasedFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.validValuesQueryBasedFieldSpecified = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public ValidValue[] ValidValues {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.validValuesField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.validValuesField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool DefaultValuesQueryBased {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.defaultValuesQueryBasedField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.defaultValuesQueryBasedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool DefaultValuesQueryBasedSpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.defaultValuesQueryBasedFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.defaultValuesQueryBasedFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Value")]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string[] DefaultValues {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.defaultValuesField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.defaultValuesField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public ParameterStateEnum State {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.stateField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.stateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool StateSpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.stateFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.stateFieldSpecified = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string ErrorMessage {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.errorMessageField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.errorMessageField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class DataSourceCredentials {
        
        private string dataSourceNameField;
        
        private string userNameField;
        
        private string passwordField;
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string DataSourceName {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.dataSourceNameField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.dataSourceNameField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string UserName {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.userNameField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.userNameField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string Password {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.passwordField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.passwordField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class Warning {
        
        private string codeField;
        
        private string severityField;
        
        private string objectNameField;
        
        private string objectTypeField;
        
        private string messageField;
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string Code {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.codeField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.codeField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string Severity {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.severityField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.severityField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string ObjectName {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.objectNameField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.objectNameField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string ObjectType {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.objectTypeField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.objectTypeField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string Message {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.messageField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.messageField = value;
            }
        }
    }
}
