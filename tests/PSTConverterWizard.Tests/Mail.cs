/*
 * Creates the temporary folders the tests load from, writes files into them and reads the
 * application's log. It also holds mbox text for the messages the tests migrate. Paths use
 * backslashes throughout, so every caller joins names with a backslash.
 */
using System;
using System.IO;

namespace PSTConverterWizard.Tests
{
    // Test folders, typed as a user types them under Mono (\tmp\x for /tmp/x), and the mailboxes the tests write.
    internal static class Mail
    {
        /// <summary>
        /// Base64 body of the image attachment in Picture.
        /// </summary>
        internal const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";

        /// <summary>
        /// Each message starts with a "From " line and ends with a blank line, so Plain + Html
        /// reads as two messages. The "&gt;From" body line is quoted so it is not taken as a
        /// separator.
        /// </summary>
        internal const string Plain = "From alice@example.com Mon Jan  1 10:00:00 2024\nFrom: Alice <alice@example.com>\nTo: Bob <bob@example.com>\n"
            + "Subject: Plain hello\nDate: Mon, 01 Jan 2024 10:00:00 +0000\n\nHello Bob.\n>From the mboxrd quoting.\n\n";

        internal const string Html = "From alice@example.com Mon Jan  1 11:00:00 2024\nFrom: Alice <alice@example.com>\nTo: Bob <bob@example.com>\n"
            + "Subject: HTML hello\nDate: Mon, 01 Jan 2024 11:00:00 +0000\nContent-Type: text/html; charset=utf-8\n\n"
            + "<html><body><p>Hello <b>Bob</b> in HTML.</p></body></html>\n\n";

        internal const string Picture = "From alice@example.com Mon Jan  1 12:00:00 2024\nFrom: Alice <alice@example.com>\nTo: Bob <bob@example.com>\n"
            + "Subject: Picture\nDate: Mon, 01 Jan 2024 12:00:00 +0000\nContent-Type: multipart/mixed; boundary=\"b1\"\n\n"
            + "--b1\nContent-Type: text/plain\n\nSee the picture.\n--b1\nContent-Type: image/png; name=\"dot.png\"\n"
            + "Content-Disposition: attachment; filename=\"dot.png\"\nContent-Transfer-Encoding: base64\n\n" + Png + "\n--b1--\n\n";

        // A new empty folder, as a Windows-style path.
        internal static string Folder()
        {
            // The folder name gets the first eight hex digits of a GUID, so every call makes a
            // new, empty folder.
            string path = Path.Combine(Path.GetTempPath(), "pstcw-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(path);
            return path.Replace('/', '\\');
        }

        internal static string Write(string folder, string name, string text)
        {
            File.WriteAllText(folder + "\\" + name, text);
            return folder + "\\" + name;
        }

        internal static string Log()
        {
            // FileShare.ReadWrite lets the log be read while the application still has it open for
            // writing.
            using (FileStream log = new FileStream(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/') + "\\Logs\\" + MainWindow.LOG_FILE_NAME, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(log).ReadToEnd();
        }
    }
}
