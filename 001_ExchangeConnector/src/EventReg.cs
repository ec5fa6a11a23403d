/*
 * Writes messages to the Windows Application event log under a fixed source name, registering that
 * source first if it does not exist yet. One overload always logs an error and uses cEvent as the
 * event ID. The other also maps a numeric type code onto an event log entry type.
 */
using System;
using System.Diagnostics;

namespace ExchangeConnector
{
    public class EventReg
    {
        public enum eLogEntryType
        {
            ERROR,
            FAILUREAUDIT,
            INFORMATION,
            SUCCESSAUDIT,
            WARNING
        };

        public static void EventNotify(string sEvent, Int32 cEvent)
        {
            string LogSource = "VELTADORExchangeConnector";
            string LogName = "Application";
            // Creating an event source needs administrative rights. Once the source exists, later
            // calls skip this step.
            if (!EventLog.SourceExists(LogSource))
                EventLog.CreateEventSource(LogSource, LogName);

            EventLog.WriteEntry(LogSource, sEvent, EventLogEntryType.Error, cEvent);
        }
        public static void EventNotify(string sEvent, Int32 cEvent, byte tEvent)
        {
            EventLogEntryType EvTyp;

            // tEvent is compared with the enum's positions 0 to 4, so 2 logs Information and 4
            // logs Warning. Any other value falls back to Error.
            switch (tEvent)
            {
                case ((int)eLogEntryType.ERROR):
                    EvTyp = EventLogEntryType.Error;
                    break;
                case ((int)eLogEntryType.FAILUREAUDIT):
                    EvTyp = EventLogEntryType.FailureAudit;
                    break;
                case ((int)eLogEntryType.INFORMATION):
                    EvTyp = EventLogEntryType.Information;
                    break;
                case ((int)eLogEntryType.SUCCESSAUDIT):
                    EvTyp = EventLogEntryType.SuccessAudit;
                    break;
                case ((int)eLogEntryType.WARNING):
                    EvTyp = EventLogEntryType.Warning;
                    break;
                default:
                    EvTyp = EventLogEntryType.Error;
                    break;
            }

            string LogSource = "VELTADORExchangeConnector";
            string LogName = "Application";
            if (!EventLog.SourceExists(LogSource))
                EventLog.CreateEventSource(LogSource, LogName);

            EventLog.WriteEntry(LogSource, sEvent, EvTyp, cEvent);
        }
    }
}
