/*
 * Checks that a destination IMAP account can be reached and logged into, and that it holds the
 * target folder, then starts the migration on a worker thread. GmailOption is the entry point. It
 * first runs VerifyDestinationImapAccount, which uses the MailBee Imap client, and only when that
 * returns false does it repeat the same server choice, login and folder check with the Aspose
 * ImapClient. Both paths pick the host and port from intSelectedEmailType, may add a domain suffix
 * to the login, and create the folder named in txtIMAPFoldername, or a prefixed variant, when it
 * is absent. They retry with fixed settings on failure and leave their results in shared form
 * fields such as strDestIMAPAddress, intLocalPort, strDestEmailAddress and bolFailedAppendAdded.
 * On success, control reaches OnLoadDestinationEmailCredentialsOnly, which must run on the UI
 * thread and starts bgWorkerDoWork on a new thread.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using MailBee.ImapMail;
using Aspose.Email.Clients.Imap;


namespace PSTConverterWizard
{

    public partial class MainWindow : Form
    {
        /// <summary>
        /// Returns true when the account can be reached and logged into and holds the target folder
        /// once any needed folder has been created. Returns false on a blank login or password, on
        /// a missing server or port for the custom types, or when every attempt fails. Only the
        /// first attempt may add a suffix to the login. Side effects: writes strDestIMAPAddress,
        /// intLocalPort, strDestEmailAddress and strDestEmailPassword, and sets
        /// bolFailedAppendAdded when a prefixed folder was created.
        /// </summary>
        private bool VerifyDestinationImapAccount()
        {
            Imap oImap = null;

            // This single failure flag is shared by all attempts. Each retry clears it before it
            // starts, and the final return is its negation.
            bool bolError = false;

            // Trim is used only for the blank test. The values that are stored and sent at login
            // keep any spaces the user typed, so a password of three spaces counts as blank here.
            if (txtLogin.Text.Trim() != string.Empty && txtPassword.Text.Trim() != string.Empty)
            {
                // Check for invalid destination folder
                string strDestFolder = txtIMAPFoldername.Text;

                try
                {
                    SetTotalSize(-1);

                    // strValidator is a domain suffix that is added to the login when the typed
                    // address lacks it. strChangedUserName holds the login actually sent, so that
                    // it can replace strDestEmailAddress only after a successful attempt.
                    string strValidator = string.Empty;
                    string strChangedUserName;

                    // Types 22 and 28 both connect to imap.gmail.com on port 993 and use the
                    // "@icloud.com" suffix. Each preset branch overwrites any host and port left
                    // from an earlier run.
                    if (intSelectedEmailType == 22 || intSelectedEmailType == 28) // icloud and Gmail
                    {
                        strValidator = "@icloud.com";
                        strDestIMAPAddress = "imap.gmail.com";
                        intLocalPort = 993;
                    }
                    else if (intSelectedEmailType == 24) // Outlok
                    {
                        strValidator = "@outlook.com";
                        strDestIMAPAddress = "imap-mail.outlook.com";
                        intLocalPort = 993;
                    }
                    else if (intSelectedEmailType == 29) // Yahoo
                    {
                        // Yahoo and AOL get no suffix, so the login is sent exactly as typed.
                        strValidator = "";
                        strDestIMAPAddress = "imap.mail.yahoo.com";
                        intLocalPort = 993;
                    }
                    else if (intSelectedEmailType == 30) // AOL
                    {
                        strValidator = "";
                        strDestIMAPAddress = "imap.aol.com";
                        intLocalPort = 993;
                    }
                    else if (intSelectedEmailType == 31 || intSelectedEmailType == 32 || intSelectedEmailType == 33 || intSelectedEmailType == 34)
                    {
                        // Custom types 31 to 34 take the host and port from the form. A blank
                        // server field shows the server message; otherwise the blank field must be
                        // the port, so the port message is shown.
                        if (txtIMAPServer.Text.Trim() == string.Empty || txtIMAPPort.Text.Trim() == string.Empty)
                        {
                            string strMsg = string.Empty;

                            if (txtIMAPServer.Text.Trim() == string.Empty)
                                strMsg = Strings.StrmapIncompleteForMailGmailV2;
                            else
                                strMsg = Strings.StrmapIncompleteForMailGmailPortNumberV2;

                            MessageBoxButtons btnsOk = MessageBoxButtons.OK;
                            DialogResult chouse = MessageBox.Show(strMsg, strMessageBoxTitle, btnsOk, MessageBoxIcon.Exclamation);

                            // Every early return that shows a message calls enableOnIdle first, so
                            // the form is handed back to the user before the method returns false.
                            enableOnIdle();
                            return false;
                        }

                        strValidator = "";
                        strDestIMAPAddress = txtIMAPServer.Text;
                        // TryParse writes 0 into intLocalPort when the text is not a number, for
                        // example "99x", and Connect is then tried on port 0 instead of the input
                        // being rejected.
                        int.TryParse(txtIMAPPort.Text, out intLocalPort);
                    }

                    // These are stored before connecting, so the retry blocks below can log in
                    // with the typed address even when this attempt throws.
                    strDestEmailAddress = txtLogin.Text;
                    strDestEmailPassword = txtPassword.Text;

                    strChangedUserName = strDestEmailAddress;

                    oImap = new Imap();

                    // If the selected type matches none of the branches above, no host or port is
                    // set, and Connect uses whatever strDestIMAPAddress and intLocalPort already
                    // held.
                    if (oImap.Connect(strDestIMAPAddress, intLocalPort))
                    {
                        bool bolLoggedIn = false;

                        if (strDestEmailAddress.ToLower().Trim().Contains(strValidator))
                            bolLoggedIn = oImap.Login(strChangedUserName, strDestEmailPassword);
                        else
                        {
                            bolLoggedIn = oImap.Login(strChangedUserName + strValidator, strDestEmailPassword);
                            strChangedUserName += strValidator;
                        }

                        if (bolLoggedIn)
                        {
                            // The result of selecting the Inbox is not checked, so this step
                            // affects the outcome only if it throws.
                            oImap.SelectFolder(Strings.StrInbox);

                            // Lists folders matching the destination name. An empty result leads
                            // to creating the folder.
                            FolderCollection oFolders = oImap.DownloadFolders(false, null, strDestFolder);

                            if (oFolders.Count == 0)
                            {
                                try
                                {
                                    // A false return and an exception are treated alike: both fall
                                    // through to the prefixed name.
                                    if (!oImap.CreateFolder(strDestFolder))
                                        bolError = true;
                                }
                                catch (Exception)
                                {
                                    bolError = true;
                                }

                                if (bolError)
                                {
                                    // The prefixed name exists only in this local variable, so
                                    // callers learn of it only through the log entry and
                                    // bolFailedAppendAdded. If this second creation returns false,
                                    // bolError stays set. If it throws, the outer catch marks the
                                    // attempt failed.
                                    strDestFolder = Strings.strIMAPFolderPrefix + strDestFolder;

                                    if (oImap.CreateFolder(strDestFolder))
                                    {
                                        bolError = false;
                                        WriteLogMessage(strDestFolder);

                                        bolFailedAppendAdded = true;
                                    }
                                }
                            }

                            // strDestEmailAddress takes the suffixed login only on success, so a
                            // failed attempt leaves the typed address for the retries.
                            if (!bolError)
                                strDestEmailAddress = strChangedUserName;
                        }
                        else
                        {
                            bolError = true;
                        }

                        // Disconnect runs only when nothing has thrown. An exception after Connect
                        // skips it and goes straight to the catch.
                        oImap.Disconnect();
                    }
                    else
                        bolError = true;
                }
                catch (Exception)
                {
                    bolError = true;
                }

                // The second attempt runs for every type, not just Yahoo and AOL. Those two get
                // their host and port set again to the same values as before, while other types
                // reuse what the first attempt left.
                if (bolError)
                {
                    // 2nd attempt
                    if (intSelectedEmailType == 29) // Yahoo
                    {
                        strDestIMAPAddress = "imap.mail.yahoo.com";
                        intLocalPort = 993;
                    }
                    else if (intSelectedEmailType == 30) // AOL
                    {
                        strDestIMAPAddress = "imap.aol.com";
                        intLocalPort = 993;
                    }

                    // Cleared so that the outcome reflects only this attempt.
                    bolError = false;

                    try
                    {
                        // Check for invalid destination folder
                        strDestFolder = txtIMAPFoldername.Text;

                        // Each attempt uses a new client instead of reusing the earlier one.
                        oImap = new Imap();

                        if (oImap.Connect(strDestIMAPAddress, intLocalPort))
                        {
                            // There is no suffix handling here. The login is strDestEmailAddress
                            // as the first attempt left it, which is the typed text whenever that
                            // attempt failed after storing it.
                            bool bolLoggedIn = oImap.Login(strDestEmailAddress, strDestEmailPassword);

                            if (bolLoggedIn)
                            {
                                oImap.SelectFolder(Strings.StrInbox);

                                FolderCollection oFolders = oImap.DownloadFolders(false, null, strDestFolder);

                                // This is the same folder check and prefixed fallback as the first
                                // attempt, starting again from the unprefixed name read from
                                // txtIMAPFoldername.
                                if (oFolders.Count == 0)
                                {
                                    try
                                    {
                                        if (!oImap.CreateFolder(strDestFolder))
                                            bolError = true;
                                    }
                                    catch (Exception)
                                    {
                                        bolError = true;
                                    }

                                    if (bolError)
                                    {
                                        strDestFolder = Strings.strIMAPFolderPrefix + strDestFolder;

                                        if (oImap.CreateFolder(strDestFolder))
                                        {
                                            bolError = false;
                                            WriteLogMessage(strDestFolder);

                                            bolFailedAppendAdded = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                bolError = true;
                            }

                            oImap.Disconnect();
                        }
                        else
                            bolError = true;
                    }
                    catch (Exception)
                    {
                        bolError = true;
                    }
                }

                // The third attempt is for AOL only and repeats the second. It is reached only
                // when the second attempt also failed.
                if (bolError && intSelectedEmailType == 30) // AOL
                {
                    strDestIMAPAddress = "imap.aol.com";
                    intLocalPort = 993;

                    bolError = false;

                    try
                    {
                        // Check for invalid destination folder
                        strDestFolder = txtIMAPFoldername.Text;

                        oImap = new Imap();

                        // A failed connect, a refused login or an escaping exception all leave
                        // bolError set, which becomes the false return below.
                        if (oImap.Connect(strDestIMAPAddress, intLocalPort))
                        {
                            bool bolLoggedIn = oImap.Login(strDestEmailAddress, strDestEmailPassword);

                            if (bolLoggedIn)
                            {
                                oImap.SelectFolder(Strings.StrInbox);

                                FolderCollection oFolders = oImap.DownloadFolders(false, null, strDestFolder);

                                if (oFolders.Count == 0)
                                {
                                    try
                                    {
                                        if (!oImap.CreateFolder(strDestFolder))
                                            bolError = true;
                                    }
                                    catch (Exception)
                                    {
                                        bolError = true;
                                    }

                                    if (bolError)
                                    {
                                        strDestFolder = Strings.strIMAPFolderPrefix + strDestFolder;

                                        if (oImap.CreateFolder(strDestFolder))
                                        {
                                            bolError = false;
                                            WriteLogMessage(strDestFolder);

                                            bolFailedAppendAdded = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                bolError = true;
                            }

                            oImap.Disconnect();
                        }
                        else
                            bolError = true;
                    }
                    catch (Exception)
                    {
                        bolError = true;
                    }
                }
            }
            else
            {
                // Reached when either field is blank or only spaces. The message is chosen from
                // the same type codes that choose the server.
                string strMsg = string.Empty;

                if (intSelectedEmailType == 22) // icloud
                    strMsg = Strings.StrInvalidDestLogin_IcloudEmail;
                else if (intSelectedEmailType == 24) // outlook
                    strMsg = Strings.StrInvalidDestLogin_OutlookEmail;
                else if (intSelectedEmailType == 28) // Gmail
                    strMsg = Strings.StrInvalidDestLogin_GmailEmail;
                else if (intSelectedEmailType == 29) // yahoo
                    strMsg = Strings.StrInvalidDestLogin_YahooEmail;
                else if (intSelectedEmailType == 30) // aol
                    strMsg = Strings.StrInvalidDestLogin_AolEmail;
                else if (intSelectedEmailType == 31 || intSelectedEmailType == 32 || intSelectedEmailType == 33 || intSelectedEmailType == 34)
                    strMsg = Strings.StrInvalidDestLogin_OthersEmail;

                MessageBoxButtons btnsOk = MessageBoxButtons.OK;
                MessageBox.Show(strMsg, strMessageBoxTitle, btnsOk, MessageBoxIcon.Exclamation);

                enableOnIdle();
                return false;
            }

            // Every path that reaches this point has run at least one connection attempt.
            if (bolError) // Incorrect destination [email] address or password
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Entry point for verifying the destination and starting the migration. It tries the
        /// MailBee check first. If that fails, it repeats the whole check with the Aspose
        /// ImapClient, making up to three attempts for AOL and two for every other type. It ends
        /// either in OnLoadDestinationEmailCredentialsOnly or in a warning for the selected type.
        /// </summary>
        public void GmailOption()
        {
            // Each check records anew whether it had to make the folder under the prefix.
            bolFailedAppendAdded = false;
            // A false return also comes from blank fields or a missing custom server, after the
            // verifier has shown its message. Execution still continues into the Aspose path
            // below, which repeats those checks.
            if (VerifyDestinationImapAccount())
            {
                // The value 1 records that the MailBee check passed. The return stops the Aspose
                // fallback from running.
                intMigrationMethod = 1;
                OnLoadDestinationEmailCredentialsOnly();
                return;
            }

            ImapClient client = null;

            // Set to 0 before any Aspose work, so it stays 0 even when every Aspose attempt fails
            // and the method returns.
            intMigrationMethod = 0;

            try
            {

                // Blank login or password stops here with a message for the selected type, and no
                // client is created.
                if (txtLogin.Text.Trim() == string.Empty || txtPassword.Text.Trim() == string.Empty)
                {
                    string strMsg = string.Empty;

                    if (intSelectedEmailType == 22) // icloud
                        strMsg = Strings.StrInvalidDestLogin_IcloudEmail;
                    else if (intSelectedEmailType == 28) // Gmail
                        strMsg = Strings.StrInvalidDestLogin_GmailEmail;
                    else if (intSelectedEmailType == 24) // outlook
                        strMsg = Strings.StrInvalidDestLogin_OutlookEmail;
                    else if (intSelectedEmailType == 29) // yahoo
                        strMsg = Strings.StrInvalidDestLogin_YahooEmail;
                    else if (intSelectedEmailType == 30) // aol
                        strMsg = Strings.StrInvalidDestLogin_AolEmail;
                    else if (intSelectedEmailType == 31 || intSelectedEmailType == 32 || intSelectedEmailType == 33 || intSelectedEmailType == 34)
                        strMsg = Strings.StrInvalidDestLogin_OthersEmail;

                    MessageBoxButtons btnsOk = MessageBoxButtons.OK;
                    MessageBox.Show(strMsg, strMessageBoxTitle, btnsOk, MessageBoxIcon.Exclamation);

                    enableOnIdle();
                    return;
                }

                // Check for invalid destination folder
                string strDestFolder = txtIMAPFoldername.Text;

                try
                {
                    SetTotalSize(-1);

                    string strValidator = string.Empty;
                    string strChangedUserName;

                    // Recomputes the same host, port and suffix choice as
                    // VerifyDestinationImapAccount from the current form values.
                    if (intSelectedEmailType == 22 || intSelectedEmailType == 28) // icloud and Gmail
                    {
                        strValidator = "@icloud.com";
                        strDestIMAPAddress = "imap.gmail.com";
                        intLocalPort = 993;
                    }
                    else if (intSelectedEmailType == 24) // Outlok
                    {
                        strValidator = "@outlook.com";
                        strDestIMAPAddress = "imap-mail.outlook.com";
                        intLocalPort = 993;
                    }
                    else if (intSelectedEmailType == 29) // Yahoo
                    {
                        strValidator = "";
                        strDestIMAPAddress = "imap.mail.yahoo.com";
                        intLocalPort = 993;
                    }
                    else if (intSelectedEmailType == 30) // AOL
                    {
                        strValidator = "";
                        strDestIMAPAddress = "imap.aol.com";
                        intLocalPort = 993;
                    }
                    else if (intSelectedEmailType == 31 || intSelectedEmailType == 32 || intSelectedEmailType == 33 || intSelectedEmailType == 34)
                    {

                        // On a blank server or port, the method returns without starting the
                        // migration. intMigrationMethod has already been set to 0.
                        if (txtIMAPServer.Text.Trim() == string.Empty || txtIMAPPort.Text.Trim() == string.Empty)
                        {
                            string strMsg = string.Empty;

                            if (txtIMAPServer.Text.Trim() == string.Empty)
                                strMsg = Strings.StrmapIncompleteForMailGmailV2;
                            else
                                strMsg = Strings.StrmapIncompleteForMailGmailPortNumberV2;

                            MessageBoxButtons btnsOk = MessageBoxButtons.OK;
                            MessageBox.Show(strMsg, strMessageBoxTitle, btnsOk, MessageBoxIcon.Exclamation);

                            enableOnIdle();
                            return;
                        }

                        strValidator = "";
                        strDestIMAPAddress = txtIMAPServer.Text;
                        int.TryParse(txtIMAPPort.Text, out intLocalPort);
                    }

                    strDestEmailAddress = txtLogin.Text;
                    strDestEmailPassword = txtPassword.Text;

                    strChangedUserName = strDestEmailAddress;

                    // Same suffix rule as the MailBee path, but here the chosen login is passed to
                    // the ImapClient constructor instead of a separate Login call.
                    if (strDestEmailAddress.ToLower().Trim().Contains(strValidator))
                        client = new ImapClient(strDestIMAPAddress, intLocalPort, strChangedUserName, strDestEmailPassword);
                    else
                    {
                        client = new ImapClient(strDestIMAPAddress, intLocalPort, strChangedUserName + strValidator, strDestEmailPassword);
                        strChangedUserName += strValidator;
                    }

                    // Timeout is in milliseconds: 40 seconds for this first attempt and 15 seconds
                    // for the retries below.
                    client.Timeout = 40000;

                    // The Inbox query is the first call that needs a working session. If the
                    // server cannot be reached, the login is refused or the read fails, it throws
                    // and control moves to the second attempt.
                    client.GetFolderInfo(Strings.StrInbox);

                    if (!client.ExistFolder(strDestFolder))
                    {
                        try
                        {
                            // Unlike the MailBee path, only an exception from CreateFolder
                            // triggers the prefixed name. If the prefixed creation also throws,
                            // the whole attempt fails.
                            client.CreateFolder(strDestFolder);
                        }
                        catch (Exception)
                        {

                            strDestFolder = Strings.strIMAPFolderPrefix + strDestFolder;
                            client.CreateFolder(strDestFolder);
                            WriteLogMessage(strDestFolder);

                            bolFailedAppendAdded = true;
                        }
                    }

                    // Dispose and the login update run only when every step above succeeded. A
                    // throw skips both and leaves the client to be disposed in the catch.
                    client.Dispose();

                    strDestEmailAddress = strChangedUserName;
                }
                catch (Exception)
                {
                    //////////////// 2nd attempt 

                    if (intSelectedEmailType == 29) // Yahoo
                    {
                        strDestIMAPAddress = "imap.mail.yahoo.com";
                        intLocalPort = 993;
                    }
                    else if (intSelectedEmailType == 30) // AOL
                    {
                        strDestIMAPAddress = "imap.aol.com";
                        intLocalPort = 993;
                    }

                    // Second Aspose attempt: the same folder logic with a 15-second timeout,
                    // logging in with strDestEmailAddress and no suffix. Types other than Yahoo
                    // and AOL reuse the host and port left from above.
                    try
                    {
                        // Check for invalid destination folder
                        strDestFolder = txtIMAPFoldername.Text;

                        // The client from the failed attempt is disposed before a new one replaces
                        // it.
                        client.Dispose();
                        client = new ImapClient(strDestIMAPAddress, intLocalPort, strDestEmailAddress, strDestEmailPassword);

                        client.Timeout = 15000;

                        // Used as the session check, as in the first attempt. A failure here sends
                        // control to the warnings or to the AOL retry.
                        ImapFolderInfo m = client.GetFolderInfo(Strings.StrInbox);

                        if (!client.ExistFolder(strDestFolder))
                        {
                            try
                            {
                                client.CreateFolder(strDestFolder);
                            }
                            catch (Exception)
                            {

                                strDestFolder = Strings.strIMAPFolderPrefix + strDestFolder;
                                client.CreateFolder(strDestFolder);
                                WriteLogMessage(strDestFolder);

                                bolFailedAppendAdded = true;
                            }
                        }

                        client.Dispose();
                    }
                    catch (Exception)
                    {
                        // Every type except AOL stops here after one warning. AOL alone goes on to
                        // a third attempt below.
                        if (intSelectedEmailType != 30) // AOL
                        {
                            MessageBoxButtons btnWarning = MessageBoxButtons.OK;

                            if (intSelectedEmailType == 22 || intSelectedEmailType == 28) // iCloud and Gmail
                            {
                                // The dialog is modal, so the strLowerSecureAppgoogle resource is
                                // opened only after the user dismisses the warning.
                                MessageBox.Show(Strings.StrIMAPNotActivated, strMessageBoxTitle, btnWarning, MessageBoxIcon.Exclamation);
                                ProcessStartInfo proc = new ProcessStartInfo(Strings.strLowerSecureAppgoogle);
                                Process.Start(proc);
                            }
                            else if (intSelectedEmailType == 24) // Outlok
                            {
                                // The Outlook help resource is likewise opened only after the
                                // prompt is closed.
                                DialogResult oRes = MessageBox.Show(Strings.strOutlookImapprompt, strMessageBoxTitle, btnWarning, MessageBoxIcon.Exclamation);
                                Process.Start(Strings.strOutlookImaphelp);
                            }
                            else if (intSelectedEmailType == 29 // Yahoo
                                || intSelectedEmailType == 30 // AOL
                                || intSelectedEmailType == 31 || intSelectedEmailType == 32 || intSelectedEmailType == 33 || intSelectedEmailType == 34) // Others
                            {
                                DialogResult oRes = MessageBox.Show(Strings.strInvalidDestIMAPLogin, strMessageBoxTitle, btnWarning, MessageBoxIcon.Exclamation);
                            }

                            // The form is restored and the method returns, so no migration starts.
                            enableOnIdle();
                            return;
                        }

                        // Third attempt for AOL, with the same host and port, a new client and a
                        // new folder name, then the same folder logic as before.
                        strDestIMAPAddress = "imap.aol.com";
                        intLocalPort = 993;

                        try
                        {
                            // Check for invalid destination folder
                            strDestFolder = txtIMAPFoldername.Text;

                            client.Dispose();
                            client = new ImapClient(strDestIMAPAddress, intLocalPort, strDestEmailAddress, strDestEmailPassword);

                            client.Timeout = 15000;

                            ImapFolderInfo m = client.GetFolderInfo(Strings.StrInbox);

                            if (!client.ExistFolder(strDestFolder))
                            {
                                try
                                {
                                    client.CreateFolder(strDestFolder);
                                }
                                catch (Exception)
                                {

                                    strDestFolder = Strings.strIMAPFolderPrefix + strDestFolder;
                                    client.CreateFolder(strDestFolder);
                                    WriteLogMessage(strDestFolder);

                                    bolFailedAppendAdded = true;
                                }
                            }

                            client.Dispose();
                        }
                        catch (Exception)
                        {
                            // Final failure: shows the same warnings as after the second attempt,
                            // then restores the form without starting the migration.
                            MessageBoxButtons btnWarning = MessageBoxButtons.OK;

                            if (intSelectedEmailType == 22 || intSelectedEmailType == 28) // iCloud and Gmail
                            {
                                DialogResult oRes = MessageBox.Show(Strings.StrIMAPNotActivated, strMessageBoxTitle, btnWarning, MessageBoxIcon.Exclamation);
                                Process.Start(new ProcessStartInfo(Strings.strLowerSecureAppgoogle));
                            }
                            else if (intSelectedEmailType == 24) // Outlok
                            {
                                MessageBox.Show(Strings.strOutlookImapprompt, strMessageBoxTitle, btnWarning, MessageBoxIcon.Exclamation);
                                Process.Start(Strings.strOutlookImaphelp);
                            }
                            else if (intSelectedEmailType == 29 // Yahoo
                                || intSelectedEmailType == 30 // AOL
                                || intSelectedEmailType == 31 || intSelectedEmailType == 32 || intSelectedEmailType == 33 || intSelectedEmailType == 34) // Others
                            {
                                DialogResult oRes = MessageBox.Show(Strings.strInvalidDestIMAPLogin, strMessageBoxTitle, btnWarning, MessageBoxIcon.Exclamation);
                            }

                            enableOnIdle();
                            return;
                        }
                    }

                }


                // Reached after any Aspose attempt succeeds, because every failure path above
                // returns first.
                OnLoadDestinationEmailCredentialsOnly();

            }
            catch (Exception)
            {
                // Exceptions that escape the inner handlers land here with a generic migration
                // error, for example one from Process.Start inside a warning branch.
                string strMsg = Strings.strMigrationError;

                MessageBoxButtons btnsOk = MessageBoxButtons.OK;
                DialogResult chouse = MessageBox.Show(strMsg, strMessageBoxTitle, btnsOk, MessageBoxIcon.Exclamation);

                enableOnIdle();
            }


        }

        /// <summary>
        /// Starts bgWorkerDoWork on a new thread and puts the form into running mode. The migrate
        /// button is relabelled with strKillMigration and the credential and server fields are
        /// locked. When called from another thread, it re-runs itself on the UI thread. Unlike the
        /// Only variant, it does not reset isAllMailMigration or blnErrorOccurred.
        /// </summary>
        private void OnLoadDestinationEmailCredentials()
        {
            try
            {
                // InvokeRequired on pnlOuter tells whether the caller is on the thread that owns
                // the form's controls. Only that thread may change them.
                if (!pnlOuter.InvokeRequired)
                {
                    btnMigrate.Enabled = true;

                    // Every call creates a new thread object, and oThreadMigration then refers to
                    // the newest one.
                    oThreadMigration = new Thread(new ThreadStart(bgWorkerDoWork));

                    if (oThreadMigration != null)
                    {
                        btnMigrate.Text = Strings.strKillMigration;

                        btnVerifyEmail.Enabled = false;
                        txtLogin.Enabled = false;
                        txtPassword.Enabled = false;
                        txtIMAPServer.Enabled = false;
                        txtIMAPPort.Enabled = false;
                    }

                    // The fields are locked before Start, so the user cannot edit credentials
                    // while the worker runs.
                    oThreadMigration.Start();
                }
                else
                {
                    // Invoke blocks until the method has run on the UI thread. Because the method
                    // returns nothing, objResult is null.
                    dOnLoadDestinationEmailCredentials graph = new dOnLoadDestinationEmailCredentials(OnLoadDestinationEmailCredentials);
                    object objResult = Invoke(graph);
                }
            }
            catch (Exception)
            {
                // On failure, the form is returned to idle without showing an error.
                enableOnIdle();
            }
        }

        /// <summary>
        /// Same as OnLoadDestinationEmailCredentials apart from resetting the two state flags. This
        /// is the variant that GmailOption calls on success.
        /// </summary>
        private void OnLoadDestinationEmailCredentialsOnly()
        {
            try
            {
                if (!pnlOuter.InvokeRequired)
                {
                    btnMigrate.Enabled = true;
                    // Each migration starts unstopped and with no failed items.
                    isAllMailMigration = blnErrorOccurred = false;

                    // Created only after the flags are reset, so the worker never starts with
                    // values left over from a previous run.
                    oThreadMigration = new Thread(new ThreadStart(bgWorkerDoWork));

                    if (oThreadMigration != null)
                    {
                        btnMigrate.Text = Strings.strKillMigration;

                        btnVerifyEmail.Enabled = false;
                        txtLogin.Enabled = false;
                        txtPassword.Enabled = false;
                        txtIMAPServer.Enabled = false;
                        txtIMAPPort.Enabled = false;
                    }

                    // The thread starts only after the UI has been switched to running mode.
                    oThreadMigration.Start();
                }
                else
                {
                    // Marshals the call to the UI thread and waits for it. The re-entered call
                    // then takes the branch above.
                    dOnLoadDestinationEmailCredentialsOnly graph = new dOnLoadDestinationEmailCredentialsOnly(OnLoadDestinationEmailCredentialsOnly);
                    this.Invoke(graph);
                }
            }
            catch (Exception)
            {
                // On failure, the form is returned to idle without showing an error, and the
                // worker may not have started.
                enableOnIdle();
            }
        }
    }
}
