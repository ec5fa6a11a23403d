using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helper: starts the mail hosts of stubs/mailhosts once, fills mailboxes, reads the sink,
/// and empties the settings folder before each test.
/// </summary>
public static class Hosts
{
    public static readonly string Root;
    public static readonly Dictionary<string, string> Conf = new Dictionary<string, string>();
    public static readonly string Settings = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/VELTADOR/POP3 conneX Exchange Connector/";
    public static readonly string EventFolder = Path.Combine(Path.GetTempPath(), "pop3connex-eventlog");

    static Hosts()
    {
        Root = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(Root, "stubs"))) Root = Path.GetDirectoryName(Root.TrimEnd('/'));
        foreach (string line in File.ReadAllLines(Path.Combine(Root, "stubs/mailhosts/mailhosts.conf")))
            if (line.Contains("=") && !line.StartsWith("#")) Conf[line.Split('=')[0]] = line.Split('=')[1];
        if (Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE") == null)
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + EventFolder);
        Process p = Process.Start(new ProcessStartInfo("sh", Path.Combine(Root, "stubs/mailhosts/start.sh")) { UseShellExecute = false });
        p.WaitForExit();
    }

    public static string Pop3Port { get { return Conf["POP3_PORT"]; } }
    public static string ImapPort { get { return Conf["IMAP_PORT"]; } }
    public static string SmtpPort { get { return Conf["SMTP_PORT"]; } }
    static string Dir { get { return Conf["MAILHOSTS_DIR"]; } }

    /// <summary>Empties the settings folder, the sink and the named mailboxes.</summary>
    public static void Reset(params string[] users)
    {
        if (Directory.Exists(Settings)) Directory.Delete(Settings, true);
        ResetMail(users);
    }

    /// <summary>Empties the sink and the named mailboxes.</summary>
    public static void ResetMail(params string[] users)
    {
        foreach (string f in Directory.GetFiles(Dir + "/sink")) File.Delete(f);
        foreach (string u in users)
            foreach (string sub in new[] { "", "/new", "/cur" }) // UIDs start again at 1
                foreach (string f in Directory.GetFiles(Dir + "/mail/" + u + sub)) File.Delete(f);
    }

    /// <summary>Puts a message into a user's maildir and returns its text.</summary>
    public static string Deliver(string user, string subject, string to = null, string cc = null)
    {
        string text = "Return-Path: <sender@example.com>\r\nFrom: Sender <sender@example.com>\r\nTo: " + (to ?? user + "@example.com") + "\r\n"
            + (cc != null ? "Cc: " + cc + "\r\n" : "") + "Subject: " + subject + "\r\n\r\nHello " + user + "\r\n.a line with a leading dot\r\nlast line\r\n";
        File.WriteAllText(Dir + "/mail/" + user + "/new/" + Guid.NewGuid().ToString("N") + ".eml", text);
        return text;
    }

    public static int InMailbox(string user)
    {
        return Directory.GetFiles(Dir + "/mail/" + user + "/new").Length
            + Directory.GetFiles(Dir + "/mail/" + user + "/cur").Count(f => !f.EndsWith("T"));
    }

    /// <summary>The messages the sink kept, as text.</summary>
    public static List<string> Sink()
    {
        return Directory.GetFiles(Dir + "/sink").Select(f => File.ReadAllText(f)).ToList();
    }

    public static List<string> WaitSink(int count, int seconds = 20)
    {
        for (int i = 0; i < seconds * 4 && Sink().Count < count; i++) Thread.Sleep(250);
        Thread.Sleep(500);
        return Sink();
    }

    public static void Until(Func<bool> done)
    {
        for (int i = 0; i < 40 && !done(); i++) Thread.Sleep(250);
    }

    public static string Log()
    {
        return File.Exists(Settings + "EventLog.log") ? File.ReadAllText(Settings + "EventLog.log") : string.Empty;
    }

    /// <summary>Settings for the service: Exchange server at the sink, event logging on.</summary>
    public static void WriteAppSettings(int interval, int maxConnections = 5)
    {
        new ExchangeConnectorSettings.GetConfiguration();
        new ExchangeConnectorSettings.SetConfiguration().WriteConfiguration(0, maxConnections, interval, "127.0.0.1", SmtpPort, false, false, false, "", true);
    }

    public static bool AddProfile(string user, bool imap, bool leave, string password = null, byte mode = 0, string routingRecipient = "", string routingRules = "")
    {
        return new ExchangeConnectorSettings.SetUserSettings().AppendUserSettings(user + "-rcpt@example.com", user, password ?? user + "-secret", "127.0.0.1",
            Convert.ToInt32(imap ? ImapPort : Pop3Port), false, false, 0, true, leave, 0, 0, mode, "", routingRecipient, routingRules, imap, "Inbox");
    }

    /// <summary>Calls a protected member of the service, as the service manager does.</summary>
    public static object Call(object target, string name, params object[] args)
    {
        MethodInfo m = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        return m.Invoke(target, args);
    }

    /// <summary>A loopback peer that serves its first connection with serve, then stops listening; returns its port.</summary>
    static int OneShotPeer(Action<TcpClient> serve)
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        new Thread(() =>
        {
            using (TcpClient c = l.AcceptTcpClient()) serve(c);
            l.Stop();
        }) { IsBackground = true }.Start();
        return ((IPEndPoint)l.LocalEndpoint).Port;
    }

    /// <summary>A one-shot SMTP peer that refuses RCPT with the given reply and accepts the rest.</summary>
    public static int RefusingSmtp(string reply)
    {
        return OneShotPeer(c =>
        {
            using (StreamReader r = new StreamReader(c.GetStream()))
            {
                Stream s = c.GetStream();
                byte[] hello = Encoding.ASCII.GetBytes("220 refusing\r\n");
                s.Write(hello, 0, hello.Length);
                byte[] no = Encoding.ASCII.GetBytes(reply + "\r\n"), ok = Encoding.ASCII.GetBytes("250 ok\r\n");
                string line;
                try { while ((line = r.ReadLine()) != null) { byte[] answer = line.StartsWith("RCPT") ? no : ok; s.Write(answer, 0, answer.Length); } } catch { }
            }
        });
    }

    /// <summary>A one-shot peer before the POP3 host that hands on each server line as edit returns it; null drops the connection.</summary>
    public static int Pop3Proxy(Func<string, string> edit)
    {
        return OneShotPeer(c =>
        {
            using (TcpClient d = new TcpClient("127.0.0.1", Convert.ToInt32(Pop3Port)))
            {
                Stream s = c.GetStream();
                new Thread(() => { try { s.CopyTo(d.GetStream()); } catch { } }) { IsBackground = true }.Start();
                Encoding latin = Encoding.GetEncoding("iso-8859-1");
                StreamReader r = new StreamReader(d.GetStream(), latin);
                string line;
                try { while ((line = r.ReadLine()) != null && (line = edit(line)) != null) { byte[] b = latin.GetBytes(line + "\r\n"); s.Write(b, 0, b.Length); } } catch { }
            }
        });
    }
}
