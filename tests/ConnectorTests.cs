/*
 * Drives ExchangeConnectorClass against the loopback POP3, IMAP4 and SMTP hosts that Hosts starts.
 * It covers connection tests for each authentication mode and their error codes, downloads checked
 * in the sink and the mailboxes, routing and catch-all recipients, cut or refused transfers, and
 * the service mail and event-log notices. Most tests first call Hosts.Reset so the sink and the
 * named mailboxes are empty, then fill a maildir with Hosts.Deliver, run the connector, and poll
 * the sink with Hosts.WaitSink. The tests run one at a time because they share these hosts and
 * folders.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using ExchangeConnector;
using Xunit;

public class ConnectorTests
{
    static ExchangeConnectorClass Mailbox(string user, bool imap, bool leave, string smtpPort = null, byte mode = 0, string routingRecipient = "", string routingRules = "", string password = null, string pop3Port = null)
    {
        return new ExchangeConnectorClass(user + "-rcpt@example.com", smtpPort ?? Hosts.SmtpPort, "127.0.0.1", false, false, user, password ?? user + "-secret",
            imap ? Hosts.ImapPort : pop3Port ?? Hosts.Pop3Port, "127.0.0.1", false, false, 0, leave, 0, 0, mode, "", routingRecipient, routingRules, imap, "Inbox", false, "");
    }

    // C1: test connection, every authentication mode on POP3 and IMAP4
    [Theory]
    [InlineData(false, 0, 0)] [InlineData(false, 1, 0)] [InlineData(false, 2, 0)] [InlineData(false, 3, 0)] [InlineData(false, 4, 0)]
    [InlineData(false, 5, -606)] [InlineData(true, 0, 0)] [InlineData(true, 1, 0)] [InlineData(true, 2, -606)] [InlineData(true, 3, 0)] [InlineData(true, 4, 0)]
    public void TestConnectionByAuthenticationMode(bool imap, byte mode, int expected)
    {
        string info;
        var c = new ExchangeConnectorClass("alice", "alice-secret", imap ? Hosts.ImapPort : Hosts.Pop3Port, "127.0.0.1", false, false, mode, imap);
        // Every mode is expected to log in (0) except mode 5 on POP3 and mode 2 on IMAP4, which
        // must both return -606.
        Assert.Equal(expected, c.POP3Connect(true, out info));
    }

    [Fact]
    public void TestConnectionErrors()
    {
        string info;
        // A wrong password gives -602 on POP3 and -603 on IMAP4, and info carries the code. Port
        // 1, where nothing listens, gives -601.
        Assert.Equal(-602, new ExchangeConnectorClass("alice", "wrong", Hosts.Pop3Port, "127.0.0.1", false, false, 1, false).POP3Connect(true, out info));
        Assert.Contains("602", info);
        Assert.Equal(-603, new ExchangeConnectorClass("alice", "wrong", Hosts.ImapPort, "127.0.0.1", false, false, 1, true).POP3Connect(true, out info));
        Assert.Equal(-601, new ExchangeConnectorClass("alice", "alice-secret", "1", "127.0.0.1", false, false, 0, false).POP3Connect(true, out info));
    }

    // C1: APOP hashes only the <timestamp> of a greeting with text after it
    [Fact]
    public void ApopGreetingWithTextAfterTimestamp()
    {
        string info;
        // The proxy appends " ready" to the greeting, so the APOP timestamp is no longer at the
        // end of the line; mode 2 must still find it and log in.
        int port = Hosts.Pop3Proxy(line => line.StartsWith("+OK Dovecot") ? line + " ready" : line);
        Assert.Equal(0, new ExchangeConnectorClass("alice", "alice-secret", port.ToString(), "127.0.0.1", false, false, 2, false).POP3Connect(true, out info));
    }

    // C2: SMTP test connection against the sink and a closed port
    [Fact]
    public void SmtpTestConnection()
    {
        string info;
        Assert.Equal(0, new ExchangeConnectorClass(Hosts.SmtpPort, "127.0.0.1", false).SMTPConnect(true, "", "", out info));
        // The same call against port 1 must return -701 instead of 0.
        Assert.Equal(-701, new ExchangeConnectorClass("1", "127.0.0.1", false).SMTPConnect(true, "", "", out info));
    }

    // C3: POP3 download, single recipient, deleted from the server
    [Fact]
    public void Pop3DownloadDeliversWholeMessagesAndEmptiesMailbox()
    {
        Hosts.Reset("alice");
        string m1 = Hosts.Deliver("alice", "one"), m2 = Hosts.Deliver("alice", "two");
        string info;
        // leave is false, so both messages must reach the sink whole and the mailbox must end
        // empty. Line ends are normalised before comparing, and the ".a line with a leading dot"
        // body line shows dot-stuffing survived the round trip.
        Assert.Equal(0, Mailbox("alice", false, false).ExchangeConnector(out info));
        var sink = Hosts.WaitSink(2);
        Assert.Equal(2, sink.Count);
        // Each sink file is expected to name the profile's recipient and the Return-Path sender as
        // the envelope.
        Assert.All(sink, m => Assert.Contains("X-Rcpt-Args: alice-rcpt@example.com", m));
        Assert.All(sink, m => Assert.Contains("X-Mail-Args: sender@example.com", m));
        Assert.Contains(sink, m => m.Replace("\r\n", "\n").Contains(m1.Replace("\r\n", "\n")));
        Assert.Contains(sink, m => m.Replace("\r\n", "\n").Contains(m2.Replace("\r\n", "\n")));
        Assert.Equal(0, Hosts.InMailbox("alice"));
    }

    // C3: IMAP4 download left on the server: history filled, nothing fetched twice
    [Fact]
    public void ImapDownloadLeftOnServerFillsHistory()
    {
        Hosts.Reset("bob");
        string m1 = Hosts.Deliver("bob", "one");
        Hosts.Deliver("bob", "two");
        string info;
        var c = Mailbox("bob", true, true);
        Assert.Equal(0, c.ExchangeConnector(out info));
        var sink = Hosts.WaitSink(2);
        Assert.Equal(2, sink.Count);
        Assert.Contains(sink, m => m.Replace("\r\n", "\n").Contains(m1.Replace("\r\n", "\n")));
        Assert.Equal(2, Hosts.InMailbox("bob"));
        // leave is true, so both messages stay on the server and each fetched message ID is
        // recorded once.
        Assert.Equal(2, c.HistoryWriteMessageID.Count);

        // Copying the written history into the read history stands for the next run loading it.
        // Both messages are then known, so after waiting up to 2 seconds for a third message the
        // sink must still hold 2.
        c.HistoryReadMessageID = new ArrayList(c.HistoryWriteMessageID);
        c.HistoryReadMessageDateTime = new ArrayList(c.HistoryWriteMessageDateTime);
        Assert.Equal(0, c.ExchangeConnector(out info));
        Assert.Equal(2, Hosts.WaitSink(3, 2).Count);
    }

    // C3: routing rules, every part of a rule must occur in To+Cc
    [Fact]
    public void RoutingRulesPickRecipients()
    {
        Hosts.Reset("carol");
        Hosts.Deliver("carol", "routed", "sales@example.com", "boss@example.com");
        string info;
        var c = Mailbox("carol", false, false, null, 1, "sales-team@example.com§support-team@example.com§boss-only@example.com",
            "sales@example.com+boss@example.com§support@example.com§boss@example.com+nobody@example.com");
        Assert.Equal(0, c.ExchangeConnector(out info));
        var sink = Hosts.WaitSink(1);
        Assert.Single(sink);
        Assert.Contains("X-Rcpt-Args: sales-team@example.com", sink[0]);
    }

    // C3: catch-all reads To, Cc and Bcc even when one is the last header; the directory finds no one here
    [Fact]
    public void CatchAllWithRecipientHeaderLast()
    {
        Hosts.Reset("alice");
        // The subject carries "\r\nCc: ...", which makes Cc the last header before the blank line.
        // In catch-all mode 2 nobody is found, so the message must stay on the server.
        Hosts.Deliver("alice", "last\r\nCc: team@example.com");
        string info;
        Assert.Equal(0, Mailbox("alice", false, false, null, 2).ExchangeConnector(out info));
        Assert.Equal(1, Hosts.InMailbox("alice"));
    }

    [Fact]
    public void Pop3ConnectionLostMidMessageEndsRun()
    {
        Hosts.Reset("alice");
        Hosts.Deliver("alice", "cut");
        string info = null;
        // The proxy drops the connection at the body line "Hello alice", which cuts the transfer
        // mid-message. The run has 20 seconds to end with -604, nothing may reach the sink, and
        // the message stays in the mailbox.
        int port = Hosts.Pop3Proxy(line => line.StartsWith("Hello ") ? null : line);
        var run = System.Threading.Tasks.Task.Run(() => Mailbox("alice", false, false, pop3Port: port.ToString()).ExchangeConnector(out info));
        Assert.True(run.Wait(20000));
        Assert.Equal(-604, run.Result);
        Assert.Empty(Hosts.WaitSink(1, 2));
        Assert.Equal(1, Hosts.InMailbox("alice"));
    }

    [Fact]
    public void SmtpRefusalLeavesMessageOnServer()
    {
        Hosts.Reset("alice");
        Hosts.Deliver("alice", "refused");
        string info;
        // This peer answers 550 to RCPT and 250 to everything else. info must report 703 and the
        // message must not be deleted.
        int port = Hosts.RefusingSmtp("550 5.1.1 unknown recipient");
        Mailbox("alice", false, false, port.ToString()).ExchangeConnector(out info);
        Assert.Contains("703", info);
        Assert.Equal(1, Hosts.InMailbox("alice"));
    }

    // C4: service mail notice and event-log notice
    [Fact]
    public void ServiceNotices()
    {
        // With no user names, only the settings folder and the sink are emptied.
        Hosts.Reset();
        Assert.True(SendMail.MSendServiceMail("Service notice text", "admin@example.com", "127.0.0.1", "attached text", "note.txt"));
        var sink = Hosts.WaitSink(1);
        Assert.Single(sink);
        Assert.Contains("Service message.", sink[0]);
        Assert.Contains("note.txt", sink[0]);
        // Empty text and attachment must make the call return false.
        Assert.False(SendMail.MSendServiceMail("", "admin@example.com", "127.0.0.1", "", ""));

        // The Guid makes the text unique, so Last finds this run's entry in the Application log
        // and not an older one.
        string text = "notice " + Guid.NewGuid();
        EventReg.EventNotify(text, 42, (byte)EventReg.eLogEntryType.WARNING);
        EventLogEntry entry = new EventLog("Application").Entries.Cast<EventLogEntry>().Last(e => e.Message.Contains(text));
        Assert.Equal(EventLogEntryType.Warning, entry.EntryType);
        Assert.Equal("VELTADORExchangeConnector", entry.Source);
    }
}
