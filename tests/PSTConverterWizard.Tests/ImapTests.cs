/*
 * Drives MainWindow's IMAP migration against a local IMAP server, then checks the result on the
 * server itself through a separate MailKit connection. Each test loads mbox files through Fill and
 * starts a run in one of two ways: by clicking Verify, or by setting private fields and calling
 * the start method through StartMigration. It then waits until the message boxes appear and Verify
 * is enabled again. Afterwards Count or a folder listing confirms what was or was not written.
 * Every test uses a fresh folder name from NewFolder, so mail left on the server by earlier runs
 * does not change the counts.
 */
using System;
using System.Linq;
using System.Reflection;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;
using Xunit;

namespace PSTConverterWizard.Tests
{
    // Runs against the Dovecot server that build-and-test.sh starts on 127.0.0.1 (user tester, password secret).
    public class ImapTests
    {
        /// <summary>
        /// Opens a new authenticated connection on port 143; the caller owns it and must dispose
        /// it.
        /// </summary>
        private static ImapClient Server()
        {
            ImapClient client = new ImapClient { ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true };
            // StartTlsWhenAvailable upgrades to TLS only if the server offers STARTTLS, and
            // otherwise stays on plain text.
            client.Connect("127.0.0.1", 143, SecureSocketOptions.StartTlsWhenAvailable);
            client.Authenticate("tester", "secret");
            return client;
        }

        private static int Count(string folder)
        {
            using (ImapClient client = Server())
            {
                IMailFolder mailFolder = client.GetFolder(folder);
                // STATUS asks for the message count without selecting the folder; Count holds that
                // number only after this call.
                mailFolder.Status(StatusItems.Count);
                return mailFolder.Count;
            }
        }

        // Loads a.mbox (and b.mbox when asked) with two messages each and fills the IMAP part for the other-server provider.
        private static void Fill(Window window, string folder, string port = "143", int mailboxes = 1)
        {
            string source = Mail.Folder();
            // Take(mailboxes) picks a.mbox alone for 1 and both files for 2. Each file holds Plain
            // followed by Html, so every mailbox has two messages.
            window.LoadFiles(new[] { "a.mbox", "b.mbox" }.Take(mailboxes).Select(name => Mail.Write(source, name, Mail.Plain + Mail.Html)).ToArray());
            MainWindow main = window.Main;
            main.cmbEmailType.SelectedIndex = 5;
            main.txtIMAPServer.Text = "127.0.0.1";
            main.txtIMAPPort.Text = port;
            main.txtLogin.Text = "tester";
            main.txtPassword.Text = "secret";
            main.txtIMAPFoldername.Text = folder;
        }

        // Waits for the migration's boxes and for the inputs to come back.
        private static void WaitForMigration(Window window, int boxes)
        {
            window.WaitForBoxes(boxes);
            // Waiting on Verify as well means that a test which clicks it again finds it enabled,
            // as StopMigrationEndsTheRunAndTheNextOneRunsWhole does.
            window.WaitFor(() => window.Main.btnVerifyEmail.Enabled);
        }

        /// <summary>
        /// Yields "M" plus the first eight hex digits of a GUID, for example M3f2a9c01, so each
        /// test writes to a folder no earlier run has used.
        /// </summary>
        private static string NewFolder() => "M" + Guid.NewGuid().ToString("N").Substring(0, 8);

        // Sets what the verify step sets (method 0 is Aspose, 1 MailBee; Chilkat when cIsIMAPMigrate is checked) and
        // starts the migration as it does.
        private static void StartMigration(Window window, int method, int port, string password)
        {
            // Writes the private fields by name; GetField returns null for a name it cannot find,
            // so a renamed field shows up here as a NullReferenceException.
            foreach (var field in new (string, object)[] { ("intMigrationMethod", method), ("strDestIMAPAddress", "127.0.0.1"), ("intLocalPort", port),
                ("strDestEmailAddress", "tester"), ("strDestEmailPassword", password) })
                typeof(MainWindow).GetField(field.Item1, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window.Main, field.Item2);
            // Invoking the private method with no arguments starts the run that Verify would
            // start, using the fields set above.
            typeof(MainWindow).GetMethod("OnLoadDestinationEmailCredentialsOnly", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window.Main, null);
        }

