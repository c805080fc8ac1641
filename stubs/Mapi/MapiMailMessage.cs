// Stand-in for the user's mail program reached through Simple MAPI. ShowDialog writes the
// composed message (recipients, subject, body, each FFL certificate image as an attached JPEG)
// as an .eml file into the outbox folder named by the FIRE_OUTBOX environment setting (else
// "Outbox" in the application data folder), standing in for the mail program's compose window.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FIRE
{
    internal class MapiMailMessage
    {
        public readonly List<string> Recipients = new List<string>();
        public readonly List<FFL> Files = new List<FFL>();
        private readonly string subject;
        private readonly string body;

        public MapiMailMessage(string subject, string body)
        {
            this.subject = subject;
            this.body = body;
        }

        public static string Outbox
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("FIRE_OUTBOX");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Tools.Pathing.AppDataDirectory, "Outbox");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>
        /// Writes the message and returns the path of the file written.
        /// </summary>
        public string ShowDialog()
        {
            const string boundary = "FIRE-certificate";
            StringBuilder eml = new StringBuilder();
            eml.AppendLine("To: " + string.Join(", ", Recipients));
            eml.AppendLine("Subject: " + subject);
            eml.AppendLine("MIME-Version: 1.0");
            eml.AppendLine("Content-Type: multipart/mixed; boundary=\"" + boundary + "\"");
            eml.AppendLine();
            eml.AppendLine("--" + boundary);
            eml.AppendLine("Content-Type: text/plain; charset=utf-8");
            eml.AppendLine();
            eml.AppendLine(body);
            foreach (FFL ffl in Files)
            {
                string jpeg = Path.GetTempFileName();
                Tools.Image.SaveJpeg(jpeg, Global.g_CurrentBase.CurrentDataStorage.fflGetImage(ffl.ImageId));
                eml.AppendLine("--" + boundary);
                eml.AppendLine("Content-Type: image/jpeg; name=\"" + ffl.Number + ".jpg\"");
                eml.AppendLine("Content-Transfer-Encoding: base64");
                eml.AppendLine("Content-Disposition: attachment; filename=\"" + ffl.Number + ".jpg\"");
                eml.AppendLine();
                eml.AppendLine(Convert.ToBase64String(File.ReadAllBytes(jpeg), Base64FormattingOptions.InsertLineBreaks));
                File.Delete(jpeg);
            }
            eml.AppendLine("--" + boundary + "--");
            string path = Path.Combine(Outbox, DateTime.Now.Ticks + ".eml");
            File.WriteAllText(path, eml.ToString());
            return path;
        }
    }
}
