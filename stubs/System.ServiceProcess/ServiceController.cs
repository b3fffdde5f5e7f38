// Stands in for Windows service control (System.ServiceProcess.ServiceController) over the SQL
// Server stand-in's instances: the service MSSQLSERVER is the default instance of a host, MSSQL$NAME
// the named instance NAME. Their state is the <Running> element of
// <store>/<HOST>/<INSTANCE>/instance.xml, the store being the folder named by the environment
// variable ZENTAVIO_SQL_INSTANCES (default: <temp>/zentavio-sql-instances), as stubs/SqlServer keeps it.
using System.IO;
using System.Threading;
using System.Xml;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1, StartPending = 2, StopPending = 3, Running = 4, ContinuePending = 5, PausePending = 6, Paused = 7
    }

    public class TimeoutException : SystemException
    {
        public TimeoutException(string message) : base(message) { }
    }

    public class ServiceController : IDisposable
    {
        /// <summary>The computer whose Service Control Manager is asked; "." is this one.</summary>
        public string MachineName { get; set; } = ".";

        public string ServiceName { get; set; }

        public ServiceControllerStatus Status
        {
            get { return Running() ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; }
        }

        public void Start()
        {
            if (Running())
                throw new InvalidOperationException(String.Format("Cannot start service {0} on computer '{1}': an instance of the service is already running.", ServiceName, MachineName));
            SetRunning(true);
        }

        public void Stop()
        {
            if (!Running())
                throw new InvalidOperationException(String.Format("Cannot stop {0} service on computer '{1}': the service has not been started.", ServiceName, MachineName));
            SetRunning(false);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow >= end)
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(100);
            }
        }

        public void Dispose() { }

        private bool Running()
        {
            return bool.Parse(Load().DocumentElement["Running"].InnerText);
        }

        private void SetRunning(bool running)
        {
            XmlDocument doc = Load();
            doc.DocumentElement["Running"].InnerText = running ? "true" : "false";
            doc.Save(InstanceFile());
        }

        private XmlDocument Load()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(InstanceFile());
            return doc;
        }

        /// <summary>
        /// The instance behind the service. A computer the store has no folder for cannot be
        /// reached, and a service that is no SQL Server instance of it does not exist: both fail as
        /// the Service Control Manager does.
        /// </summary>
        private string InstanceFile()
        {
            string root = Environment.GetEnvironmentVariable("ZENTAVIO_SQL_INSTANCES");
            if (String.IsNullOrEmpty(root))
                root = Path.Combine(Path.GetTempPath(), "zentavio-sql-instances");
            string machine = MachineName == "." || String.Equals(MachineName, "localhost", StringComparison.OrdinalIgnoreCase)
                ? Environment.MachineName : MachineName;
            string hostFolder = Path.Combine(root, machine.ToUpperInvariant());
            if (machine.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !Directory.Exists(hostFolder))
                throw new InvalidOperationException(String.Format("Cannot open Service Control Manager on computer '{0}'. This operation might require other privileges.", MachineName));
            string name = ServiceName ?? "";
            string instance = name.Equals("MSSQLSERVER", StringComparison.OrdinalIgnoreCase) ? "MSSQLSERVER"
                : name.StartsWith("MSSQL$", StringComparison.OrdinalIgnoreCase) ? name.Substring(6) : null;
            string file = instance == null ? null : Path.Combine(Path.Combine(hostFolder, instance.ToUpperInvariant()), "instance.xml");
            if (file == null || instance.Length == 0 || !File.Exists(file))
                throw new InvalidOperationException(String.Format("Service {0} was not found on computer '{1}'.", ServiceName, MachineName));
            return file;
        }
    }
}
