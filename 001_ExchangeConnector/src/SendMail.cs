/*
 * Sends one text message through a named SMTP server, optionally with a single attachment built
 * from a string, and reports success as a boolean.
 */
using System;
using System.Net.Mail;
using System.IO;
using System.Text;
using System.Security.Cryptography.X509Certificates;

namespace ExchangeConnector
{
    public class SendMail
    {
        public static bool MSendServiceMail(string msg, string StrTo, string SMTPServerName, string strAttachmentContent, string strAttachmentName)
        {
            if (msg == string.Empty || StrTo == string.Empty || SMTPServerName == string.Empty)
                return false;

            // Sender and recipient are both the given address, so the message goes to the same
            // mailbox it claims to come from.
            MailAddress from = new MailAddress(StrTo);
            MailAddress to = new MailAddress(StrTo);

            string AppFullName = "VELTADOR POP3conneX (Exchange POP3 connector) - Service message.";

            MailMessage message = new MailMessage(from, to);

            message.Subject = AppFullName;
            message.Body = msg;

            if (strAttachmentName != string.Empty)
            {
                // The attachment text is ASCII-encoded, so non-ASCII characters arrive as '?'.
                Byte[] MyEncodedBytes = System.Text.Encoding.ASCII.GetBytes(strAttachmentContent);
                MemoryStream MyNewMemoryStream = new MemoryStream(MyEncodedBytes);
                Attachment a = new Attachment(MyNewMemoryStream, strAttachmentName);

                message.Attachments.Add(a);
            }
            {
                SmtpClient client = new SmtpClient(SMTPServerName);

               // Send errors return false instead of propagating. The finally block disposes the
               // message and the client on both paths.
               try
               {
                   client.Send(message);
                   return true;
               }
                catch
                {
                    return false;
                }
                finally
                {
                    message.Dispose();
                    client.Dispose();
                }
            }
        }
    }
}
