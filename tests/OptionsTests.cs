/*
 * Covers the options sheet and the hours manager of the snap-in. The options sheet reads
 * AppSettings.xml, tests the SMTP server, and writes its settings on OK, after which the service
 * must deliver with them. The hours manager stores 168 hourly switches (7 days by 24), each as
 * three entries whose third is the on flag. The grid buttons toggle a day row, an hour column or
 * the whole grid. Results are read back with GetConfiguration, and the grid field is reached by
 * reflection.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using ExchangeConnectorSettings;
using POP3.conneX.Snapin;
using Xunit;

public partial class SnapinTests
{
    // S3 and C2: the options sheet shows AppSettings.xml, tests the SMTP server, and OK writes it and tells the service
    [Fact]
    public void OptionsSheet()
    {
        Restart("alice");
        // Port 1 is stored so the first connection test is expected to fail before the sink port
        // is typed in.
        new SetConfiguration().WriteConfiguration(0, 5, 1, "127.0.0.1", "1", false, false, false, "", true);
        SampleScopeNode.mySC.ExecuteCommand(128);
        ScopeNode node = new POP3conneXSnapIn().RootNode;
        // The sheet is driven twice through the test button: the stored port fails, the sink port
        // succeeds. It then sets interval 7, ticks ChkDeleteUnable on the second tab and presses
        // OK.
        System.Collections.Generic.List<string> messages = Ui.Run(() => node.ShowPropertySheet("Options"), DialogResult.OK, sheet =>
        {
            OptionPropertyControl_TAB1 general = Ui.Find<OptionPropertyControl_TAB1>(sheet);
            Assert.Equal("1", Ui.Field<TextBox>(general, "TxtPort").Text);
            Ui.Click(general, "Test connection");
            Ui.Field<TextBox>(general, "TxtPort").Text = Hosts.SmtpPort;
            Ui.Click(general, "Test connection");
            Ui.Field<NumericUpDown>(general, "NumInterval").Value = 7;
            Ui.Field<CheckBox>(Ui.Find<OptionPropertyControl_TAB2>(sheet), "ChkDeleteUnable").Checked = true;
            Ui.Click(sheet, "OK");
        });
        Assert.StartsWith("Connection test failed.", messages[0]);
        Assert.Equal("Connection test succeeded.", messages[1]);
        GetConfiguration stored = new GetConfiguration();
        // OK must have written the interval, the new port and the delete flag, and kept event
        // logging on.
        Assert.Equal(7, stored.Getinterval);
        Assert.Equal(Hosts.SmtpPort, stored.GetsmtpPort);
        Assert.True(stored.GetSMTPDeleteUnableMessage && stored.GetEnableEventLog);
        Assert.Null(typeof(OptionPropertyPage_TAB1.FactoryReset).GetField("FReset", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)); // the closed sheet hears no reset

        Thread.Sleep(1500);
        // The service must now deliver to the sink port that was just saved.
        Hosts.Deliver("alice", "after the options");
        SampleScopeNode.mySC.ExecuteCommand(130);
        Assert.Single(Hosts.WaitSink(1));
    }

    // S4: the hours manager shows the schedule, and OK stores the hours switched off
    [Fact]
    public void HoursManagerStoresSchedule()
    {
        Restart();
        Ui.Run(() => Ui.Action(new POP3conneXSnapIn().RootNode, "HoursManager"), DialogResult.OK, hours =>
        {
            Ui.Click(hours, "Monday");
            Ui.Click(hours, "OK");
        });
        ArrayList stored = new GetConfiguration().ReadHoursConfiguration();
        // hour / 24 is the day index, and the flag sits at hour * 3 + 2. For hour 30: day 1
        // (Monday), index 92, expected off; every other day stays on.
        for (int hour = 0; hour < 168; hour++)
            Assert.Equal(hour / 24 != 1, Convert.ToBoolean(stored[hour * 3 + 2]));
    }

    // the day, hour and All buttons switch a row, a column or the grid: all on becomes all off, anything else all on
    [Fact]
    public void HourGridButtons()
    {
        Restart();
        // All hours on except day 2, hour 5. The grid is indexed [hour, day], so that switch is
        // grid[5, 2].
        bool[] schedule = Enumerable.Repeat(true, 168).ToArray();
        schedule[2 * 24 + 5] = false;
        new SetConfiguration().WriteHoursConfiguration(schedule);
        Ui.Run(() => new HoursManager().ShowDialog(), DialogResult.OK, hours =>
        {
            CheckBox[,] grid = (CheckBox[,])typeof(HoursManager).GetField("CheckHours", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            Assert.False(grid[5, 2].Checked);
            // Tuesday's row is not all on, so it turns all on; the second click turns it all off.
            // The hour 5 column now has day 2 off, so it turns all on, then all off. All behaves
            // the same way on the whole grid.
            Ui.Click(hours, "Tuesday");
            Assert.True(grid[5, 2].Checked);
            Ui.Click(hours, "Tuesday");
            Assert.False(grid[0, 2].Checked || grid[5, 2].Checked);
            Ui.Find<Button>(hours, b => b.Name == "cmdBtnHours5").PerformClick();
            Assert.True(grid[5, 2].Checked && grid[5, 6].Checked);
            Ui.Find<Button>(hours, b => b.Name == "cmdBtnHours5").PerformClick();
            Assert.False(grid[5, 0].Checked);
            Ui.Click(hours, "All");
            Assert.True(grid[0, 2].Checked && grid[5, 0].Checked);
            Ui.Click(hours, "All");
            Assert.False(grid[23, 6].Checked);
            Ui.Click(hours, "Cancel");
        });
        // Cancel must leave the stored schedule as written: index (2 * 24 + 5) * 3 + 2 = 161 is
        // still off.
        Assert.False(Convert.ToBoolean(new GetConfiguration().ReadHoursConfiguration()[(2 * 24 + 5) * 3 + 2]));
    }
}
