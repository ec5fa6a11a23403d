using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using ExchangeConnectorSettings;
using POP3.conneX.Snapin;
using Xunit;

/// <summary>
/// The snap-in's pages in the console stand-in, against the service run by the service-manager
/// stand-in.
/// </summary>
public partial class SnapinTests : IClassFixture<SnapinTests.Service>
{
    public class Service : IDisposable
    {
        private readonly Ui.ServiceHost host;

        public Service()
        {
            Hosts.Reset();
            Hosts.WriteAppSettings(1);
            host = new Ui.ServiceHost();
        }

        public void Dispose()
        {
            host.Dispose();
        }
    }

    /// <summary>The service stopped, so that it neither reads nor writes the settings meanwhile; fresh settings (interval 1 minute, event logging on) and profiles; the service started on them.</summary>
    static void Restart(params string[] profiles)
    {
        SampleScopeNode.mySC.Stop();
        Hosts.Reset(profiles);
        Hosts.WriteAppSettings(1);
        foreach (string user in profiles) Hosts.AddProfile(user, user == "bob", false);
        SampleScopeNode.mySC.Start();
    }

    // S1: the status page shows the running service, and start is offered only when it is stopped
    [Fact]
    public void StatusPage()
    {
        FormView view = Ui.View("Service status");
        try
        {
            Hosts.Call(view.Control, "ServiceMonitor");
            Assert.StartsWith("Running - ", Ui.Field<Label>(view.Control, "LbService").Text);
            Assert.EndsWith("VELTADOR POP3conneX", Ui.Field<Label>(view.Control, "LbService").Text);
            Assert.False(view.ScopeNode.ActionsPaneItems.First(a => (string)a.Tag == "StartService").Enabled);
            Assert.True(view.ScopeNode.ActionsPaneItems.First(a => (string)a.Tag == "StopService").Enabled);
            TextBox diagnosis = Ui.Field<TextBox>(view.Control, "TxtErrorDetails");
            Hosts.Until(() => { Hosts.Call(view.Control, "onElapsedTime", null, null); return diagnosis.Text.Length > 0; });
            Assert.Contains("Unable to locate any Exchange recipient", Ui.Field<TextBox>(view.Control, "TxtErrorDetails").Text);
        }
        // the page's timer outlives the view and reads AppSettings.xml on a pool thread: push its next read past the run
        finally { view.Control.GetType().GetField("ElapsedUpdateInfo", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(view.Control, int.MaxValue); }
    }

    // S2: stop, start, download now and clear history act on the running service
    [Fact]
    public void ServiceActions()
    {
        ScopeNode node = Ui.Node("Service status");
        Ui.Action(node, "StopService");
        SampleScopeNode.mySC.Refresh();
        Assert.Equal("Stopped", SampleScopeNode.mySC.Status.ToString());
        Hosts.Reset("alice");
        Hosts.WriteAppSettings(1);
        Hosts.AddProfile("alice", false, true);
        Ui.Action(node, "StartService");
        SampleScopeNode.mySC.Refresh();
        Assert.Equal("Running", SampleScopeNode.mySC.Status.ToString());

        Hosts.Deliver("alice", "download now");
        Ui.Action(node, "DownloadNow");
        Assert.Single(Hosts.WaitSink(1));
        Hosts.Until(() => File.Exists(Hosts.Settings + "MailDownloadHistory.xml"));
        Ui.Action(node, "ClearHistory");
        Ui.Action(node, "DownloadNow");
        Hosts.Until(() => Hosts.Log().Contains("history is been cleaned"));
        Assert.Contains("The mail download history is been cleaned.", Hosts.Log());
    }

    // S5: the profile list, its quick search, and Delete / Enable / Disable on the file and the service
    [Fact]
    public void UserProfilesList()
    {
        Restart("alice", "bob");
        FormView view = Ui.View("User profiles");
        ListView list = Ui.Field<ListView>(view.Control, "UserListView");
        Assert.Equal(new[] { "alice", "bob" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));

        TextBox search = Ui.Field<TextBox>(view.Control, "UserTextBox");
        search.Text = "bo";
        Assert.Equal(new[] { "bob" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
        search.Text = string.Empty;

        // disabled, the service (told by 129) leaves alice's mail alone; enabled again, it downloads it
        list.Items[0].Selected = true;
        Action<string> select = tag => Hosts.Call(view, "OnSelectionAction", view.SelectionData.ActionsPaneItems.First(a => (string)a.Tag == tag), new AsyncStatus());
        select("DisableSelection");
        Assert.False(new GetUserSettings("").Getenable[0]);
        Assert.Equal(1, list.Items[0].ImageIndex);
        Thread.Sleep(1500);
        Hosts.ResetMail("alice");
        Hosts.Deliver("alice", "while disabled");
        SampleScopeNode.mySC.ExecuteCommand(130);
        Thread.Sleep(3000);
        Assert.Empty(Hosts.Sink());

        list.Items[0].Selected = true;
        select("EnableSelection");
        Assert.True(new GetUserSettings("").Getenable[0]);
        Thread.Sleep(1500);
        SampleScopeNode.mySC.ExecuteCommand(130);
        Assert.Single(Hosts.WaitSink(1));

        list.Items[0].Selected = false;
        list.Items[1].Selected = true;
        Assert.Equal(new[] { "Are you sure you want to delete this user profile permanently?" }, Ui.Run(() => select("DeleteSelection"), DialogResult.Yes));
        Assert.Equal(0, new GetUserSettings("").GetHowManyUsers);
        Assert.Single(list.Items);
    }

    // S8: the event logging page shows, reloads, exports and deletes EventLog.log
    [Fact]
    public void EventLoggingPage()
    {
        Restart();
        FormView view = Ui.View("Event logging");
        TextBox text = Ui.Field<TextBox>(view.Control, "TxtLogger");
        Assert.Contains("Service started.", text.Text);
        File.AppendAllText(Hosts.Settings + "EventLog.log", "a new entry\r\n");
        Ui.Action(view.ScopeNode, "ReloadLogger");
        Assert.Contains("a new entry", text.Text);

        string copy = Path.Combine(Path.GetTempPath(), "exported-log.txt");
        File.Delete(copy);
        Ui.Run(() => Ui.Action(view.ScopeNode, "ExportLogger"), DialogResult.OK, dialog =>
        {
            Ui.Find<ComboBox>(dialog, c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("*")).Text = copy; // the file name

            Ui.Click(dialog, "Save");
        });
        Assert.Contains("a new entry", File.ReadAllText(copy));

        Ui.Run(() => Ui.Action(view.ScopeNode, "DeleteLogger"), DialogResult.Yes); // a copy asked for, its save dialog closed
        Assert.True(File.Exists(Hosts.Settings + "EventLog.log"));
        Ui.Run(() => Ui.Action(view.ScopeNode, "DeleteLogger"), DialogResult.No);
        Assert.False(File.Exists(Hosts.Settings + "EventLog.log"));
        Assert.Equal("No errors or warnings detected.", text.Text);

        view.Control.Dispose(); // the view closed: the node's Reload reaches it no more
        File.WriteAllText(Hosts.Settings + "EventLog.log", "after close\r\n");
        Ui.Action(view.ScopeNode, "ReloadLogger");
        Assert.Equal("No errors or warnings detected.", text.Text);
    }
}