        [Fact]
        public void VerifyCreatesTheFolderAndMigratesTheMailboxes()
        {
            string folder = NewFolder();
            Window.Run(window =>
            {
                Fill(window, folder);
                window.Main.btnVerifyEmail.PerformClick();
                WaitForMigration(window, 1);
                Assert.Equal("Migrate", window.Main.btnMigrate.Text);
            });
            // Runs after Window.Run returns and the window is disposed. Each mailbox lands in a
            // subfolder named after its file, under the chosen folder.
            Assert.Equal(2, Count(folder + "/a.mbox"));
            // The log line names the mailbox and its item count.
            Assert.Contains("a.mbox: 2 items", Mail.Log());
        }

        // GmailOption takes the Aspose path only when the MailBee check fails; with both stand-ins on one server that
        // cannot happen here, so this sets what that path sets before it starts the migration.
        [Fact]
        public void TheAsposePathMigratesTheMailboxes()
        {
            string folder = NewFolder();
            Window.Run(window =>
            {
                Fill(window, folder);
                StartMigration(window, 0, 143, "secret");
                WaitForMigration(window, 1);
            });
            Assert.Equal(2, Count(folder + "/a.mbox"));
        }

        // A login that the server refuses once the migration runs (the password changed after the check) ends it with
        // that error, whichever client runs it, instead of a completed migration.
        [Fact]
        public void ARefusedLoginEndsTheMigrationWithItsError()
        {
            // Granting the unlock lets the Chilkat case reach the login instead of stopping at the
            // unlock. The finally block restores false, which ChilkatMigrationStopsAtItsUnlock
            // expects.
            Chilkat.StandIn.UnlockGranted = true;
            try
            {
                // Three runs, each given the password "wrong": Chilkat on port 993, then MailBee
                // with method 1 and Aspose with method 0, both on port 143.
                foreach ((bool chilkat, int method) in new[] { (true, 1), (false, 1), (false, 0) })
                    Window.Run(window =>
                    {
                        Fill(window, NewFolder());
                        window.Main.cIsIMAPMigrate.Checked = chilkat;
                        StartMigration(window, method, chilkat ? 993 : 143, "wrong");
                        WaitForMigration(window, 1);
                        // Neither a completed nor a stopped run may be reported, and both of those
                        // messages contain "Migration".
                        Assert.DoesNotContain("Migration", window.Boxes[0]);
                        Assert.Equal("Migrate", window.Main.btnMigrate.Text);
                    });
            }
            finally
            {
                Chilkat.StandIn.UnlockGranted = false;
            }
        }

        [Fact]
        public void ChilkatMigrationStopsAtItsUnlock()
        {
            string folder = NewFolder();
            Window.Run(window =>
            {
                Fill(window, folder);
                window.Main.cIsIMAPMigrate.Checked = true;
                window.Main.btnVerifyEmail.PerformClick();
                WaitForMigration(window, 1);
                // With UnlockGranted at its default of false, the run ends at the unlock check and
                // reports this exact text.
                Assert.Equal("Couldn't unlock Chilkist component !", window.Boxes[0]);
                Assert.True(window.Main.txtLogin.Enabled && window.Main.txtIMAPPort.Enabled);
                Assert.Equal("Migrate", window.Main.btnMigrate.Text);
            });
            using (ImapClient client = Server())
                Assert.DoesNotContain(client.GetFolders(client.PersonalNamespaces[0]), f => f.FullName == folder + "/a.mbox");
        }

        [Fact]
        public void ChilkatMigratesWhenUnlocked()
        {
            string folder = NewFolder();
            Chilkat.StandIn.UnlockGranted = true;
            try
            {
                Window.Run(window =>
                {
                    // The Chilkat path is given port 993, the same port its case in
                    // ARefusedLoginEndsTheMigrationWithItsError uses.
                    Fill(window, folder, "993");
                    window.Main.cIsIMAPMigrate.Checked = true;
                    window.Main.btnVerifyEmail.PerformClick();
                    WaitForMigration(window, 1);
                });
            }
            finally
            {
                Chilkat.StandIn.UnlockGranted = false;
            }
            Assert.Equal(2, Count(folder + "/a.mbox"));
        }

