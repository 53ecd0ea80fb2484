// Stand-in for System.ServiceProcess, the Windows service control manager, which Mono does not
// implement (ServiceController.Close throws NotImplementedException there). Only the members that
// EPUpdate calls. Each service is a record in a folder (SERVICE_RECORDS, else service-records
// under the temp folder): "<name>.txt" holds whether it is installed and its status, "<name>.log"
// one line for each action, so a run shows what EPUpdate did.
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, Running = 4 }

    public enum ServiceStartMode { Automatic = 2 }

    public enum ServiceAccount { LocalSystem = 3 }

    /// <summary>
    /// The record of one service in the records folder.
    /// </summary>
    internal static class ServiceRecord
    {
        internal static string Folder
        {
            get { return Environment.GetEnvironmentVariable("SERVICE_RECORDS") ?? Path.Combine(Path.GetTempPath(), "service-records"); }
        }

        internal static Dictionary<string, string> Read(string name)
        {
            var record = new Dictionary<string, string> { { "installed", "False" }, { "status", "Stopped" } };
            string file = Path.Combine(Folder, name + ".txt");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int at = line.IndexOf('=');
                    if (at > 0) { record[line.Substring(0, at)] = line.Substring(at + 1); }
                }
            }
            return record;
        }

        internal static void Write(string name, string action, Dictionary<string, string> record)
        {
            Directory.CreateDirectory(Folder);
            var lines = new List<string>();
            foreach (var pair in record) { lines.Add(pair.Key + "=" + pair.Value); }
            File.WriteAllLines(Path.Combine(Folder, name + ".txt"), lines);
            File.AppendAllText(Path.Combine(Folder, name + ".log"), action + Environment.NewLine);
        }

        internal static Dictionary<string, string> Installed(string name)
        {
            var record = Read(name);
            if (record["installed"] != "True") { throw new InvalidOperationException("Service " + name + " was not found on computer '.'."); }
            return record;
        }
    }

    public class ServiceController : IDisposable
    {
        private readonly string serviceName;

        public ServiceController(string name)
        {
            serviceName = name;
        }

        public void Stop()
        {
            var record = ServiceRecord.Installed(serviceName);
            if (record["status"] != ServiceControllerStatus.Running.ToString()) { throw new InvalidOperationException("Cannot stop " + serviceName + " service."); }
            record["status"] = ServiceControllerStatus.Stopped.ToString();
            ServiceRecord.Write(serviceName, "Stop", record);
        }

        public void Start()
        {
            var record = ServiceRecord.Installed(serviceName);
            if (record["status"] == ServiceControllerStatus.Running.ToString()) { throw new InvalidOperationException("An instance of the service is already running."); }
            record["status"] = ServiceControllerStatus.Running.ToString();
            ServiceRecord.Write(serviceName, "Start", record);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            while (ServiceRecord.Installed(serviceName)["status"] != desiredStatus.ToString())
            {
                Thread.Sleep(250);
            }
        }

        public void Close()
        {
        }

        public void Dispose()
        {
            Close();
        }
    }
}
