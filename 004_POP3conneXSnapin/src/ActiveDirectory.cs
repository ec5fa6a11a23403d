/*
 * Static helpers that read Active Directory and the local network setup: recipient lists with mail
 * addresses, the Exchange organization name, an Exchange server's version label, the forest's
 * domains and host names. Most LDAP calls bind through RootDSE to reach the default or
 * configuration naming context, while CheckExchangeExist builds its path from GetFQDN instead.
 * GetUsers reads attributes through GetProperty, and GetExchangeInfo passes the server name
 * through EscapeLdapFilterValue before putting it in a filter. Most methods catch failures and
 * return marker strings such as "Not found." instead of throwing, so callers must compare against
 * those texts.
 */
using System;
using System.Collections;
using System.Text;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Net.NetworkInformation;
using System.Net;

namespace POP3.conneX.Snapin
{
    class ActiveDirectory
    {
        #region Public: public static bool CheckExchangeExist()
        /// <summary>
        /// Check that current Organizational Unit contains Exchange infos object.
        /// </summary>
        /// <returns>true/false</returns>
        public static bool CheckExchangeExist()
        {
            DirectorySearcher searcher = new DirectorySearcher(new DirectoryEntry("LDAP://" + ActiveDirectory.GetFQDN(false)));
            searcher.Filter = "(&(objectclass=user)(objectCategory=person))";
            searcher.CacheResults = true;
            searcher.SizeLimit = 1; // only 1 user account check
            // The results are discarded and only whether the search throws matters: any exception,
            // such as a bind or connection failure, gives false, while a search that finds nothing
            // still gives true.
            try { searcher.FindAll(); }
            catch { return false; }
            return true;
        }
        #endregion



