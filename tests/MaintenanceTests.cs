/*
 * Covers two snap-in dialogs. The activation dialog must refuse codes that do not validate and
 * leave Activation.xml untouched. The maintenance page (GlobalError) must list the error and
 * warning flags, restore the default settings so an open options page reloads, and add the routing
 * rules element to an old users file. Static flags and settings files are reached through
 * reflection and the Hosts settings folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ExchangeConnectorSettings;
using POP3.conneX.Snapin;
using Xunit;

public partial class SnapinTests
{
    // S9: the activation dialog shows the order detail and the trial days, and refuses codes that do not validate
    [Fact]
    public void ActivationRefusesInvalidCodes()
    {
        Restart();
        new POP3conneXSnapIn();
        // Read after the snap-in is created, so the final comparison proves the refused codes
        // wrote nothing.
        string stored = File.ReadAllText(Hosts.Settings + "Activation.xml");
        List<string> labels = null, messages = Ui.Run(() => new ActivationForm().ShowDialog(), DialogResult.OK, form =>
        {
            labels = Ui.All<Label>(form).Select(l => l.Text).ToList();
            // The three codes are too short, well-formed but invalid, and empty. Each Activate
            // click must give the same refusal, so the test expects it three times.
            foreach (string code in new[] { "12345", "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE", string.Empty })
            {
                Ui.All<TextBox>(form).Single().Text = code;
                Ui.Click(form, "Activate");
            }
            Ui.Click(form, "Close");
        });
        Assert.Contains("Order detail: " + ProductActivation.CustomerOrderDetail, labels);
        // The settings were just reset, so the whole trial period is expected to be left.
        Assert.Contains("Trial period: 60 days left of 60.", labels);
        Assert.Equal(Enumerable.Repeat("The activation code is not valid.", 3), messages);
        Assert.False(ProductActivation.ActivationBooked || ProductActivation.RegistredActivation);
        Assert.Equal(stored, File.ReadAllText(Hosts.Settings + "Activation.xml"));
    }

    // S10: maintenance lists the errors, restores the default settings (the open options page reloads) and updates an old users file
    [Fact]
    public void Maintenance()
    {
        Restart();
        // The interval is stored as 9 so the restore to 15 is visible both in the file and on the
        // open page.
        new SetConfiguration().WriteConfiguration(0, 9, 9, "127.0.0.1", Hosts.SmtpPort, false, false, false, "", true);
        File.WriteAllText(Hosts.Settings + "UserSettings.xml", "<usersettings><mailboxes><recipient>r@example.com</recipient><mailbox_name>old</mailbox_name><serverName>pop.example.com</serverName><enable>true</enable></mailboxes></usersettings>");
        // GlobalErrorManager is not public, so it is found by name in the snap-in assembly. Its
        // static flags are set to the values expected to produce the error and warning lines
        // checked below, and are set back to 0 at the end because static fields outlive this test.
        Type flags = typeof(GlobalError).Assembly.GetType("POP3.conneX.Snapin.GlobalErrorManager");
        flags.GetField("ErrorFlag").SetValue(null, 8);
        flags.GetField("WarningFlag").SetValue(null, 1);

        OptionPropertyPage_TAB1 options = new OptionPropertyPage_TAB1();
        // OnInitialize is not public. Calling it through Hosts.Call opens the options page, so the
        // restore below can be seen reloading its NumInterval.
        Hosts.Call(options, "OnInitialize");
        GlobalError maintenance = new GlobalError();
        TextBox info = Ui.All<TextBox>(maintenance).Single();
        Assert.Contains("Error: Details: Unable to locate any Exchange recipient. Exchange organization unavailable.", info.Text);
        Assert.Contains("Warning: Details: Downloading message stopping.", info.Text);
        Assert.Contains("Total Network card installed on this machine is: ", info.Text);

        Assert.Equal(new[] { "Restore the default settings? The options and the hours of download are reset." }, Ui.Run(maintenance.RestoreDefaultSettings, DialogResult.Yes));
        Assert.Equal(15, new GetConfiguration().Getinterval);
        Assert.Equal(15, Ui.Field<NumericUpDown>(options.Control, "NumInterval").Value);

        // The users file written above has no RoutingRules element; the update must add it and
        // report it in the same text box.
        maintenance.UpdateUsersFile();
        Assert.Contains("<RoutingRules>", File.ReadAllText(Hosts.Settings + "UserSettings.xml"));
        Assert.Contains("The users file is updated.", info.Text);
        flags.GetField("ErrorFlag").SetValue(null, 0);
        flags.GetField("WarningFlag").SetValue(null, 0);
    }
}