        [Fact]
        public void BlankInputsShowTheirMessageAndGiveTheInputsBack()
        {
            Window.Run(window =>
            {
                Fill(window, NewFolder());
                // A single space counts as blank. Each rejected click adds two boxes, so the waits
                // go to 2, 4 and 6 in total.
                window.Main.txtPassword.Text = " ";
                window.Main.btnVerifyEmail.PerformClick();
                window.WaitForBoxes(2);
                window.Main.txtPassword.Text = "secret";
                window.Main.txtIMAPServer.Text = "";
                window.Main.btnVerifyEmail.PerformClick();
                window.WaitForBoxes(4);
                window.Main.txtIMAPServer.Text = "127.0.0.1";
                window.Main.txtIMAPPort.Text = "";
                window.Main.btnVerifyEmail.PerformClick();
                window.WaitForBoxes(6);
                // Only the first box of each pair, at the even indices, is compared. The messages
                // are for the password, the server and the port, in click order.
                Assert.Equal(new[] { Strings.StrInvalidDestLogin_OthersEmail, Strings.StrmapIncompleteForMailGmailV2, Strings.StrmapIncompleteForMailGmailPortNumberV2 },
                    window.Boxes.Where((box, i) => i % 2 == 0));
                Assert.True(window.Main.btnVerifyEmail.Enabled && window.Main.txtLogin.Enabled);
            });
        }

        [Fact]
        public void AFolderThatCannotBeMadeIsMadeUnderThePrefix()
        {
            // The test expects the server to refuse a top-level name that begins with "~", so the
            // folder ends up under the "INBOX." prefix.
            string folder = "~" + NewFolder();
            Window.Run(window =>
            {
                Fill(window, folder);
                window.Main.btnVerifyEmail.PerformClick();
                WaitForMigration(window, 1);
            });
            Assert.Equal(2, Count("INBOX." + folder + "/a.mbox"));
        }

        [Fact]
        public void StopMigrationEndsTheRunAndTheNextOneRunsWhole()
        {
            string folder = NewFolder();
            Window.Run(window =>
            {
                Fill(window, folder, mailboxes: 2);
                window.Main.textLocation.Text = Mail.Folder(); // where the click would export if it did not stop
                window.Main.btnVerifyEmail.PerformClick();
                // The button reads strKillMigration right after the click, showing that the run is
                // still going and that the next click stops it.
                Assert.Equal(Strings.strKillMigration, window.Main.btnMigrate.Text);
                window.Main.btnMigrate.PerformClick();
                WaitForMigration(window, 1);
                Assert.StartsWith("Migration was stopped by the user.", window.Boxes[0]);
                Assert.EndsWith("Migration was stopped by the user." + Environment.NewLine, Mail.Log());
                // The test expects the stop to land before the folder for the second mailbox,
                // b.mbox, is created.
                using (ImapClient client = Server())
                    Assert.DoesNotContain(client.GetFolders(client.PersonalNamespaces[0]), f => f.FullName == folder + "/b.mbox");

                // The same window starts a second run from Verify, which must process both
                // mailboxes and report completion in the second box.
                window.Main.btnVerifyEmail.PerformClick();
                WaitForMigration(window, 2);
                Assert.StartsWith("Migration completed.", window.Boxes[1]);
            });
            Assert.Equal(2, Count(folder + "/b.mbox"));
        }

        [Fact]
        public void AppendingToTheExistingMailboxFillsTheInbox()
        {
            // Taken before the run on its own connection. Tests never run in parallel, so nothing
            // else changes INBOX in between.
            int before = Count("INBOX");
            Window.Run(window =>
            {
                Fill(window, NewFolder());
                window.Main.chkAppendMailbox.Checked = true;
                window.Main.btnVerifyEmail.PerformClick();
                WaitForMigration(window, 1);
            });
            // Appending puts the two messages from a.mbox straight into INBOX instead of a new
            // folder.
            Assert.Equal(before + 2, Count("INBOX"));
        }
    }
}
