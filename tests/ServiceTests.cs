/*
 * Runs the service class in this process and drives its protected entry points through Hosts.Call:
 * OnStart, OnCustomCommand with the codes 128 to 131, and OnStop. Each test first rebuilds the
 * mailboxes and the settings folder through Hosts, writes the global settings and the profiles,
 * and only then starts the service. It then checks the mail sink, the mailbox counts, the log and
 * the history files. Tests that can fail mid-way stop the service in finally, and Stop joins the
 * static worker threads, so workers from one test do not deliver into the next.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ExchangeConnectorSettings;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// The empty string[] is wrapped in an object[] so that reflection passes it as OnStart's
    /// single args parameter rather than spreading it into separate arguments.
    /// </summary>
    static sharpService.sharpService Start()
    {
        var service = new sharpService.sharpService();
        Hosts.Call(service, "OnStart", new object[] { new string[0] });
        return service;
    }

    /// <summary>OnStop, then waits for the aborted workers, which may still be logging, so the next test starts clean.</summary>
    static void Stop(sharpService.sharpService service)
    {
        Hosts.Call(service, "OnStop");
        // threads is a static field, so the array belongs to the class and not to this instance;
        // each Join is capped at 20 seconds, so a stuck worker delays the test instead of hanging
        // it.
        foreach (Thread worker in (Thread[])typeof(sharpService.sharpService).GetField("threads", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null))
            worker.Join(20000);
    }

    /// <summary>True while a reload asked for by 128 or 129 is still pending.</summary>
    static bool Reloading()
    {
        // Read by reflection because the flag is a private static field; tests poll it after
        // sending 128 or 129 and go on once it turns false.
        return (bool)typeof(sharpService.sharpService).GetField("UpdateConfigurationRequired", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
    }

    // V1: start and stop; after OnStop no worker downloads any more
    [Fact]
    public void StartAndStop()
    {
        Hosts.Reset("alice");
        // The first argument is the download interval in minutes, here 0, so a scheduled pass
        // follows right after start.
        Hosts.WriteAppSettings(0);
        Hosts.AddProfile("alice", false, false);
        var service = Start();
        Assert.Contains("Service started.", Hosts.Log());
        Stop(service);
        Assert.Contains("Service stopped.", Hosts.Log());
        // A message delivered after OnStop must stay in the mailbox: three seconds with an empty
        // sink show that no worker is polling any more.
        Hosts.Deliver("alice", "after stop");
        Thread.Sleep(3000);
        Assert.Empty(Hosts.Sink());
    }

    // V1: under Debian's service runner, a stop ends the service's process
    [Fact]
    public void StopEndsServiceProcess()
    {
        Hosts.Reset();
        Hosts.WriteAppSettings(1);
        // The temporary file is deleted at once so that mono-service creates the lock file itself
        // and writes the service's pid into it.
        string dir = Path.GetDirectoryName(typeof(sharpService.sharpService).Assembly.Location), lockFile = Path.GetTempFileName();
        File.Delete(lockFile);
        // WaitForExit returns when the launcher exits, and the service keeps running in the
        // background; its pid is taken from the lock file below.
        Process.Start("mono-service", "-l:" + lockFile + " -d:" + dir + " sharpService.exe").WaitForExit();
        Hosts.Until(() => Hosts.Log().Contains("Service started."));
        Thread.Sleep(1000); // the watcher threads start after that line
        string pid = File.ReadAllText(lockFile).Trim();
        // kill with no signal option sends SIGTERM; the existence of /proc/<pid> then serves as
        // the test of whether the process is still alive.
        Process.Start("kill", pid).WaitForExit();
        Hosts.Until(() => !Directory.Exists("/proc/" + pid));
        // Checked again after the wait, and a surviving process is killed with -9 before the
        // assertion fails, so it does not outlive the test.
        bool exited = !Directory.Exists("/proc/" + pid);
        if (!exited) Process.Start("kill", "-9 " + pid).WaitForExit();
        Assert.True(exited);
    }

    // V2: scheduled download of every enabled mailbox; leave-on-server keeps mail and writes history
    [Fact]
    public void ScheduledDownload()
    {
        Hosts.Reset("alice", "bob", "carol");
        Hosts.WriteAppSettings(0);
        Hosts.AddProfile("alice", false, false);
        Hosts.AddProfile("bob", true, true);
        // carol's profile gets a wrong password: her mail must stay on the server and the failed
        // login must log error 602.
        Hosts.AddProfile("carol", false, false, "wrong password");
        string a = Hosts.Deliver("alice", "for alice"), b = Hosts.Deliver("bob", "for bob");
        Hosts.Deliver("carol", "for carol");
        var service = Start();
        try
        {
            // After two messages arrive, a further second of waiting followed by an exact count of
            // 2 shows that carol's message never arrives and that a later pass does not download
            // alice's or bob's again.
            var sink = Hosts.WaitSink(2);
            Thread.Sleep(1000);
            Assert.Equal(2, Hosts.Sink().Count);
            // Line endings are normalised on both sides so the delivered text matches whether the
            // sink stored CRLF or LF.
            Assert.Contains(sink, m => m.Contains("X-Rcpt-Args: alice-rcpt@example.com") && m.Replace("\r\n", "\n").Contains(a.Replace("\r\n", "\n")));
            Assert.Contains(sink, m => m.Contains("X-Rcpt-Args: bob-rcpt@example.com") && m.Replace("\r\n", "\n").Contains(b.Replace("\r\n", "\n")));
            // alice's mailbox is emptied after her download, which can land after the sink already
            // holds the message, so it is polled; bob's stays at 1 because his profile leaves mail
            // on the server.
            Hosts.Until(() => Hosts.InMailbox("alice") == 0);
            Assert.Equal(0, Hosts.InMailbox("alice"));
            Assert.Equal(1, Hosts.InMailbox("bob"));
            Assert.Equal(1, Hosts.InMailbox("carol"));
            string history = ""; // each pass rewrites the file: keep the read that saw it whole
            Hosts.Until(() => (history = File.Exists(Hosts.Settings + "MailDownloadHistory.xml") ? File.ReadAllText(Hosts.Settings + "MailDownloadHistory.xml") : "").Contains("bob:127.0.0.1"));
            Assert.Contains("bob:127.0.0.1", history);
            Hosts.Until(() => Hosts.Log().Contains("Error code: 602")); // dovecot delays a failed login
            Assert.Contains("Error code: 602", Hosts.Log());
        }
        finally { Stop(service); }
    }

    [Fact]
    public void NothingDownloadedInHoursSwitchedOff()
    {
        Hosts.Reset("alice");
        Hosts.WriteAppSettings(0);
        // 168 entries cover each hour of the week; all of them false switches every hour off, so a
        // scheduled pass downloads nothing.
        new SetConfiguration().WriteHoursConfiguration(new bool[168]);
        Hosts.AddProfile("alice", false, false);
        Hosts.Deliver("alice", "waits");
        var service = Start();
        Thread.Sleep(3000);
        Stop(service);
        Assert.Empty(Hosts.Sink());
        Assert.Equal(1, Hosts.InMailbox("alice"));
    }

    // one worker for two mailboxes: each mailbox is checked against its own history only
    [Fact]
    public void SharedWorkerKeepsHistoriesApart()
    {
        Hosts.Reset("bob", "carol");
        // The second argument 1 makes both profiles share one worker.
        Hosts.WriteAppSettings(0, 1);
        Hosts.AddProfile("bob", true, true);
        Hosts.AddProfile("carol", true, true);
        Hosts.Deliver("bob", "first for bob");
        Hosts.Deliver("bob", "second for bob");
        Hosts.Deliver("carol", "first for carol");
        var service = Start();
        // All three first messages arrive; carol's first stays on the server because her profile
        // leaves mail there.
        Hosts.WaitSink(3);
        Hosts.Deliver("carol", "second for carol");
        var sink = Hosts.WaitSink(4);
        Stop(service);
        // Exactly two for carol: her first message was not downloaded again and her second was not
        // skipped, which fails if the shared worker looks up one mailbox's IDs in the other's
        // history.
        Assert.Equal(2, sink.Count(m => m.Contains("X-Rcpt-Args: carol-rcpt@example.com")));
    }

    // V3: 130 downloads now, outside the schedule
    [Fact]
    public void DownloadNowIgnoresSchedule()
    {
        Hosts.Reset("alice");
        Hosts.WriteAppSettings(1);
        // Every hour is off and the interval is 1 minute, so only command 130 can bring the
        // message in.
        new SetConfiguration().WriteHoursConfiguration(new bool[168]);
        Hosts.AddProfile("alice", false, false);
        Hosts.Deliver("alice", "now");
        var service = Start();
        Hosts.Call(service, "OnCustomCommand", 130);
        // No wait between the command and Stop: the message is expected in the sink once
        // OnCustomCommand and Stop have returned.
        Stop(service);
        Assert.Single(Hosts.Sink());
        Assert.Contains("Manual download started.", Hosts.Log());
    }

    // V3: 131 clears the history at the next download pass by the ClearHistory rules
    [Fact]
    public void ClearHistoryCommand()
    {
        Hosts.Reset("alice");
        Hosts.WriteAppSettings(1);
        new SetUserSettings().AppendUserSettings("alice-rcpt@example.com", "alice", "alice-secret", "127.0.0.1", Convert.ToInt32(Hosts.Pop3Port), false, false, 0, true, true, 2, 0, 0, "", "", "", false, "");
        // One entry is five days old and one is from now; with the profile written above, the
        // clearing pass drops "old" and keeps "new".
        new MailHistory().WriteHistory("alice", "127.0.0.1", new ArrayList { "old", "new" }, new ArrayList { DateTime.Now.AddDays(-5).ToString(), DateTime.Now.ToString() });
        // A history entry for a mailbox that has no profile, which the clearing pass must remove.
        new MailHistory().WriteHistory("removed", "127.0.0.1", new ArrayList { "x" }, new ArrayList { DateTime.Now.ToString() });
        // Failure history is written so that its file's removal can be checked.
        new MailWrongHistory().WriteHistory("alice", "127.0.0.1", new ArrayList { "bad" }, new ArrayList { DateTime.Now.ToString() });
        var service = Start();
        // 131 only asks for the clearing; the 130 that follows starts the pass that carries it
        // out.
        Hosts.Call(service, "OnCustomCommand", 131);
        Hosts.Call(service, "OnCustomCommand", 130);
        Hosts.Until(() => Hosts.Log().Contains("history is been cleaned"));
        Stop(service);
        Assert.Contains("The mail download history is been cleaned.", Hosts.Log());
        Assert.False(File.Exists(Hosts.Settings + "FailureHistory.xml"));
        string history = File.ReadAllText(Hosts.Settings + "MailDownloadHistory.xml");
        Assert.Contains("\"new\"", history);
        Assert.DoesNotContain("\"old\"", history);
        Assert.DoesNotContain("removed", history);
    }

    // V3: 129 and 128 reload the profiles and the global settings
    [Fact]
    public void ReloadCommands()
    {
        Hosts.Reset("alice");
        // Creates the default AppSettings.xml before WriteConfiguration rewrites it, here with 5
        // connections and an interval of 1 minute.
        new GetConfiguration();
        new SetConfiguration().WriteConfiguration(0, 5, 1, "127.0.0.1", "1", false, false, false, "", true);
        var service = Start();
        // The profile is added only after start, so the service can download for it only after
        // reloading with 129.
        Hosts.AddProfile("alice", false, false);
        Hosts.Call(service, "OnCustomCommand", 129);
        Hosts.Until(() => !Reloading());
        // The global settings are changed while the service runs and take effect through 128.
        Hosts.WriteAppSettings(1);
        Hosts.Call(service, "OnCustomCommand", 128);
        Hosts.Until(() => !Reloading());
        Hosts.Deliver("alice", "after reload");
        Hosts.Call(service, "OnCustomCommand", 130);
        Stop(service);
        // One message after 130 shows that the service used the reloaded profile list.
        Assert.Single(Hosts.Sink());
    }

    // a reload to fewer profiles leaves no worker a cell of the old layout
    [Fact]
    public void ReloadToFewerProfiles()
    {
        Hosts.Reset("alice", "bob", "carol");
        // Two workers share four profiles, while dave alone has no mailbox.
        Hosts.WriteAppSettings(1, 2);
        foreach (string user in new[] { "alice", "bob", "carol", "dave" }) Hosts.AddProfile(user, false, false);
        var service = Start();
        try
        {
            // Deleting dave while the service runs and then sending 129 shrinks the profile list
            // under the running workers.
            new SetUserSettings().DeleteUserSettings("dave", "127.0.0.1");
            Hosts.Call(service, "OnCustomCommand", 129);
            Hosts.Until(() => !Reloading());
            foreach (string user in new[] { "alice", "bob", "carol" }) Hosts.Deliver(user, "after reload");
            Hosts.Call(service, "OnCustomCommand", 130);
            // All three remaining mailboxes must be downloaded after the reload.
            Assert.Equal(3, Hosts.WaitSink(3).Count);
        }
        finally { Stop(service); }
    }

    [Fact]
    public void CorruptSettingsAreReported()
    {
        // OnStart stops the service itself (ServiceBase.Stop runs OnStop) and starts nothing
        System.Action startAndStop = () => Hosts.Call(Start(), "OnStop");
        Hosts.Reset();
        Hosts.WriteAppSettings(1);
        // Truncated XML for the profiles must log error 803 and leave the service unstarted.
        File.WriteAllText(Hosts.Settings + "UserSettings.xml", "<usersettings><mailboxes>");
        startAndStop();
        Hosts.Until(() => Hosts.Log().Contains("Error code: 803"));
        Assert.Contains("Error code: 803", Hosts.Log());
        Assert.DoesNotContain("Service started.", Hosts.Log());

        // With AppSettings.xml also truncated, error 804 is looked for in the system Application
        // event log instead of the log file.
        File.WriteAllText(Hosts.Settings + "AppSettings.xml", "<AppSettings><connection>");
        // One second earlier than now, so an entry written within the same second still passes the
        // TimeGenerated filter.
        DateTime before = DateTime.Now.AddSeconds(-1);
        startAndStop();
        Func<bool> logged = () => new EventLog("Application").Entries.Cast<EventLogEntry>().Any(e => e.InstanceId == 804 && e.TimeGenerated >= before);
        Hosts.Until(logged);
        Assert.True(logged());
    }
}
