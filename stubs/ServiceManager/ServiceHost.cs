// Stand-in for the Windows Service Control Manager (Mono's ServiceController throws
// NotImplementedException on Linux). It runs the first ServiceBase type of a service exe in its own
// application domain (with the exe's own .config), as installed by the exe's ServiceInstaller, starts
// it, and answers START, STOP, STATUS and COMMAND requests from ServiceController on a loopback port
// taken from this program's App.config (ServiceManagerPort).
//   mono ServiceManager.exe <service.exe>                  host and start the service
//   mono ServiceManager.exe <service name> status|start|stop|<command number>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;

namespace ServiceManager
{
    public class ServiceHost
    {
        static int Main(string[] args)
        {
            if (args.Length == 1 && args[0].EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            {
                Host(Path.GetFullPath(args[0]));
                return 0;
            }
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ServiceManager.exe <service.exe> | <service name> status|start|stop|<command>");
                return 2;
            }
            ServiceController sc = new ServiceController(args[0]);
            try
            {
                int command;
                if (args[1] == "start") sc.Start();
                else if (args[1] == "stop") sc.Stop();
                else if (int.TryParse(args[1], out command)) sc.ExecuteCommand(command);
                Console.WriteLine(sc.Status + " - " + sc.DisplayName);
                return 0;
            }
            catch (InvalidOperationException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        static void Host(string exe)
        {
            AppDomainSetup setup = new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(exe), ConfigurationFile = exe + ".config" };
            AppDomain domain = AppDomain.CreateDomain("service", null, setup);
            Runner service = (Runner)domain.CreateInstanceFromAndUnwrap(typeof(Runner).Assembly.Location, typeof(Runner).FullName);
            service.Load(exe);
            service.Start();
            TcpListener listener = new TcpListener(IPAddress.Loopback, ServiceController.Port());
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            Console.WriteLine(service.ServiceName + " (" + service.DisplayName + ") " + service.State + "; service manager on 127.0.0.1:" + ServiceController.Port());
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    StreamReader reader = new StreamReader(client.GetStream());
                    StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                    string[] request = (reader.ReadLine() ?? string.Empty).Split(' ');
                    writer.WriteLine(Answer(service, request));
                }
            }
        }

        static string Answer(Runner service, string[] request)
        {
            if (request.Length < 2 || request[1] != service.ServiceName)
                return "ERROR The service " + (request.Length > 1 ? request[1] : string.Empty) + " is not installed.";
            try
            {
                switch (request[0])
                {
                    case "START":
                        if (service.State == ServiceControllerStatus.Running) return "ERROR An instance of the service is already running.";
                        service.Start();
                        break;
                    case "STOP":
                        if (service.State != ServiceControllerStatus.Running) return "ERROR The service has not been started.";
                        service.Stop();
                        break;
                    case "COMMAND":
                        if (service.State != ServiceControllerStatus.Running) return "ERROR The service has not been started.";
                        int command = Convert.ToInt32(request[2]);
                        // the service handles a control request on its own thread, the caller does not wait for it
                        new Thread(() => service.Command(command)).Start();
                        break;
                }
            }
            catch (Exception e)
            {
                return "ERROR " + (e.InnerException ?? e).Message.Replace("\n", " ");
            }
            return service.State + "\t" + service.DisplayName;
        }
    }

    /// <summary>The service inside its own application domain, called as the service manager would.</summary>
    public class Runner : MarshalByRefObject
    {
        private object service;

        public Runner()
        {
            State = ServiceControllerStatus.Stopped;
        }
        public string ServiceName { get; private set; }
        public string DisplayName { get; private set; }
        public ServiceControllerStatus State { get; private set; }

        public void Load(string exe)
        {
            Assembly assembly = Assembly.LoadFrom(exe);
            foreach (Type type in assembly.GetTypes())
            {
                if (service == null && !type.IsAbstract && IsA(type, "System.ServiceProcess.ServiceBase"))
                    service = Activator.CreateInstance(type);
                // the name and display name the service was installed with
                if (!type.IsAbstract && IsA(type, "System.Configuration.Install.Installer") && type.GetConstructor(Type.EmptyTypes) != null)
                    foreach (object installer in (System.Collections.IEnumerable)Get(Activator.CreateInstance(type), "Installers"))
                        if (installer.GetType().FullName == "System.ServiceProcess.ServiceInstaller")
                        {
                            ServiceName = (string)Get(installer, "ServiceName");
                            DisplayName = (string)Get(installer, "DisplayName");
                        }
            }
            if (service == null) throw new InvalidOperationException(exe + " holds no service.");
            if (ServiceName == null) ServiceName = DisplayName = (string)Get(service, "ServiceName");
        }

        public void Start()
        {
            Call("OnStart", new object[] { new string[0] });
            State = ServiceControllerStatus.Running;
        }

        public void Stop()
        {
            Call("OnStop");
            State = ServiceControllerStatus.Stopped;
        }

        public void Command(int command)
        {
            Call("OnCustomCommand", command);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        private void Call(string name, params object[] args)
        {
            service.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(service, args);
        }

        private static object Get(object target, string property)
        {
            return target.GetType().GetProperty(property).GetValue(target, null);
        }

        private static bool IsA(Type type, string baseName)
        {
            for (Type t = type.BaseType; t != null; t = t.BaseType)
                if (t.FullName == baseName) return true;
            return false;
        }
    }
}
