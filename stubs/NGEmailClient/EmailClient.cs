// Stand-in for the desktop mail client, which opens a new message for the user to send.
// Each message becomes a folder of its own in the outbox named by the setting `preference/email/outbox`
// of AppConfig.xml (a full path, or a path relative to Paths.Temp; the default is Temp\Outbox):
//   message.txt   "To: " the recipients joined by "; ", "Subject: " the subject, an empty line, the body
//   copies of the attachments, under their own file names
// A missing attachment fails the message (as the client's would): nothing is left in the outbox.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using NGApplicationManager;
using NGSolutionGlobals;

namespace NGEmailClient
{
    public class EmailClient
    {
        public void SendEmail(ArrayList recipients, string subject, ArrayList attachments, string body)
        {
            string outbox = Path.Combine(Paths.Temp, ApplicationResource.GetManager().GetSettingNode("preference/email/outbox"));
            string message = Path.Combine(outbox, DateTime.Now.ToString("yyyyMMdd-HHmmss-") + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(message);
            try
            {
                foreach (string attachment in attachments)
                {
                    File.Copy(attachment, Path.Combine(message, attachment.Substring(attachment.LastIndexOfAny(new[] { '\\', '/' }) + 1)));
                }
                File.WriteAllText(Path.Combine(message, "message.txt"), "To: " + string.Join("; ", recipients.Cast<object>()) + "\r\nSubject: " + subject + "\r\n\r\n" + body);
            }
            catch
            {
                Directory.Delete(message, true);
                throw;
            }
        }
    }
}
