/*
 * Covers the user profile sheets of the snap-in. It shows and edits a stored profile, tests its
 * login, and edits routing rules in nested dialogs, and the service must then download with the
 * result. It creates new profiles with an encrypted password, and checks the refusals of the
 * profile pages. Stored profiles are read back with GetUserSettings, where index 0 is the alice
 * profile left by Restart. The two helpers below select the first listed profile and fill the rule
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using ExchangeConnectorSettings;
using POP3.conneX.Snapin;
using Xunit;

public partial class SnapinTests
{
    /// <summary>Opens the property sheet of the first profile in the list and hands it to answer.</summary>
    static List<string> ProfileSheet(Action<Form> answer, DialogResult reply = DialogResult.OK)
    {
        // The sheet is opened from the selection of the list, so the first item must be selected
        // before Properties is shown.
        FormView view = Ui.View("User profiles");
        Ui.Field<ListView>(view.Control, "UserListView").Items[0].Selected = true;
        return Ui.Run(() => view.SelectionData.ShowPropertySheet("Properties"), reply, answer);
    }

    /// <summary>Adds (or edits) a rule in the routing rules dialog; a repeated rule reopens the rule dialog, which is cancelled.</summary>
    static List<string> AddRule(Form rules, string recipient, string rule, string button = "Add...")
    {
        // Counts the dialogs handed over. The first gets the recipient and the rule in its first
        // two text boxes and is confirmed. Any later one is cancelled.
        int opened = 0;
        return Ui.Run(() => Ui.Click(rules, button), DialogResult.OK, one =>
        {
            if (opened++ > 0) { Ui.Click(one, "Cancel"); return; }
            TextBox[] fields = Ui.All<TextBox>(one).ToArray();
            fields[0].Text = recipient;
            fields[1].Text = rule;
            Ui.Click(one, "OK");
        });
    }

    // S6 and C1: the sheet shows the stored profile, tests the login, and OK stores the changes the service then uses
    [Fact]
    public void ProfileSheetStoresChanges()
    {
        Restart("alice");
        List<string> messages = ProfileSheet(sheet =>
        {
            UserPropertiesControl_TAB1 general = Ui.Find<UserPropertiesControl_TAB1>(sheet);
            Assert.Equal("alice", Ui.Field<TextBox>(general, "TxtUserName").Text);
            Assert.Equal("alice-secret", Ui.Field<TextBox>(general, "TxtPassword").Text);
            // The stored password must pass the test; "wrong" must then fail with code 602, the
            // POP3 login error seen in ConnectorTests.
            Ui.Click(general, "Test connection");
            Ui.Field<TextBox>(general, "TxtPassword").Text = "wrong";
            Ui.Click(general, "Test connection");
            Ui.Field<TextBox>(general, "TxtPassword").Text = "alice-secret";
            Ui.Field<RadioButton>(general, "RadioIMAP4").Checked = true;
            Ui.Field<NumericUpDown>(general, "NumPort").Value = Convert.ToInt32(Hosts.ImapPort);

            UserPropertiesControl_TAB2 recipient = Ui.Find<UserPropertiesControl_TAB2>(sheet);
            Ui.Field<RadioButton>(recipient, "RadioAutoR").Checked = true;
            Ui.Run(() => Ui.Click(recipient, "Routing roules..."), DialogResult.OK, rules =>
            {
                // A rule is added, selected, then edited, so only the edited sales rule may be
                // stored.
                AddRule(rules, "old-team@example.com", "old@example.com");
                Ui.Field<ListView>(rules, "listView1").Items[0].Selected = true;
                AddRule(rules, "sales-team@example.com", "sales@example.com", "Edit...");
                Ui.Click(rules, "OK");
            });
            Ui.Click(sheet, "OK");
        });
        Assert.Equal("Connection test succeeded.", messages[0]);
        Assert.Contains("Error code: 602", messages[1]);

        var stored = new GetUserSettings("PERMISSION_KEY_PLACEHOLDER");
        Assert.True(stored.GetImapMode[0]);
        Assert.Equal(Hosts.ImapPort, stored.GetserverPort[0]);
        // RadioAutoR alone is stored as 1 (routing); the new profile below adds CatchAllBox and is
        // stored as 2.
        Assert.Equal(1, stored.GetAutoDetectRecipient[0]);
        Assert.Equal("sales-team@example.com", stored.GetRoutingRecipient[0]);
        Assert.Equal("sales@example.com", stored.GetRoutingRules[0]);
        ProfileSheet(sheet => // reopened and applied, custom headers stay off
        {
            UserPropertiesControl_TAB2 recipient = Ui.Find<UserPropertiesControl_TAB2>(sheet);
            Ui.Field<RadioButton>(recipient, "RadioAutoR").Checked = true;
            Ui.Field<CheckBox>(recipient, "CatchAllBox").Checked = true;
            // Ticking and then clearing CatchAllBox must leave the custom headers empty after OK.
            Ui.Field<CheckBox>(recipient, "CatchAllBox").Checked = false;
            Ui.Click(sheet, "OK");
        });
        Assert.Equal("", new GetUserSettings("PERMISSION_KEY_PLACEHOLDER").GetCustomHeadersList[0]);

        Thread.Sleep(1500);
        Hosts.Deliver("alice", "routed", "sales@example.com");
        SampleScopeNode.mySC.ExecuteCommand(130);
        Assert.Contains("X-Rcpt-Args: sales-team@example.com", Hosts.WaitSink(1).Single());
    }

    // S7: a new profile is appended (password encrypted) and listed
    [Fact]
    public void NewUserProfile()
    {
        Restart("alice");
        FormView list = Ui.View("User profiles");
        Assert.Empty(Ui.Run(() => Ui.Action(list.ScopeNode, "NewUserProfile"), DialogResult.OK, sheet =>
        {
            UserPropertiesControl_TAB1 general = Ui.Find<UserPropertiesControl_TAB1>(sheet);
            Ui.Field<TextBox>(general, "TxtUserName").Text = "carol";
            Ui.Field<TextBox>(general, "TxtPassword").Text = "carol-secret";
            Ui.Field<TextBox>(general, "TxtServer").Text = "127.0.0.1";
            Ui.Field<NumericUpDown>(general, "NumPort").Value = Convert.ToInt32(Hosts.Pop3Port);
            UserPropertiesControl_TAB2 recipient = Ui.Find<UserPropertiesControl_TAB2>(sheet);
            Ui.Field<RadioButton>(recipient, "RadioAutoR").Checked = true;
            Ui.Field<CheckBox>(recipient, "CatchAllBox").Checked = true;
            Ui.Click(sheet, "OK");
        }));
        var stored = new GetUserSettings("PERMISSION_KEY_PLACEHOLDER");
        // alice is at index 0 and carol at index 1, while the count reads 1, so GetHowManyUsers is
        // checked as the last index; ProfileChecks expects 0 with alice alone.
        Assert.Equal(1, stored.GetHowManyUsers);
        Assert.Equal("carol", stored.Getmailbox_name[1]);
        Assert.Equal("carol-secret", stored.Getpassword[1]);
        Assert.Equal(2, stored.GetAutoDetectRecipient[1]);
        // The password reads back as typed, but it must not appear in plain text in the file.
        Assert.DoesNotContain("carol-secret", File.ReadAllText(Hosts.Settings + "UserSettings.xml"));
        Assert.Contains("carol", Ui.Field<ListView>(list.Control, "UserListView").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
    }

    // the checks of the profile pages: empty fields, no recipient, a profile that exists, no routing rule, a rule twice
    [Fact]
    public void ProfileChecks()
    {
        Restart("alice");
        ScopeNode node = Ui.View("User profiles").ScopeNode;
        // Fills user, password, server and recipient, then presses OK and Cancel, so a refused OK
        // still leaves the sheet closed.
        Func<string, string, string, List<string>> newProfile = (user, server, recipient) => Ui.Run(() => Ui.Action(node, "NewUserProfile"), DialogResult.OK, sheet =>
        {
            UserPropertiesControl_TAB1 general = Ui.Find<UserPropertiesControl_TAB1>(sheet);
            Ui.Field<TextBox>(general, "TxtUserName").Text = user;
            Ui.Field<TextBox>(general, "TxtPassword").Text = "secret";
            Ui.Field<TextBox>(general, "TxtServer").Text = server;
            Ui.Field<TextBox>(Ui.Find<UserPropertiesControl_TAB2>(sheet), "txtRecipient").Text = recipient;
            Ui.Click(sheet, "OK");
            Ui.Click(sheet, "Cancel");
        });
        Assert.Equal("Some fields are empty or wrong.", newProfile(string.Empty, "127.0.0.1", string.Empty).Single());
        byte[] before = File.ReadAllBytes(Hosts.Settings + "UserSettings.xml");
        // bob has a server but no recipient. The refusal must leave the users file byte for byte
        // the same.
        Assert.Equal("You haven't selected any user recipient.", newProfile("bob", "localhost", string.Empty).Single());
        Assert.Equal(before, File.ReadAllBytes(Hosts.Settings + "UserSettings.xml"));
        Assert.Equal("The user alice combined with the server 127.0.0.1 already exists.", newProfile("alice", "127.0.0.1", "alice@example.com").Single());
        // After all three refusals only alice is stored (last index 0).
        Assert.Equal(0, new GetUserSettings("").GetHowManyUsers);

        List<string> repeated = null;
        List<string> messages = ProfileSheet(sheet =>
        {
            UserPropertiesControl_TAB2 recipient = Ui.Find<UserPropertiesControl_TAB2>(sheet);
            Ui.Field<RadioButton>(recipient, "RadioAutoR").Checked = true;
            // Routing is chosen but no rule exists yet, so this OK must be refused; the sheet
            // stays open for the rules dialog.
            Ui.Click(sheet, "OK");
            Ui.Run(() => Ui.Click(recipient, "Routing roules..."), DialogResult.OK, rules =>
            {
                AddRule(rules, "sales-team@example.com", "sales@example.com");
                // The same rule a second time must be refused, and the rule dialog it reopens is
                // cancelled by AddRule.
                repeated = AddRule(rules, "sales-team@example.com", "sales@example.com");
                Ui.Click(rules, "Cancel");
            });
            Ui.Click(sheet, "Cancel");
        });
        Assert.Equal(new[] { "You haven't selected any routing rule." }, messages);
        Assert.Equal(new[] { "This criteria all ready exist" }, repeated);
    }
}
