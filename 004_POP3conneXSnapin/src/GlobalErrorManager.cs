/*
 * Process-wide static state for reporting problems: an error flag and a warning flag, both
 * starting at zero, plus fixed detail messages for each. The class sets neither flag and ties no
 * flag value to a message, so code writing and reading these fields must agree on that mapping.
 */
namespace POP3.conneX.Snapin
{
    class GlobalErrorManager
    {

        public static int ErrorFlag = 0;
        public static string[] ErrorDetails = {
                                         "Details: The global settings configuration file is corrupt.",
                                         "Details: The users configuration file is corrupt.",
                                         "Details: Active Directory Domain services not installed.",
                                         "Details: Unable to locate any Exchange recipient. Exchange organization unavailable.",
                                         "Details: Service unavailable.",
                                         "Details: The trial period for this product has expired."
                                        };

        public static int WarningFlag = 0;
        public static string[] WarningDetails = {
                                            "Details: Downloading message stopping."
                                           };

    }
}
