namespace ReportingSSRS.ReportService2005 {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class DataSetDefinition {
        
        private Field[] fieldsField;
        
        private QueryDefinition queryField;
        
        private SensitivityEnum caseSensitivityField;
        
        private bool caseSensitivityFieldSpecified;
        
        private string collationField;
        
        private SensitivityEnum accentSensitivityField;
        
        private bool accentSensitivityFieldSpecified;
        
        private SensitivityEnum kanatypeSensitivityField;
        
        private bool kanatypeSensitivityFieldSpecified;
        
        private SensitivityEnum widthSensitivityField;
        
        private bool widthSensitivityFieldSpecified;
        
        private string nameField;
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public Field[] Fields {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.fieldsField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.fieldsField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public QueryDefinition Query {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.queryField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.queryField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public SensitivityEnum CaseSensitivity {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.caseSensitivityField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.caseSensitivityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool CaseSensitivitySpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.caseSensitivityFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.caseSensitivityFieldSpecified = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string Collation {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.collationField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.collationField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public SensitivityEnum AccentSensitivity {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.accentSensitivityField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.accentSensitivityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool AccentSensitivitySpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.accentSensitivityFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.accentSensitivityFieldSpecified = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public SensitivityEnum KanatypeSensitivity {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.kanatypeSensitivityField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.kanatypeSensitivityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool KanatypeSensitivitySpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.kanatypeSensitivityFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.kanatypeSensitivityFieldSpecified = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public SensitivityEnum WidthSensitivity {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.widthSensitivityField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.widthSensitivityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool WidthSensitivitySpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.widthSensitivityFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.widthSensitivityFieldSpecified = value;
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
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class DataRetrievalPlan {
        
        private DataSourceDefinitionOrReference itemField;
        
        private DataSetDefinition dataSetField;
        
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
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public DataSetDefinition DataSet {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.dataSetField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.dataSetField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class DataSourceDefinition : DataSourceDefinitionOrReference {
        
        private string extensionField;
        
        private string connectStringField;
        
        private bool useOriginalConnectStringField;
        
        private bool originalConnectStringExpressionBasedField;
        
        private CredentialRetrievalEnum credentialRetrievalField;
        
        private bool windowsCredentialsField;
        
        private bool impersonateUserField;
        
        private bool impersonateUserFieldSpecified;
        
        private string promptField;
        
        private string userNameField;
        
        private string passwordField;
        
        private bool enabledField;
        
        private bool enabledFieldSpecified;
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string Extension {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.extensionField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.extensionField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string ConnectString {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.connectStringField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.connectStringField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool UseOriginalConnectString {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.useOriginalConnectStringField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.useOriginalConnectStringField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool OriginalConnectStringExpressionBased {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.originalConnectStringExpressionBasedField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.originalConnectStringExpressionBasedField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public CredentialRetrievalEnum CredentialRetrieval {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.credentialRetrievalField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.credentialRetrievalField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool WindowsCredentials {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.windowsCredentialsField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.windowsCredentialsField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool ImpersonateUser {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.impersonateUserField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.impersonateUserField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool ImpersonateUserSpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.impersonateUserFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.impersonateUserFieldSpecified = value;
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
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool Enabled {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.enabledField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.enabledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool EnabledSpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.enabledFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.enabledFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class Schedule {
        
        private string scheduleIDField;
        
        private string nameField;
        
        private ScheduleDefinition definitionField;
        
        private string descriptionField;
        
        private string creatorField;
        
        private System.DateTime nextRunTimeField;
        
        private bool nextRunTimeFieldSpecified;
        
        private System.DateTime lastRunTimeField;
        
        private bool lastRunTimeFieldSpecified;
        
        private bool referencesPresentField;
        
        private ScheduleStateEnum stateField;
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public string ScheduleID {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.scheduleIDField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.scheduleIDField = value;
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
        public ScheduleDefinition Definition {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.definitionField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.definitionField = value;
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
        public string Creator {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.creatorField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.creatorField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public System.DateTime NextRunTime {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.nextRunTimeField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.nextRunTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool NextRunTimeSpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.nextRunTimeFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.nextRunTimeFieldSpecified = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public System.DateTime LastRunTime {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.lastRunTimeField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.lastRunTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool LastRunTimeSpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.lastRunTimeFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.lastRunTimeFieldSpecified = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool ReferencesPresent {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.referencesPresentField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.referencesPresentField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public ScheduleStateEnum State {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.stateField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.stateField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class ScheduleDefinition : ScheduleDefinitionOrReference {
        
        private System.DateTime startDateTimeField;
        
        private System.DateTime endDateField;
        
        private bool endDateFieldSpecified;
        
        private RecurrencePattern itemField;
        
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
        public System.DateTime EndDate {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.endDateField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.endDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool EndDateSpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.endDateFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.endDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DailyRecurrence", typeof(DailyRecurrence))]
        [System.Xml.Serialization.XmlElementAttribute("MinuteRecurrence", typeof(MinuteRecurrence))]
        [System.Xml.Serialization.XmlElementAttribute("MonthlyDOWRecurrence", typeof(MonthlyDOWRecurrence))]
        [System.Xml.Serialization.XmlElementAttribute("MonthlyRecurrence", typeof(MonthlyRecurrence))]
        [System.Xml.Serialization.XmlElementAttribute("WeeklyRecurrence", typeof(WeeklyRecurrence))]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public RecurrencePattern Item {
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
    public class MonthlyDOWRecurrence : RecurrencePattern {
        
        private WeekNumberEnum whichWeekField;
        
        private bool whichWeekFieldSpecified;
        
        private DaysOfWeekSelector daysOfWeekField;
        
        private MonthsOfYearSelector monthsOfYearField;
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public WeekNumberEnum WhichWeek {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.whichWeekField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.whichWeekField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool WhichWeekSpecified {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.whichWeekFieldSpecified;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.whichWeekFieldSpecified = value;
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
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public MonthsOfYearSelector MonthsOfYear {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.monthsOfYearField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.monthsOfYearField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class DaysOfWeekSelector {
        
        private bool sundayField;
        
        private bool mondayField;
        
        private bool tuesdayField;
        
        private bool wednesdayField;
        
        private bool thursdayField;
        
        private bool fridayField;
        
        private bool saturdayField;
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool Sunday {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.sundayField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.sundayField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool Monday {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.mondayField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.mondayField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool Tuesday {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.tuesdayField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.tuesdayField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool Wednesday {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.wednesdayField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.wednesdayField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool Thursday {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.thursdayField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.thursdayField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool Friday {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.fridayField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.fridayField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool Saturday {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.saturdayField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.saturdayField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class MonthsOfYearSelector {
        
        private bool januaryField;
        
        private bool februaryField;
        
        private bool marchField;
        
        private bool aprilField;
        
        private bool mayField;
        
        private bool juneField;
        
        private bool julyField;
        
        private bool augustField;
        
        private bool septemberField;
        
        private bool octoberField;
        
        private bool novemberField;
        
        private bool decemberField;
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool January {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.januaryField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.januaryField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool February {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.februaryField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.februaryField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool March {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.marchField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.marchField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool April {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.aprilField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.aprilField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool May {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.mayField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.mayField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool June {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.juneField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.juneField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool July {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.julyField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.julyField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool August {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.augustField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.augustField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool September {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.septemberField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.septemberField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool October {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.octoberField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.octoberField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool November {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.novemberField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.novemberField = value;
            }
        }
        
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public bool December {
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            get {
                return this.decemberField;
            }
            [System.Runtime.InteropServices.ComVisibleAttribute(false)]
            set {
                this.decemberField = value;
            }
        }
    }
}
