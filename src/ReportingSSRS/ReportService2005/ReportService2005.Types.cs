// The data types, delegates and event fields of the ReportingService2005 proxy (generated code,
// kept to the members this assembly uses).
namespace ReportingSSRS.ReportService2005 {
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Xml.Serialization;

    /// <summary>
    /// Every XmlType and SoapDocumentMethod attribute in the proxy reads this constant, which keeps
    /// element names and action URIs in one namespace; a different value would make the server and
    /// the serializer disagree on every element.
    /// </summary>
    internal static class Ns {
        internal const string Value = "http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices";
    }

    /// <summary>
    /// A member-less base for a value that can be any of three kinds. The XmlInclude attributes
    /// tell XmlSerializer about the subtypes, so an instance of any of them can be written and read
    /// where this base is declared, with xsi:type naming the concrete type. Without its XmlInclude,
    /// serializing that subtype throws InvalidOperationException.
    /// </summary>
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    [XmlInclude(typeof(DataSourceDefinition))]
    [XmlInclude(typeof(DataSourceReference))]
    [XmlInclude(typeof(InvalidDataSourceReference))]
    public class DataSourceDefinitionOrReference {
    }

    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public class DataSourceReference : DataSourceDefinitionOrReference {
        /// <summary>
        /// Carries the data source as one string; the type itself tells the serializer that this is
        /// the reference form.
        /// </summary>
        public string Reference { get; set; }
    }

    /// <summary>
    /// Has no members, so on the wire it is only its xsi:type; its whole value lies in which type
    /// it is.
    /// </summary>
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public class InvalidDataSourceReference : DataSourceDefinitionOrReference {
    }

    /// <summary>
    /// Has no members and no listed subtypes, so an instance serializes as an empty element.
    /// </summary>
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public class ExpirationDefinition {
    }

    /// <summary>
    /// ScheduleDefinition is the only registered subtype, so it is the only derived type the
    /// serializer accepts in place of this base.
    /// </summary>
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    [XmlInclude(typeof(ScheduleDefinition))]
    public class ScheduleDefinitionOrReference {
    }

    /// <summary>
    /// Registers five recurrence kinds; a pattern is written with xsi:type set to whichever of them
    /// the object is, e.g. a DailyRecurrence goes out as an element typed DailyRecurrence that
    /// carries DaysInterval.
    /// </summary>
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    [XmlInclude(typeof(MinuteRecurrence))]
    [XmlInclude(typeof(DailyRecurrence))]
    [XmlInclude(typeof(WeeklyRecurrence))]
    [XmlInclude(typeof(MonthlyRecurrence))]
    [XmlInclude(typeof(MonthlyDOWRecurrence))]
    public class RecurrencePattern {
    }

    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public class MinuteRecurrence : RecurrencePattern {
        /// <summary>
        /// An int with no matching Specified flag, so XmlSerializer always emits it, 0 included.
        /// </summary>
        public int MinutesInterval { get; set; }
    }

    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public class DailyRecurrence : RecurrencePattern {
        public int DaysInterval { get; set; }
    }

    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public class MonthlyRecurrence : RecurrencePattern {
        /// <summary>
        /// Days is plain text rather than a number, so whatever string is set is sent unchanged and
        /// checked only by the server.
        /// </summary>
        public string Days { get; set; }
        public MonthsOfYearSelector MonthsOfYear { get; set; }
    }

