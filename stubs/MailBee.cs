// Stands in for MailBee.NET's IMAP client, which is not served here: each call is handed on to MailKit
// (see MailKitImap.cs, which accepts any server certificate).
using System.Collections.ObjectModel;
using System.Linq;
using MailKit;
using MailKit.Security;
using MimeKit;
using StandIns;

namespace MailBee.ImapMail
{
    public class Imap
    {
        private MailKit.Net.Imap.ImapClient client;

        public Logger Log { get; } = new Logger();

        public bool Connect(string serverName, int port)
        {
            client = MailKitImap.Connect(serverName, port, SecureSocketOptions.Auto, 100000);
            return true;
        }

        public bool Login(string accountName, string password)
        {
            client.Authenticate(accountName, password);
            return true;
        }

        public bool SelectFolder(string folderName)
        {
            client.GetFolder(folderName).Open(FolderAccess.ReadWrite);
            return true;
        }

        // Lists the folders named folderName; an empty collection means that the folder does not exist.
        public FolderCollection DownloadFolders(bool subscribedOnly, object reserved, string folderName)
        {
            return new FolderCollection(MailKitImap.Folders(client, subscribedOnly).Where(name => name == folderName).ToList());
        }

        public bool CreateFolder(string folderName)
        {
            MailKitImap.Create(client, folderName);
            return true;
        }

        public bool UploadMessage(MimeMessage message, string folderName)
        {
            client.GetFolder(folderName).Append(message);
            return true;
        }

        public bool Disconnect()
        {
            client.Disconnect(true);
            return true;
        }
    }

    public class FolderCollection : ReadOnlyCollection<string>
    {
        public FolderCollection(System.Collections.Generic.IList<string> names) : base(names) { }
    }

    // The debug log settings; the program turns them on only in a debug mode that it never sets.
    public class Logger
    {
        public bool Enabled { get; set; }
        public string Filename { get; set; }
        public long MaxSize { get; set; }
    }
}