        #region Public: public static bool GetUsers(out string[] UserName, out string[] UserEmail, out string[] UserType)
        /// <summary>
        /// Return all Users and GroupUsers.
        /// </summary>
        public static bool GetUsers(out string[] UserName, out string[] UserEmail, out string[] UserType)
        {
            ArrayList _UserName = new ArrayList();
            ArrayList _UserEmail = new ArrayList();
            ArrayList _UserType = new ArrayList();

            // defaultNamingContext from RootDSE is the domain's root DN, so the search below
            // starts at the top of the domain.
            DirectoryEntry rootdse = new DirectoryEntry("LDAP://rootDSE");
            string rootpath = rootdse.Properties["defaultNamingContext"].Value.ToString();
            string ldap = "LDAP://" + rootpath;

            // No Filter is set, so the searcher's default (objectClass=*) applies and every object
            // type comes back; the split into kinds below uses objectCategory instead. SizeLimit
            // caps the result at 4000 entries.
            DirectorySearcher searcher = new DirectorySearcher(new DirectoryEntry(ldap));
            searcher.CacheResults = true;
            searcher.SizeLimit = 4000;

            SearchResultCollection results = searcher.FindAll();

            foreach (SearchResult result in results)
            {
                try
                {
                    string email = GetProperty(result, "mail");
                    // Only entries with a mail value are kept, and values containing "}" are
                    // skipped as well.
                    if (email != string.Empty && !email.Contains("}"))
                    {
                        // objectCategory holds a DN, lowercased so the substring tests match in
                        // any case; e.g. "CN=Person,CN=Schema,..." hits "person" and becomes a
                        // "User" named by samaccountname. The tests run in order, so a DN
                        // containing both "person" and "group" counts as User.
                        string typ = GetProperty(result, "objectCategory").ToLower();

                        if (typ.Contains("person"))
                        {
                            _UserType.Add("User");
                            _UserName.Add(GetProperty(result, "samaccountname"));
                        }
                        else if (typ.Contains("group"))
                        {
                            _UserType.Add("Group");
                            _UserName.Add(GetProperty(result, "displayName"));
                        }
                        else if (typ.Contains("public-folder"))
                        {
                            _UserType.Add("Public-Folder");
                            _UserName.Add(GetProperty(result, "displayName"));
                        }
                        else
                        {
                            _UserType.Add("Other");
                            _UserName.Add(GetProperty(result, "displayName"));
                        }
                        // Type, name and email are appended for an accepted entry, so callers read
                        // the three arrays by matching index.
                        _UserEmail.Add(email);
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // do nothing...
                }
            }

            searcher.Dispose();

            // ToArray(typeof(string)) turns each untyped list into a string[]; the method returns
            // true whenever it gets this far, and a FindAll failure surfaces as an exception.
            UserName = (string[])_UserName.ToArray(typeof(string));
            UserEmail = (string[])_UserEmail.ToArray(typeof(string));
            UserType = (string[])_UserType.ToArray(typeof(string));

            return true;
        }
        #endregion



        #region Public:  public static string GetProperty(SearchResult searchResult, string PropertyName)
        /// <summary>
        /// Helper functions to access properties of the objects
        /// </summary>
        /// <param name="searchResult"></param>
        /// <param name="PropertyName"></param>
        public static string GetProperty(SearchResult searchResult, string PropertyName)
        {
            // Only the first value of a multi-valued attribute is returned; a missing attribute
            // yields String.Empty, which GetUsers tests for.
            if (searchResult.Properties.Contains(PropertyName))
            {
                return searchResult.Properties[PropertyName][0].ToString();
            }
            else
            {
                return String.Empty;
            }
        }
        #endregion



        #region Public: public static string GetFQDN(bool OnlyDomainNoHost)
        /// <summary>
        /// This functions provides the Active Directory Domain FQDN of current location.
        /// </summary>
        /// <returns>Returns the Active Directory Domain FQDN.</returns>
        public static string GetFQDN(bool OnlyDomainNoHost)
        {
            string fqdn = String.Empty;
            try
            {
                // Compares the DNS domain with the host name by substring. Example: domain
                // "corp.local" and host "srv01" give "corp.local"; host "srv01.corp.local" gives
                // the host name, or empty when OnlyDomainNoHost is true. An empty domain name is
                // contained in every host name, so it takes the second branch.
                string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                string hostName = Dns.GetHostName();

                // Our Server doesn't know its AD Domain:
                if (!hostName.Contains(domainName))
                {
                    fqdn = domainName;
                }
                else
                {
                    // if OnlyDomainNoHost is true don't include Hostname
                    if (OnlyDomainNoHost == true) { fqdn = string.Empty; }
                    else { fqdn = hostName; }
                }
                return fqdn;
            }
            catch
            {
                // A failure reading network properties yields an empty string, the same value the
                // OnlyDomainNoHost branch returns.
                return string.Empty;
            }
        }
        #endregion



        #region Public: public static string GetExchangeOrgName()
        public static string GetExchangeOrgName()
        {
            try
            {
                DirectoryEntry rootdse = new DirectoryEntry("LDAP://rootDSE");
                string rootpath = rootdse.Properties["configurationNamingContext"].Value.ToString();
                // Exchange organization objects sit as children of this container in the
                // configuration naming context.
                string OrgPath = "CN=Microsoft Exchange,CN=Services," + rootpath;
                string OrgName = string.Empty;
                DirectoryEntry container = new DirectoryEntry("LDAP://" + OrgPath);

                try
                {
                    if (container.Children != null)
                    {
                        // Each child overwrites OrgName, so with several children the last one
                        // enumerated wins; with none, an empty string is returned.
                        foreach (DirectoryEntry ch in container.Children)
                        {
                            OrgName = ch.Name;
                        }
                    }
                    // A child's Name looks like "CN=Org", and stripping the prefix leaves the bare
                    // name. Failures inside this block give "ERROR", while failures reading
                    // RootDSE give "Not found.".
                    OrgName = OrgName.Replace("CN=", "");
                }
                catch { OrgName = "ERROR"; }

                return OrgName;
            }
            catch { return "Not found."; }
        }
        #endregion



        #region Public: public static string GetExchangeInfo(string cServername)
        public static string GetExchangeInfo(string cServername)
        {
            string result = string.Empty;

            try
            {
                DirectoryEntry rootDSE = new DirectoryEntry("LDAP://RootDSE");

                string conf = String.Concat("LDAP://", rootDSE.Properties["configurationnamingcontext"].Value);

                DirectoryEntry entry = new DirectoryEntry(conf);

                DirectorySearcher searcher = new DirectorySearcher(entry);

                // The escaped name keeps characters such as * or ( from altering the filter; only
                // distinguishedName and serialNumber are loaded.
                searcher.Filter = "(&(objectCategory=msExchExchangeServer)" + "(cn=" + EscapeLdapFilterValue(cServername) + "))";
                searcher.PropertiesToLoad.Add("distinguishedName");
                searcher.PropertiesToLoad.Add("serialNumber");

                searcher.SearchScope = SearchScope.Subtree;

                // FindOne returns null when no server matches; the dereference below then throws
                // and the catch returns "Not found.".
                SearchResult find = searcher.FindOne();

                string _version = find.Properties["SerialNumber"][0].ToString();
                // Cuts two characters before "(" to keep the major version. Example: "Version 15.0
                // (Build 847.32)" has "(" at index 13, so Substring(0, 11) gives "Version 15.". A
                // value without "(" gives a negative length, which throws and ends in "Not
                // found.".
                string _versionX = _version.Substring(0, _version.IndexOf("(") - 2);

                // A major version not listed matches no case and leaves result empty.
                switch (_versionX)
                {
                    case "Version 15.":
                        result = "Exchange 2013";
                        break;
                    case "Version 14.":
                        result = "Exchange 2010";
                        break;
                    case "Version 8.":
                        result = "Exchange 2007";
                        break;
                    case "Version 6.":
                        result = "Exchange 2003";
                        break;
                }
            }
            catch { result = "Not found."; }

            return result;
        }
        #endregion



        #region Private: private static string EscapeLdapFilterValue(string value)
        private static string EscapeLdapFilterValue(string value)
        {
            // Null or empty input returns empty, so the filter ends up as (cn=).
            if (string.IsNullOrEmpty(value)) { return string.Empty; }

            StringBuilder escaped = new StringBuilder();
            // Special filter characters become a backslash plus two hex digits, as LDAP string
            // filters require; e.g. "a*b" becomes "a\2ab". All other characters pass through
            // unchanged.
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(ch); break;
                }
            }
            return escaped.ToString();
        }
        #endregion



