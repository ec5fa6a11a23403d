/*
 * Builds client responses for POP3 and IMAP authentication and reads which SASL mechanisms a
 * server advertises. APOPAuth, CramMD5Auth and PlainAuth each turn a server string or credentials
 * into the text to send, using the private hashing and Base64 helpers below. The two capability
 * parsers reset five out flags and then set those whose mechanism name appears in the server
 * reply. No state is kept between calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace ExchangeConnector
{
    class AuthenticationMethods
    {
        /// <summary>
        /// Returns the lowercase hex MD5 of the bracketed timestamp followed by the password, or an
        /// empty string when the greeting lacks '&lt;' or '&gt;'. For "+OK ready &lt;17.3@host&gt;"
        /// the hashed text is "&lt;17.3@host&gt;" plus the password. A '&gt;' before the first
        /// '&lt;' gives a negative length, and Substring throws.
        /// </summary>
        public string APOPAuth(string APOPStr, string Pass)
        {
            if (APOPStr.Contains("<") == true && APOPStr.Contains(">") == true)
            {
                int PosIni = APOPStr.IndexOf("<");
                int PosFin = APOPStr.IndexOf(">");

                // The timestamp runs from '<' to the first '>'.
                string timestamp = APOPStr.Substring(PosIni, PosFin - PosIni + 1);

                return MD5GenerateHash(timestamp + Pass);
            }
            return string.Empty;
        }

        /// <summary>
        /// Any failure, such as a challenge with no space or one that is not valid Base64, yields
        /// an empty string instead of an exception.
        /// </summary>
        public string CramMD5Auth(string Challenge, string User, string Password)
        {
            string pickChallenge;
           string user;
           string pass;
           try
           { 
                //Pick the challenge code from the server's response
                pickChallenge = PickChallengeCode(Challenge);

                //Decode the challenge from Base64, then combine the user account name and the HMAC-MD5 digest
                user = string.Format("{0} {1}", User, GetAsciiToHMACMD5(Base64ToAscii(pickChallenge), Password));

                //Base64 encode the resulting string
                pass = AsciiToBase64(user);
           }
           catch
           {
               return string.Empty;
           }

            return pass;
        }
       
        /// <summary>
        /// When Mode is true, the user name is sent as both the authorization and the
        /// authentication identity. When it is false, the authorization identity is left empty:
        /// with user "u" and password "p", the bytes 00 75 00 70 encode to "AHUAcA==".
        /// </summary>
        public string PlainAuth(string User, string Password, bool Mode)
        {
            if (Mode == true)//PLAIN
                return EncodeBase64(User + '\0' + User + '\0' + Password);
            else
                return EncodeBase64(('\0').ToString() + User + '\0' + Password);
        }
       
        public bool IMAP4GetCapabilityList(string CAPAStr, out bool AuthenticationPLAIN, out bool AuthenticationDIGEST_MD5, out bool AuthenticationGSSAPI, out bool AuthenticationCRAM_MD5, out bool AuthenticationKERBEROS_V4)
        {
            AuthenticationPLAIN = false;
            AuthenticationDIGEST_MD5 = false;
            AuthenticationGSSAPI = false;
            AuthenticationCRAM_MD5 = false;
            AuthenticationKERBEROS_V4 = false;
            // Capability names are compared without regard to case.
            CAPAStr = CAPAStr.ToUpper();
            // A reply counts as carrying SASL data only if it contains AUTH=. Each flag is then a
            // plain substring test, so the mechanisms may appear in any order.
            if (CAPAStr.Contains("AUTH=") == true)
            {
                if (CAPAStr.Contains("AUTH=PLAIN") == true)
                    AuthenticationPLAIN = true;
                if (CAPAStr.Contains("AUTH=DIGEST-MD5") == true)
                    AuthenticationDIGEST_MD5 = true;
                if (CAPAStr.Contains("AUTH=GSSAPI") == true)
                    AuthenticationGSSAPI = true;
                if (CAPAStr.Contains("AUTH=CRAM-MD5") == true)
                    AuthenticationCRAM_MD5 = true;
                if (CAPAStr.Contains("AUTH=KERBEROS_V4") == true)
                    AuthenticationKERBEROS_V4 = true;
                

                return true;//CAPABILITY has SASL info
            }

            return false;  //CAPABILITY has no SASL info      
        }

        public bool POP3GetSASL(string SASLStr, out bool AuthenticationPLAIN, out bool AuthenticationDIGEST_MD5, out bool AuthenticationGSSAPI, out bool AuthenticationCRAM_MD5, out bool AuthenticationKERBEROS_V4)
        {
            AuthenticationPLAIN = false;
            AuthenticationDIGEST_MD5 = false;
            AuthenticationGSSAPI = false;
            AuthenticationCRAM_MD5 = false;
            AuthenticationKERBEROS_V4 = false;
            // Unlike the IMAP parser, this match is case-sensitive and reads only the text after
            // the first "SASL " up to the next CRLF. For example, "+OK\r\nSASL PLAIN CRAM-MD5\r\n"
            // gives "PLAIN CRAM-MD5" and sets the PLAIN and CRAM_MD5 flags. With no CRLF after
            // that text, IndexOf returns -1 and Substring throws.
            if (SASLStr.Contains("\r\nSASL ") == true)
            {
                int PosIni = SASLStr.IndexOf("SASL ") + 5;
                int PosFin = SASLStr.IndexOf("\r\n", PosIni);
                string ss = SASLStr.Substring(PosIni, PosFin - PosIni);

                if (ss.Contains("PLAIN") == true)
                    AuthenticationPLAIN = true;
                if (ss.Contains("DIGEST-MD5") == true)
                    AuthenticationDIGEST_MD5 = true;
                if (ss.Contains("GSSAPI") == true)
                    AuthenticationGSSAPI = true;
                if (ss.Contains("CRAM-MD5") == true)
                    AuthenticationCRAM_MD5 = true;
                if (ss.Contains("KERBEROS_V4") == true)
                    AuthenticationKERBEROS_V4 = true;

                return true;//CAPABILITY has SASL info
            }

            return false;  //CAPABILITY has no SASL info  
        }

        //=====================================================================================================
        //=====================================================================================================
        private static string MD5GenerateHash(string input)
        {
            // The input is hashed as UTF-8 bytes and written out as 32 lowercase hex digits.
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] output = System.Text.Encoding.UTF8.GetBytes(input);
            output = md5.ComputeHash(output);
            StringBuilder sb = new StringBuilder();
            foreach (byte b in output)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
        //=====================================================================================================
        //Extract the Base64 challenge code from the server's response (the second space-separated token)
        private static string PickChallengeCode(string source)
        {
            // Throws IndexOutOfRangeException when the response holds no space; CramMD5Auth
            // catches it.
            return source.Split(' ')[1];
        }
        //=====================================================================================================
        private static string Base64ToAscii(string base64)
        {
            byte[] bytes = Convert.FromBase64String(base64);
            return Encoding.ASCII.GetString(bytes);
        }
        //=====================================================================================================
        private static string AsciiToBase64(string s)
        {
            byte[] b = Encoding.ASCII.GetBytes(s);
            return Convert.ToBase64String(b);
        }
        //=====================================================================================================
        private static string GetAsciiToHMACMD5(string value, string key)
        {
            // Key and message are converted to ASCII bytes, so any non-ASCII character becomes '?'
            // before hashing. The digest comes back as 32 lowercase hex digits, the form
            // CramMD5Auth places after the user name.
            HMACMD5 md5 = new HMACMD5(Encoding.ASCII.GetBytes(key));
            var data = md5.ComputeHash(Encoding.ASCII.GetBytes(value));
            return BitConverter.ToString(data).Replace("-", "").ToLower();
        }
        //=====================================================================================================
        private static string EncodeBase64(string value)
        {
             return Convert.ToBase64String(Encoding.ASCII.GetBytes(value));
        }
        //=====================================================================================================
        
    }
}
