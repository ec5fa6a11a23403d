/*
 * Drives the settings library directly against the files in Hosts.Settings: global settings, the
 * weekly schedule, mailbox profiles, download and failure history, activation data and Cripto.
 * Each test resets the folder and constructs GetConfiguration first, because its constructor
 * creates AppSettings.xml with defaults when that file is missing. Readers are built again after
 * each write, because a reader holds what it read when it was constructed, and only
 * ReadUserSettings reloads one.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using ExchangeConnectorSettings;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// The key handed to GetUserSettings for decrypting passwords; a reader given another key reads
    /// the password as empty.
    /// </summary>
    const string Key = "PERMISSION_KEY_PLACEHOLDER";

    // L1: defaults on a clean machine, then write and read back (flags packed in SendServiceMail)
    [Fact]
    public void GlobalSettingsCreatedWrittenAndRead()
    {
        Hosts.Reset();
        var defaults = new GetConfiguration();
        Assert.True(File.Exists(Hosts.Settings + "AppSettings.xml"));
        Assert.Equal(5, defaults.GetmaxConnections);
        Assert.Equal("localhost", defaults.GetexchangeServer);

        // The three flags read back below come through separate getters, while SendServiceMail
        // stays false.
        Assert.True(new SetConfiguration().WriteConfiguration(0, 7, 3, "mx.example.com", "2525", true, true, false, "admin@example.com", true));
        var read = new GetConfiguration();
        Assert.Equal(7, read.GetmaxConnections);
        Assert.Equal(3, read.Getinterval);
        Assert.Equal("2525", read.GetsmtpPort);
        Assert.True(read.GetsmtpSsl && read.GetSMTPDeleteUnableMessage && read.GetEnableEventLog);
        Assert.False(read.GetSendServiceMail);
        Assert.Equal("admin@example.com", read.GetServiceMailTO);

        // UpdateFlag marks the settings as changed, and a fresh reader reports this as
        // GetIsChanged.
        new SetConfiguration().UpdateFlag();
        Assert.True(new GetConfiguration().GetIsChanged);
    }

    [Fact]
    public void CorruptGlobalSettingsAreFlagged()
    {
        Hosts.Reset();
        new GetConfiguration();
        File.WriteAllText(Hosts.Settings + "AppSettings.xml", "<AppSettings><connection>");
        // Truncated XML sets GetExeptionDetectFlag rather than throwing out of the constructor.
        Assert.True(new GetConfiguration().GetExeptionDetectFlag);
    }

    // L2: the weekly schedule, 168 hours, written and read back in order
    [Fact]
    public void WeeklyScheduleRoundTrip()
    {
        Hosts.Reset();
        new GetConfiguration();
        // Hours 0, 5, 10 and so on are off and the rest are on, so a mix-up of positions shows up.
        bool[] hours = Enumerable.Range(0, 168).Select(h => h % 5 != 0).ToArray();
        new SetConfiguration().WriteHoursConfiguration(hours);
        ArrayList read = new GetConfiguration().ReadHoursConfiguration();
        // Three entries come back for each hour, and the third one is the on/off flag: hour 5 is
        // read[17] and reads false.
        Assert.Equal(168 * 3, read.Count);
        for (int h = 0; h < 168; h++) Assert.Equal(hours[h], Convert.ToBoolean(read[h * 3 + 2]));
    }

    // L3: profiles appended, read, updated, enabled, deleted; passwords stored encrypted
    [Fact]
    public void MailboxProfiles()
    {
        Hosts.Reset();
        new GetConfiguration();
        var set = new SetUserSettings();
        Assert.True(set.AppendUserSettings("a@example.com", "alice", "pw-a", "pop.example.com", 110, true, true, 3, true, true, 4, 30, 2, "X-To", "", "", false, ""));
        Assert.True(set.AppendUserSettings("b@example.com", "bob", "pw-b", "imap.example.com", 143, false, false, 0, true, false, 0, 0, 1, "", "r@example.com", "to@example.com", true, ""));
        // Same mailbox name and server as bob's profile: the duplicate is refused.
        Assert.False(set.AppendUserSettings("c@example.com", "bob", "pw-c", "imap.example.com", 143, false, false, 0, true, false, 0, 0, 0, "", "", "", false, ""));
        Assert.DoesNotContain("pw-a", File.ReadAllText(Hosts.Settings + "UserSettings.xml"));

        var all = new GetUserSettings(Key);
        // GetHowManyUsers gives the highest index, not the count: two profiles give 1.
        Assert.Equal(1, all.GetHowManyUsers);
        Assert.Equal("pw-a", all.Getpassword[0]);
        Assert.True(all.Getssl[0] && all.GetIgnoreInvalidCertificate[0]);
        Assert.Equal(3, all.GetAuthenticationMode[0]);
        Assert.Equal(2, all.GetAutoDetectRecipient[0]);
        Assert.Equal("X-To", all.GetCustomHeadersList[0]);
        Assert.True(all.GetImapMode[1]);
        Assert.Equal("imap.example.com", all.GetserverName[1]);
        // No argument of the append names a folder, yet it reads back as Inbox.
        Assert.Equal("Inbox", all.GetImapFolder[1]);
        Assert.Equal(string.Empty, new GetUserSettings("another key").Getpassword[0]);

        // The profile is found by its old name and server, then replaced, including its name,
        // server, port and IMAP mode.
        Assert.True(set.UpdateUserSettings("bob", "imap.example.com", "b2@example.com", "bobby", "pw-b2", "pop2.example.com", 995, true, false, 1, true, true, 2, 0, 0, "", "", "", false, ""));
        Assert.True(set.EnableUserSettings("alice", "pop.example.com", false));
        var one = new GetUserSettings(Key);
        // ReadUserSettings(1) loads only row 1, bob's, into index 0.
        one.ReadUserSettings(1);
        Assert.Equal("bobby", one.Getmailbox_name[0]);
        Assert.Equal("pw-b2", one.Getpassword[0]);
        Assert.Equal("995", one.GetserverPort[0]);
        Assert.False(one.GetImapMode[0]);
        Assert.False(new GetUserSettings(Key).Getenable[0]);

        Assert.True(set.DeleteUserSettings("alice", "pop.example.com"));
        Assert.Equal(0, new GetUserSettings(Key).GetHowManyUsers);
    }

    [Fact]
    public void OldUsersFileUpdatedTo3X()
    {
        Hosts.Reset();
        new GetConfiguration();
        File.WriteAllText(Hosts.Settings + "UserSettings.xml", "<usersettings><mailboxes><recipient>r@example.com</recipient><mailbox_name>old</mailbox_name><serverName>pop.example.com</serverName><enable>true</enable></mailboxes></usersettings>");
        var set = new SetUserSettings();
        // The first call converts the old file and returns 0; the second finds it already
        // converted and returns 1.
        Assert.Equal(0, set.UpdateTo3XVersion());
        Assert.Equal(1, set.UpdateTo3XVersion());
        string xml = File.ReadAllText(Hosts.Settings + "UserSettings.xml");
        Assert.Contains("<ConnectTimeOut>0</ConnectTimeOut>", xml);
        Assert.Contains("<AutoDetectRecipient>False</AutoDetectRecipient>", xml);
    }

    [Fact]
    public void CorruptUsersFileIsFlagged()
    {
        Hosts.Reset();
        new GetConfiguration();
        var read = new GetUserSettings(Key);
        File.WriteAllText(Hosts.Settings + "UserSettings.xml", "<usersettings><mailboxes>");
        Assert.True(new GetUserSettings(Key).GetExeptionDetectFlag);
        // A reader constructed before the file was corrupted also sets the flag when it reloads a
        // row.
        read.ReadUserSettings(0); // one row, as the profile pages read it
        Assert.True(read.GetExeptionDetectFlag);
    }

    // L4: download history and failure history
    [Fact]
    public void DownloadAndFailureHistory()
    {
        Hosts.Reset();
        new GetConfiguration();
        var history = new MailHistory();
        // ClearHistory keeps three days for alice, so the ten-day-old entry goes and the current
        // one stays.
        string old = DateTime.Now.AddDays(-10).ToString(), now = DateTime.Now.ToString();
        Assert.True(history.WriteHistory("alice", "pop.example.com", new ArrayList { "id1", "id2" }, new ArrayList { old, now }));
        Assert.True(history.WriteHistory("gone", "pop.example.com", new ArrayList { "id9" }, new ArrayList { now }));
        // "malice" contains "alice"; reading alice's history must not pick up id7.
        Assert.True(history.WriteHistory("malice", "pop.example.com", new ArrayList { "id7" }, new ArrayList { now }));
        ArrayList ids = new ArrayList(), times = new ArrayList();
        Assert.True(history.ReadIDHistory("alice", "pop.example.com", ref ids, ref times));
        Assert.Equal(new[] { "id1", "id2" }, ids.Cast<string>());
        Assert.Equal(now, times[1]);

        // entries older than the profile's days go, and so do those of mailboxes no longer listed
        Assert.True(history.ClearHistory(new ArrayList { "alice:pop.example.com§true§3§true" }));
        ids.Clear(); times.Clear();
        history.ReadIDHistory("alice", "pop.example.com", ref ids, ref times);
        Assert.Equal(new[] { "id2" }, ids.Cast<string>());
        ids.Clear(); times.Clear();
        history.ReadIDHistory("gone", "pop.example.com", ref ids, ref times);
        Assert.Empty(ids);

        // Failure history lives in its own store behind the same write and read calls.
        var wrong = new MailWrongHistory();
        Assert.True(wrong.WriteHistory("alice", "pop.example.com", new ArrayList { "bad1" }, new ArrayList { now }));
        ids.Clear(); times.Clear();
        Assert.True(wrong.ReadIDHistory("alice", "pop.example.com", ref ids, ref times));
        Assert.Equal(new[] { "bad1" }, ids.Cast<string>());
    }

    // L5: activation data created on first read, then the code stored encrypted
    [Fact]
    public void ActivationData()
    {
        Hosts.Reset();
        // On the first read Activation.xml is created; the order detail is stored encrypted and
        // the trial start is set to now.
        var first = new GetConfiguration("ORDER-4711");
        Assert.True(File.Exists(Hosts.Settings + "Activation.xml"));
        Assert.DoesNotContain("ORDER-4711", File.ReadAllText(Hosts.Settings + "Activation.xml"));
        // The file already exists, so this argument is not stored, and the first order detail
        // comes back.
        var read = new GetConfiguration("ignored");
        Assert.Equal("ORDER-4711", read.GetCustomerOrderDetail);
        Assert.Equal("POP3conneX", read.GetProductId);
        Assert.True((DateTime.Now - read.GetTrialStartDate).TotalMinutes < 5);

        Assert.True(new SetConfiguration().WriteActivationCode("AAAAA-BBBBB-CCCCC-DDDDD-EEEEE"));
        Assert.Equal("AAAAA-BBBBB-CCCCC-DDDDD-EEEEE", new GetConfiguration("ignored").GetActivationCode);
    }

    [Fact]
    public void CriptoRefusesTextItDidNotMake()
    {
        Assert.Equal("pässword", Cripto.DecryptString(Cripto.EncryptString("pässword")));
        // Text that EncryptString did not make is refused with an exception rather than returned
        // as it is.
        Assert.ThrowsAny<Exception>(() => Cripto.DecryptString("plain text"));
    }
}