    /// <summary>
    /// A Name and Alias pair; each is an optional string, and a null one is left out of the XML.
    /// </summary>
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public class Field {
        public string Alias { get; set; }
        public string Name { get; set; }
    }

    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public class QueryDefinition {
        /// <summary>
        /// CommandType is a free string here, not an enum, so its value passes through unchecked.
        /// </summary>
        public string CommandType { get; set; }
        public string CommandText { get; set; }
    }

    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public class ValidValue {
        public string Label { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The form in which GetReportParameters takes parameter values; each entry pairs a parameter
    /// Name with a Value and a Label.
    /// </summary>
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public class ParameterValue {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Label { get; set; }
    }

    /// <summary>
    /// ListChildren returns an array of these; Type arrives as the ItemTypeEnum member whose name
    /// matches the text in the response.
    /// </summary>
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public class CatalogItem {
        public string Name { get; set; }
        public string Path { get; set; }
        public ItemTypeEnum Type { get; set; }
    }

    /// <summary>
    /// The Name/Value pair that GetProperties, SetProperties, GetSystemProperties and
    /// SetSystemProperties all exchange as arrays.
    /// </summary>
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public class Property {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// CreateRole takes an array of these, and GetRoleProperties returns one.
    /// </summary>
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public class Task {
        public string TaskID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public class Role {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Pairs a GroupUserName with an array of Role; GetPolicies, SetPolicies and their system
    /// counterparts pass arrays of these.
    /// </summary>
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public class Policy {
        public string GroupUserName { get; set; }
        public Role[] Roles { get; set; }
    }

    /// <summary>
    /// XmlSerializer writes each enum value as its member name, not its number. In these enums,
    /// renaming a member changes what is sent and received, while reordering members does not.
    /// </summary>
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public enum SensitivityEnum { True, False, Auto }
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public enum CredentialRetrievalEnum { Prompt, Store, Integrated, None }
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public enum JobActionEnum { Render, BatchRender, ReportHistoryCreation, ExecutionCreation }
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public enum JobTypeEnum { User, System }
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public enum JobStatusEnum { New, Running, CancelRequested }
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public enum ParameterTypeEnum { Boolean, DateTime, Integer, Float, String }
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public enum ParameterStateEnum { HasValidValue, MissingValidValue, HasOutstandingDependencies, DynamicValuesUnavailable }
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public enum ScheduleStateEnum { Ready, Running, Paused, Expired, Failing }
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public enum WeekNumberEnum { FirstWeek, SecondWeek, ThirdWeek, FourthWeek, LastWeek }
    /// <summary>
    /// The members follow the same order as REPORTS_TYPE in ReportingCommon, which starts at
    /// Unknown = 0, so the numbers match member by member. That alignment is what makes a numeric
    /// cast between the two give the matching member; for example, DataSource is 5 in both.
    /// Inserting a member in only one of them breaks the match.
    /// </summary>
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public enum ItemTypeEnum { Unknown, Folder, Report, Resource, LinkedReport, DataSource, Model }
    /// <summary>
    /// ListRoles takes one of these, and SecurityScopeEnum.Catalog goes out as the text "Catalog".
    /// </summary>
    [XmlType(Namespace=Ns.Value)]
    [ComVisible(false)]
    public enum SecurityScopeEnum { System, Catalog, Model, All }

    // The completion delegates of the events the ReportingService2005 partial files declare.
    public delegate void SetCacheOptionsCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    /// <summary>
    /// All these handlers receive the plain AsyncCompletedEventArgs, which exposes only Error,
    /// Cancelled and UserState, so none of them carries a typed result.
    /// </summary>
    public delegate void GetCacheOptionsCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void UpdateReportExecutionSnapshotCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void FlushCacheCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void ListJobsCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void CancelJobCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void CreateDataSourceCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void GetDataSourceContentsCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void SetDataSourceContentsCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void EnableDataSourceCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void DisableDataSourceCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void SetItemDataSourcesCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void GetItemDataSourcesCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void GetItemDataSourcePromptsCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void CreateReportHistorySnapshotCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void SetReportHistoryOptionsCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void GetReportHistoryOptionsCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void SetReportHistoryLimitCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void GetReportHistoryLimitCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void ListReportHistoryCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void DeleteReportHistorySnapshotCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void FindItemsCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void FireEventCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void ListTasksCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void ListRolesCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void CreateRoleCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void DeleteRoleCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void GetRolePropertiesCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void SetRolePropertiesCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void GetSystemPoliciesCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void SetSystemPoliciesCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void GetPoliciesCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void SetPoliciesCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void InheritParentSecurityCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void GetSystemPermissionsCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void GetPermissionsCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void LogonUserCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void LogoffCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void CreateModelCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void GetModelDefinitionCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void SetModelDefinitionCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void ListModelPerspectivesCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void GetUserModelCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void ListModelItemChildrenCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void GetModelItemPermissionsCompletedEventHandler(object sender, AsyncCompletedEventArgs e);

    public partial class ReportingService2005 {
        // Backing fields of the events in ReportingService2005.EventAccessors.cs.
        private FireEventCompletedEventHandler fireEventCompleted;
        /// <summary>
        /// Each field keeps the combined delegate list of one completion event and stays null until
        /// a handler is added.
        /// </summary>
        private ListTasksCompletedEventHandler listTasksCompleted;
        private ListRolesCompletedEventHandler listRolesCompleted;
        private CreateRoleCompletedEventHandler createRoleCompleted;
        private DeleteRoleCompletedEventHandler deleteRoleCompleted;
        private GetRolePropertiesCompletedEventHandler getRolePropertiesCompleted;
        private SetRolePropertiesCompletedEventHandler setRolePropertiesCompleted;
        private GetSystemPoliciesCompletedEventHandler getSystemPoliciesCompleted;
        private SetSystemPoliciesCompletedEventHandler setSystemPoliciesCompleted;
        private GetPoliciesCompletedEventHandler getPoliciesCompleted;
        private SetPoliciesCompletedEventHandler setPoliciesCompleted;
        private InheritParentSecurityCompletedEventHandler inheritParentSecurityCompleted;
        private GetSystemPermissionsCompletedEventHandler getSystemPermissionsCompleted;
        private GetPermissionsCompletedEventHandler getPermissionsCompleted;
        private LogonUserCompletedEventHandler logonUserCompleted;
        private LogoffCompletedEventHandler logoffCompleted;
        private CreateModelCompletedEventHandler createModelCompleted;
        private GetModelDefinitionCompletedEventHandler getModelDefinitionCompleted;
        private SetModelDefinitionCompletedEventHandler setModelDefinitionCompleted;
        private ListModelPerspectivesCompletedEventHandler listModelPerspectivesCompleted;
        private GetUserModelCompletedEventHandler getUserModelCompleted;
        private ListModelItemChildrenCompletedEventHandler listModelItemChildrenCompleted;
        private GetModelItemPermissionsCompletedEventHandler getModelItemPermissionsCompleted;
    }
}
