// Stand-in for System.ServiceProcess.ServiceController: only the members the snap-in calls. It asks
// the stand-in service manager (ServiceHost, same assembly) on the loopback port set in
// ServiceManager.exe.config; a service manager that does not answer is a service that cannot be opened.
using System;
using System.Configuration;
using System.IO;
using System.Net.Sockets;

namespace System.ServiceProcess
{
    /// <summary>
    /// Only Stopped and Running exist here, so Enum.Parse throws on any other reply; the real enum
    /// also has the pending and paused states.
    /// </summary>
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }

    public class ServiceController
    {
        private readonly string serviceName;
        private string[] answer;

        /// <summary>
        /// The name is not checked here, unlike the real class, which throws ArgumentException for
        /// an empty or invalid name.
        /// </summary>
        public ServiceController(string name)
        {
            serviceName = name;
        }

        public ServiceControllerStatus Status
        {
            get { return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), Answer()[0]); }
        }

        public string DisplayName
        {
            get { return Answer()[1]; }
        }

        public void Refresh()
        {
            answer = null;
        }

        public void Start()
        {
            answer = Ask("START");
        }

        public void Stop()
        {
            answer = Ask("STOP");
        }

        public void ExecuteCommand(int command)
        {
            answer = Ask("COMMAND", command.ToString());
        }

        private string[] Answer()
        {
            if (answer == null) answer = Ask("STATUS");
            return answer;
        }

        private string[] Ask(string verb, string argument = "")
        {
            string reply;
            try
            {
                using (TcpClient client = new TcpClient("127.0.0.1", Port()))
                {
                    StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                    writer.WriteLine(verb + " " + serviceName + " " + argument);
                    reply = new StreamReader(client.GetStream()).ReadLine() ?? "ERROR No answer.";
                }
            }
            catch (SocketException e)
            {
                throw new InvalidOperationException("Cannot open " + serviceName + " service on computer '.'.", e);
            }
            if (reply.StartsWith("ERROR ")) throw new InvalidOperationException(reply.Substring(6));
            return reply.Split('\t');
        }

        private static int port;

        /// <summary>The port setting, read once: the status page asks every second.</summary>
        internal static int Port()
        {
            if (port == 0)
            {
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(typeof(ServiceController).Assembly.Location);
                port = Convert.ToInt32(config.AppSettings.Settings["ServiceManagerPort"].Value);
            }
            return port;
        }
    }
}
