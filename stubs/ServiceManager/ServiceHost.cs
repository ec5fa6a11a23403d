// Stand-in for the Windows Service Control Manager (Mono's ServiceController throws
// NotImplementedException on Linux). Each start runs the first ServiceBase type of a service exe in a
// service process of its own (this program with --service, the service in an application domain with
// the exe's own .config), under the name and display name the exe's ServiceInstaller gives it; a stop
// calls OnStop and ends that process. The host answers START, STOP, STATUS and COMMAND requests from
// ServiceController (OnStart, OnStop and OnCustomCommand are called through reflection) on a loopback
// port taken from this program's App.config (ServiceManagerPort).
//   mono ServiceManager.exe <service.exe>                  host and start the service
//   mono ServiceManager.exe <service name> status|start|stop|<command number>
using System;
using System.Diagnostics;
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
        private static string exe;
        private static Process service;
        private static string serviceName, displayName;

        static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "--service")
            {
                RunService(Path.GetFullPath(args[1]));
                return 0;
            }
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

        static void Host(string serviceExe)
        {
            exe = serviceExe;
            Start();
            TcpListener listener = new TcpListener(IPAddress.Loopback, ServiceController.Port());
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            Console.WriteLine(serviceName + " (" + displayName + ") " + State() + "; service manager on 127.0.0.1:" + ServiceController.Port());
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    StreamReader reader = new StreamReader(client.GetStream());
                    StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                    string[] request = (reader.ReadLine() ?? string.Empty).Split(' ');
                    writer.WriteLine(Answer(request));
                }
            }
        }

        /// <summary>Starts the service process; it answers with the service's names once OnStart has run.</summary>
        static void Start()
        {
            // The service runs under the account of whoever started this host, not under the
            // account its ServiceProcessInstaller names, as Windows would use.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + typeof(ServiceHost).Assembly.Location + "\" --service \"" + exe + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardInput = info.RedirectStandardOutput = true;
            service = Process.Start(info);
            string[] names = Tell(string.Empty).Split('\t');
            if (names.Length < 2) { service = null; throw new InvalidOperationException(names[0]); }
            serviceName = names[0];
            displayName = names[1];
        }

        static string Tell(string request)
        {
            if (request.Length > 0) service.StandardInput.WriteLine(request);
            string reply = service.StandardOutput.ReadLine();
            return reply ?? "The service process has ended.";
        }

        static ServiceControllerStatus State()
        {
            if (service != null && service.HasExited) service = null;
            // Only Running or Stopped is ever reported, while the Windows control manager also
            // reports StartPending, StopPending and Paused.
            return service == null ? ServiceControllerStatus.Stopped : ServiceControllerStatus.Running;
        }

        static string Answer(string[] request)
        {
            if (request.Length < 2 || request[1] != serviceName)
                return "ERROR The service " + (request.Length > 1 ? request[1] : string.Empty) + " is not installed.";
            try
            {
                switch (request[0])
                {
                    case "START":
                        if (State() == ServiceControllerStatus.Running) return "ERROR An instance of the service is already running.";
                        Start();
                        break;
                    case "STOP":
                        if (State() != ServiceControllerStatus.Running) return "ERROR The service has not been started.";
                        Tell("STOP");
                        // STOP answers only after the service process has ended, whereas Windows
                        // ServiceController.Stop returns at once and the status may still read
                        // StopPending.
                        service.WaitForExit();
                        service = null;
                        break;
                    case "COMMAND":
                        if (State() != ServiceControllerStatus.Running) return "ERROR The service has not been started.";
                        // Any integer is passed on to OnCustomCommand here, while Windows accepts
                        // only custom command codes from 128 to 255.
                        Tell("COMMAND " + Convert.ToInt32(request[2]));
                        break;
                }
            }
            catch (Exception e)
            {
                return "ERROR " + e.Message.Replace("\n", " ");
            }
            return State() + "\t" + displayName;
        }

        /// <summary>
        /// The service process: OnStart, then STOP (OnStop, and the process ends) and COMMAND
        /// (OnCustomCommand on a thread of its own, the caller does not wait for it) from the host.
        /// </summary>
        static void RunService(string serviceExe)
        {
            AppDomainSetup setup = new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(serviceExe), ConfigurationFile = serviceExe + ".config" };
            AppDomain domain = AppDomain.CreateDomain("service", null, setup);
            Runner runner = (Runner)domain.CreateInstanceFromAndUnwrap(typeof(Runner).Assembly.Location, typeof(Runner).FullName);
            try
            {
                runner.Load(serviceExe);
                runner.Start();
            }
            catch (Exception e)
            {
                Console.WriteLine((e.InnerException ?? e).Message.Replace("\n", " "));
                Environment.Exit(1);
            }
            Console.WriteLine(runner.ServiceName + "\t" + runner.DisplayName);
            string request;
            while ((request = Console.ReadLine()) != null && request != "STOP")
            {
                int command = Convert.ToInt32(request.Substring("COMMAND ".Length));
                new Thread(() => runner.Command(command)).Start();
                Console.WriteLine("OK");
            }
            runner.Stop();
            Console.WriteLine("STOPPED");
            Console.Out.Flush();
            Environment.Exit(0);
        }
    }

    /// <summary>The service inside its own application domain, called as the service manager would.</summary>
    public class Runner : MarshalByRefObject
    {
        private object service;
        public string ServiceName { get; private set; }
        public string DisplayName { get; private set; }

        public void Load(string exe)
        {
            Assembly assembly = Assembly.LoadFrom(exe);
            foreach (Type type in assembly.GetTypes())
            {
                // The service exe's Main and ServiceBase.Run never run; the first concrete
                // ServiceBase type is built directly, whereas Windows starts the services that
                // Main hands to ServiceBase.Run.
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
            // OnStart is called directly and waited for with no time limit, unlike Windows, which
            // gives up on a service that does not report running in time.
            Call("OnStart", new object[] { new string[0] });
        }

        public void Stop()
        {
            Call("OnStop");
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
