// Stand-in for the installers of System.ServiceProcess (see ServiceController.cs): installing and
// uninstalling write the service's record instead of the Windows service database.
using System.Collections;
using System.Configuration.Install;

namespace System.ServiceProcess
{
    public class ServiceProcessInstaller : Installer
    {
        public ServiceAccount Account { get; set; }
    }

    public class ServiceInstaller : Installer
    {
        public string ServiceName { get; set; }

        public ServiceStartMode StartType { get; set; }

        public override void Install(IDictionary stateSaver)
        {
            var record = ServiceRecord.Read(ServiceName);
            if (record["installed"] == "True") { throw new InvalidOperationException("The specified service already exists."); }
            record["installed"] = "True";
            record["status"] = ServiceControllerStatus.Stopped.ToString();
            record["startType"] = StartType.ToString();
            record["account"] = Parent is ServiceProcessInstaller ? ((ServiceProcessInstaller)Parent).Account.ToString() : "";
            ServiceRecord.Write(ServiceName, "Install", record);
        }

        public override void Uninstall(IDictionary savedState)
        {
            var record = ServiceRecord.Installed(ServiceName);
            record["installed"] = "False";
            record["status"] = ServiceControllerStatus.Stopped.ToString();
            ServiceRecord.Write(ServiceName, "Uninstall", record);
        }
    }
}
