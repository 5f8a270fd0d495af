// Stands in for the Windows Service Control Manager, which these machines lack, in place of the
// framework's System.ServiceProcess. Each service's status is kept in a small file in the temp
// folder, so every ServiceController in every process sees it; a service never started is Stopped.
using System;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public class ServiceController
    {
        private readonly string file;

        public ServiceController()
            : this("")
        {
        }

        public ServiceController(string name)
        {
            file = Path.Combine(Path.GetTempPath(), "ServiceControlManager." + name + ".status");
        }

        public ServiceControllerStatus Status
        {
            get
            {
                return File.Exists(file)
                    ? (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(file))
                    : ServiceControllerStatus.Stopped;
            }
        }

        public void Start()
        {
            File.WriteAllText(file, ServiceControllerStatus.Running.ToString());
        }

        public void Stop()
        {
            File.WriteAllText(file, ServiceControllerStatus.Stopped.ToString());
        }

        // No handle is held here, so there is nothing to free.
        public void Close()
        {
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.Now + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.Now >= end) throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(100);
            }
        }
    }
}
