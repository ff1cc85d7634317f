// Shared by the IMAP stand-ins below (MailBee, Aspose, Chilkat): they hand their work on to MailKit through it.
// It accepts the server's certificate whatever it is, because the test server's certificate is self-made.
using System.Collections.Generic;
using System.Linq;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;

namespace StandIns
{
    internal static class MailKitImap
    {
        internal static ImapClient Connect(string host, int port, SecureSocketOptions options, int timeout)
        {
            ImapClient client = new ImapClient { Timeout = timeout };
            client.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            client.Connect(host, port, options);
            return client;
        }

        internal static IEnumerable<string> Folders(ImapClient client, bool subscribedOnly)
        {
            return client.GetFolders(client.PersonalNamespaces[0], subscribedOnly).Select(folder => folder.FullName);
        }

        // Walks the path down from the personal namespace and creates each level that is missing; the last level
        // is always created, so the call fails, as an IMAP CREATE does, when that folder exists already.
        internal static void Create(ImapClient client, string path)
        {
            IMailFolder folder = client.GetFolder(client.PersonalNamespaces[0]);
            string[] names = path.Split(folder.DirectorySeparator);
            for (int i = 0; i < names.Length; i++)
            {
                IMailFolder child = folder.GetSubfolders(false).FirstOrDefault(f => f.Name == names[i]);
                folder = child == null || i == names.Length - 1 ? folder.Create(names[i], true) : child;
            }
        }
    }
}
