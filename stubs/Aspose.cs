// Stands in for Aspose.Email, a paid library that is not used here: the IMAP client hands its work on to MailKit
// (see MailKitImap.cs, which accepts any server certificate), the mbox writer writes real mboxrd files, and
// FolderInfo is a plain holder, since the PST reader that would hand it out is not rebuilt.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MailKit;
using MailKit.Security;
using MimeKit;
using StandIns;

namespace Aspose.Email.Clients.Imap
{
    public class ImapClient : IDisposable
    {
        private readonly string host, username, password;
        private readonly int port;
        private MailKit.Net.Imap.ImapClient client;

        public ImapClient(string host, int port, string username, string password)
        {
            this.host = host;
            this.port = port;
            this.username = username;
            this.password = password;
        }

        // In milliseconds.
        public int Timeout { get; set; } = 100000;

        // Connects and logs in on the first call that needs the server.
        private MailKit.Net.Imap.ImapClient Client
        {
            get
            {
                if (client == null)
                {
                    MailKit.Net.Imap.ImapClient connected = MailKitImap.Connect(host, port, SecureSocketOptions.Auto, Timeout);
                    connected.Authenticate(username, password);
                    client = connected;
                }
                return client;
            }
        }

        public ImapFolderInfo GetFolderInfo(string folderName)
        {
            Client.GetFolder(folderName).Status(StatusItems.Count);
            return new ImapFolderInfo();
        }

        public bool ExistFolder(string folderName) => MailKitImap.Folders(Client, false).Contains(folderName);

        public void CreateFolder(string folderName) => MailKitImap.Create(Client, folderName);

        public void AppendMessage(string folderName, MimeMessage message) => Client.GetFolder(folderName).Append(message);

        public void Dispose()
        {
            if (client != null && client.IsConnected)
                client.Disconnect(true);
        }
    }

    public class ImapFolderInfo
    {
    }
}

namespace Aspose.Email.Storage.Mbox
{
    // Writes each message after a "From " line, quoting every line that starts with ">*From " with one more ">"
    // (the mboxrd form), and ends it with an empty line.
    public class MboxStorageWriter : IDisposable
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private readonly FileStream stream;

        protected MboxStorageWriter(string path)
        {
            stream = File.Create(path);
        }

        public void WriteMessage(MimeMessage message)
        {
            MemoryStream buffer = new MemoryStream();
            message.WriteTo(new FormatOptions { NewLineFormat = NewLineFormat.Unix }, buffer);
            string text = Regex.Replace(Latin1.GetString(buffer.ToArray()).TrimEnd('\n'), "^(>*From )", ">$1", RegexOptions.Multiline);
            string sender = message.From.Mailboxes.Select(mailbox => mailbox.Address).FirstOrDefault() ?? "MAILER-DAEMON";
            byte[] bytes = Latin1.GetBytes("From " + sender + " " + message.Date.UtcDateTime.ToString("ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture) + "\n" + text + "\n\n");
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose() => stream.Dispose();
    }

    public class MboxrdStorageWriter : MboxStorageWriter
    {
        public MboxrdStorageWriter(string path, bool leaveOpen) : base(path)
        {
        }
    }
}

namespace Aspose.Email.Storage.Pst
{
    public class FolderInfo
    {
        private readonly string fullPath;

        public FolderInfo(string containerClass, string fullPath)
        {
            ContainerClass = containerClass;
            this.fullPath = fullPath;
        }

        public string ContainerClass { get; }

        public string RetrieveFullPath() => fullPath;
    }
}
