#pragma warning disable 1591

namespace ReportingSSRS.ReportService2005 {
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ReportingService2005Soap", Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/re" +
        "portingservices")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DataSourceDefinitionOrReference))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExpirationDefinition))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RecurrencePattern))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ScheduleDefinitionOrReference))]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public partial class ReportingService2005 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event SetCacheOptionsCompletedEventHandler SetCacheOptionsCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event GetCacheOptionsCompletedEventHandler GetCacheOptionsCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event UpdateReportExecutionSnapshotCompletedEventHandler UpdateReportExecutionSnapshotCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event FlushCacheCompletedEventHandler FlushCacheCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event ListJobsCompletedEventHandler ListJobsCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event CancelJobCompletedEventHandler CancelJobCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event CreateDataSourceCompletedEventHandler CreateDataSourceCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event GetDataSourceContentsCompletedEventHandler GetDataSourceContentsCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event SetDataSourceContentsCompletedEventHandler SetDataSourceContentsCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event EnableDataSourceCompletedEventHandler EnableDataSourceCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event DisableDataSourceCompletedEventHandler DisableDataSourceCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event SetItemDataSourcesCompletedEventHandler SetItemDataSourcesCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event GetItemDataSourcesCompletedEventHandler GetItemDataSourcesCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event GetItemDataSourcePromptsCompletedEventHandler GetItemDataSourcePromptsCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event CreateReportHistorySnapshotCompletedEventHandler CreateReportHistorySnapshotCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event SetReportHistoryOptionsCompletedEventHandler SetReportHistoryOptionsCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event GetReportHistoryOptionsCompletedEventHandler GetReportHistoryOptionsCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event SetReportHistoryLimitCompletedEventHandler SetReportHistoryLimitCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event GetReportHistoryLimitCompletedEventHandler GetReportHistoryLimitCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event ListReportHistoryCompletedEventHandler ListReportHistoryCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event DeleteReportHistorySnapshotCompletedEventHandler DeleteReportHistorySnapshotCompleted;
        
        /// <remarks/>
        [method: System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public event FindItemsCompletedEventHandler FindItemsCompleted;
    }
}

#pragma warning restore 1591
