/*
 * Checks whether any directory object has a given SMTP proxy address by querying the global
 * catalog. ExistADAddress calls FindAccountByEmail, which escapes the address with
 * EscapeLdapFilter, builds the filter and returns a match or null. ExistADAddress then reads a few
 * properties from that match and reports true only if every read succeeds.
 */
using System;
using System.DirectoryServices;
using System.Text;

namespace ExchangeConnector
{
    public class ActiveDirectory
    {
        /// <summary>
        /// Any exception leaves AddressFound false. That includes the NullReferenceException raised
        /// when no match comes back, and the error from a match lacking distinguishedName or
        /// objectGUID. The values read are used only as this check.
        /// </summary>
        public static bool ExistADAddress(string EmailAD)
        {
           bool AddressFound = false;
            
            try
            {
                SearchResult result = FindAccountByEmail(EmailAD);
                string distinguishedName = result.Properties["distinguishedName"][0] as string;

                string displayName = (result.Properties["displayName"] != null && result.Properties["displayName"].Count > 0) ? result.Properties["displayName"][0] as string : string.Empty;
                Guid objectGUID = new Guid((byte[])result.Properties["objectGUID"][0]);

                AddressFound = true;
            }
            catch
            {
            }

            return AddressFound;
        }

        private static SearchResult FindAccountByEmail(string email)
        {
            // The SMTP: prefix matches proxy address entries of that form. Escaping keeps
            // characters such as '*' or '(' in the address from changing the filter's meaning.
            var filter = string.Format("(proxyaddresses=SMTP:{0})", EscapeLdapFilter(email));
            using (var root = new DirectoryEntry("GC:"))
            {
                // The loop body returns on its first pass, so only the first child of the global
                // catalog root is searched. Null comes back when the root has no children or
                // FindOne finds nothing.
                foreach (DirectoryEntry domain in root.Children)
                {
                    using (domain)
                    {
                        using (var searcher = new DirectorySearcher(domain, filter,
                                 new[] { "proxyAddresses", "objectGuid", "displayName", "distinguishedName" }))
                        {
                            searcher.ReferralChasing = ReferralChasingOption.All;
                            var result = searcher.FindOne();
                            return result;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces backslash, asterisk, parentheses and NUL with hex escapes, so "a*b" becomes
        /// "a\2ab". Null input gives an empty string.
        /// </summary>
        private static string EscapeLdapFilter(string value)
        {
            if (value == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\':
                        sb.Append("\\5c");
                        break;
                    case '*':
                        sb.Append("\\2a");
                        break;
                    case '(':
                        sb.Append("\\28");
                        break;
                    case ')':
                        sb.Append("\\29");
                        break;
                    case '\0':
                        sb.Append("\\00");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
