// Stands in for Chilkat's IMAP, zip and tar components, which are not served here: IMAP is handed on to MailKit
// (see MailKitImap.cs, which accepts any server certificate), the zip is written with System.IO.Compression and
// the tar.gz with SharpZipLib. Like Chilkat, each call answers true or false instead of throwing.
// UnlockComponent is Chilkat's licence check: it stays in force and answers no, unless a test's own call sets
// StandIn.UnlockGranted.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using MailKit;
using MailKit.Security;
using MimeKit;
using StandIns;

namespace Chilkat
{
    public static class StandIn
    {
        public static bool UnlockGranted;

        internal static bool Try(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // The files below dirPath, each with its name relative to dirPath.
        internal static IEnumerable<KeyValuePair<string, string>> Files(string dirPath, bool recurse)
        {
            return Directory.GetFiles(dirPath, "*", recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                .Select(file => new KeyValuePair<string, string>(file, file.Substring(dirPath.Length).TrimStart('\\', '/').Replace('\\', '/')));
        }
    }

    public class Imap
    {
        private MailKit.Net.Imap.ImapClient client;

        public bool Ssl { get; set; }
        public int Port { get; set; } = 143;

        public bool UnlockComponent(string unlockCode) => StandIn.UnlockGranted;

        public bool Connect(string hostname) =>
            StandIn.Try(() => client = MailKitImap.Connect(hostname, Port, Ssl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable, 100000));

        public bool Login(string login, string password) => StandIn.Try(() => client.Authenticate(login, password));

        public bool CreateMailbox(string mailbox) => StandIn.Try(() => MailKitImap.Create(client, mailbox));

        public bool AppendMime(string mailbox, string mimeText) =>
            StandIn.Try(() => client.GetFolder(mailbox).Append(MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(mimeText)))));

        public bool Disconnect() => StandIn.Try(() => client.Disconnect(true));
    }

    public class Zip
    {
        private readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();
        private string zipPath;

        public bool UnlockComponent(string unlockCode) => StandIn.UnlockGranted;

        public bool NewZip(string zipPath)
        {
            this.zipPath = zipPath;
            entries.Clear();
            return true;
        }

        public bool AppendFiles(string dirPath, bool recurse) => StandIn.Try(() => entries.AddRange(StandIn.Files(dirPath, recurse)));

        public bool WriteZipAndClose() => StandIn.Try(() =>
        {
            using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                foreach (KeyValuePair<string, string> entry in entries)
                    archive.CreateEntryFromFile(entry.Key, entry.Value);
        });
    }

    public class Tar
    {
        private string dirRoot;

        /// <summary>
        /// WriteFormat is stored but never read, so every archive comes out in SharpZipLib's
        /// default tar format; in Chilkat it chooses the tar format that is written.
        /// </summary>
        public string WriteFormat { get; set; }

        public bool UnlockComponent(string unlockCode) => StandIn.UnlockGranted;

        public bool AddDirRoot(string dirPath)
        {
            dirRoot = dirPath;
            return Directory.Exists(dirPath);
        }

        public bool WriteTarGz(string tarGzPath) => StandIn.Try(() =>
        {
            using (TarOutputStream tar = new TarOutputStream(new GZipOutputStream(File.Create(tarGzPath)), Encoding.UTF8))
                foreach (KeyValuePair<string, string> file in StandIn.Files(dirRoot, true))
                {
                    TarEntry entry = TarEntry.CreateTarEntry(file.Value);
                    entry.Size = new FileInfo(file.Key).Length;
                    tar.PutNextEntry(entry);
                    using (FileStream input = File.OpenRead(file.Key))
                        input.CopyTo(tar);
                    tar.CloseEntry();
                }
        });
    }
}