        #region Public: public EnumerateDomains()
        public static ArrayList EnumerateDomains()
        {
            ArrayList domainlist = new ArrayList();

            try
            {
                // Adds the Name of each domain in the forest of the current security context.
                Forest currentForest = Forest.GetCurrentForest();
                DomainCollection myDomains = currentForest.Domains;

                foreach (Domain objDomains in myDomains)
                {
                    domainlist.Add(objDomains.Name);
                }
            }
            catch { domainlist.Add("Not Found."); }

            // On failure a "Not Found." entry is appended after any names already added, so a
            // caller can get a mix; the capital F differs from the other methods' "Not found.".
            return domainlist;
        }
        #endregion



        #region Public: public static string GetHostNameFromIP(string strIP)
        /// <summary>
        /// Get the hostname from an IP address.
        /// </summary>
        /// <param name="strIP"></param>
        /// <returns></returns>
        public static string GetHostNameFromIP(string strIP)
        {
            try
            {
                IPHostEntry ipEntry;
                // The address is resolved through DNS and only the first label is kept, e.g.
                // "srv01.corp.local" becomes "srv01", while an unqualified name is returned as is.
                // Resolution failures return "Not found.".
                ipEntry = Dns.GetHostEntry(strIP);
                if (ipEntry.HostName.Contains("."))
                {
                    int pos = ipEntry.HostName.IndexOf('.');
                    return ipEntry.HostName.Substring(0, pos);
                }
                else
                {
                    return ipEntry.HostName;
                }
            }
            catch { return "Not found."; }
        }
        #endregion
    }
}
