// Mail stand-in: the desktop mail client that SendFileTo.MAPI hands a message to cannot be had
// here. The message is composed from what the caller gave and written out as a text file in the
// user's temp folder (its path is printed), where the user can read it.
using System;
using System.Collections.Generic;
using System.IO;

namespace SendFileTo
{
    public class MAPI
    {
        private readonly List<string> attachments = new List<string>();
        private readonly List<string> recipients = new List<string>();

        public bool AddRecipientTo(string email)
        {
            recipients.Add(email);
            return true;
        }

        public void AddAttachment(string strAttachmentFileName)
        {
            attachments.Add(strAttachmentFileName);
        }

        public bool SendMailPopup(string strSubject, string strBody)
        {
            string path = Path.Combine(Path.GetTempPath(), "mail-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt");
            File.WriteAllLines(path, new[]
            {
                "To: " + string.Join(", ", recipients),
                "Subject: " + strSubject,
                "Attachments: " + string.Join(", ", attachments),
                "",
                strBody
            });
            Console.WriteLine("Mail written to " + path);
            return true;
        }
    }
}
