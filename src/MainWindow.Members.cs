/*
 * Shared state and small helpers of the main form. Constants give the title, the log file name and
 * the end-of-job messages, and fields hold options, paths, client objects and the lists a
 * migration works through. Checking file nodes in the source tree keeps srcMboxFiles and
 * srchItemDB in step, index for index. The log writer opens on the first write and stays open
 * until CloseScanFile. The progress and status helpers can be called from the migration thread and
 * pass themselves to the UI thread through Invoke before they touch any control.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        internal const string MAIN_APP_TITLE = "PST Converter Wizard";
        /// <summary>
        /// WriteLogMessage joins this to strLogFolderPath; MigAppDB.CompletedJobLogFileName returns
        /// the same name.
        /// </summary>
        internal const string LOG_FILE_NAME = "MigrationLogFile.Log";

        private const string MSG_END_ITEMS = "Migration completed. ";
        private const string MSG_ALL_MAIL_ITEMS = "Migration was stopped by the user. ";
        private const string MSG_WANT_TOVIEWDETAILEDLOGINFO = "Some items could not be migrated. Please see the log file for details.";
        private const string MSWINMAIL_DAT_MSG = "Windows Mail messages were appended to the existing mailboxes. ";
        private const string EML_FORMAT_MSG = "EML messages were appended to the existing mailboxes. ";
        private const string MSWINMAILOE_DBX_MSG = "Outlook Express messages were appended to the existing mailboxes. ";
        private const string OUTLOOK_TYPEPST_MSG = "Outlook PST messages were appended to the existing mailboxes. ";
        private const string OUTLOOK_TYPEOST_MSG = "Outlook OST messages were appended to the existing mailboxes. ";
        private const string LOTNOTESTYPENSF_MSG = "Lotus Notes messages were appended to the existing mailboxes. ";
        private const string WINMAIL_NONEMPTYFOLDERS_MSG = "Windows Mail folders were migrated to the IMAP folder ";
        private const string EML_NONEMPTYEFOLDERS_MSG = "EML folders were migrated to the IMAP folder ";
        private const string WINMAILOE_NONEMPTYFOLDERS_MSG = "Outlook Express folders were migrated to the IMAP folder ";
        private const string OUTLOOK_NONEMPTYFOLDERS_MSG = "Outlook folders were migrated to the IMAP folder ";
        private const string LOTNOTES_NONEMPTYFOLDERSNSF_MSG = "Lotus Notes folders were migrated to the IMAP folder ";
        private const string LOG_WINMAIL_FOLDER_MSG = "Windows Mail folders migrated to: ";
        private const string LOG_EML_FOLDER_MSG = "EML folders migrated to: ";
        private const string LOG_WINMAILOE_FOLDER_MSG = "Outlook Express folders migrated to: ";
        private const string LOG_OUTLOOKPST_FOLDER_MSG = "Outlook PST folders migrated to: ";
        private const string LOG_OUTLOOKOST_FOLDER_MSG = "Outlook OST folders migrated to: ";
        private const string LOG_LOTNOTES_FOLDER_MSG = "Lotus Notes folders migrated to: ";
        private const string LOG_MIGRATION_STOPPED_MSG = "Migration was stopped by the user.";
        private const string LOG_MIGRATION_FINISHED_MSG = "Migration finished.";
        // The code gives no address for these help pages.
        private const string HELP_WINMAIL_CREATEFOLDER_LINK = "";
        private const string HELP_WINMAILOE_CREATEFOLDER_LINK = "";

        /// <summary>
        /// All eight fields hold the same title and, being readonly, cannot change after
        /// construction.
        /// </summary>
        private readonly string strMessageBoxTitle = MAIN_APP_TITLE, strMessageBoxCaption = MAIN_APP_TITLE, strMessageBoxString = MAIN_APP_TITLE,
            StrBoxHeaderText = MAIN_APP_TITLE, strTitle = MAIN_APP_TITLE, sCaption = MAIN_APP_TITLE, strAppTitle = MAIN_APP_TITLE, CaptionName = MAIN_APP_TITLE;

        // Stop requests and options that nothing in this window sets: the jobs read them as false.
        private bool bCancelling, bCompress, bEnableChkBox, bFullHierarchy, bISLiveMode, bISMboxMode, bIsHookExists, bItemChecked,
            bSingleMailboxPerFolder, bTotalMessages, blnDistributeMessage, blnScanFlagV, chkDirFiles, gbAddSrcPathToDest,
            isDebugLogEnabled, isEmptyMailFolders, isIMAPSrcRoot, isPDF, mbCancelConversion, c58c7262287f9a62dd1f0ff84024738c8, c4285b9aac1c69471062fe0f52454b8bf;
        private bool blnErrorOccurred, bolFailedAppendAdded, isAllMailMigration, isMakeFolder, mbISStoreConverted, ReportProgresses;
        /// <summary>
        /// btnFiles_Click sets this just before Button_Click1 runs, and every change to the source
        /// folder text, including one made by code, clears it.
        /// </summary>
        private bool redobtn_clk;

        private int importType, miMapiFormStore, nSaveType, Flag, intLocalPort, intMigrationMethod;
        private int intSelectedEmailType;

        /// <summary>
        /// Only strSourceDirectory starts as an empty string; the other strings here stay null
        /// until code assigns them.
        /// </summary>
        private string strSourceDirectory = string.Empty, remotePath, cmnSubDestFolder, strFilterProfile, strFolderName, strNSFFile, strPSTMailBoxName,
            strSelectedFileSubFolder, strSubFolder, strToNSFSubDirectory, strConvertStatusFile, strCurrentMboxFileName, strMboxDestinationFile,
            strExportRootPath, strPstFilePath, c2de112759e638f7a73d8aba11c56d3ca, strDestIMAPAddress, strDestEmailAddress, strDestEmailPassword;

        /// <summary>
        /// Trimming the trailing separator lets the paths below add exactly one backslash: a base
        /// of C:\App\ gives a log folder of C:\App\Logs. Being static, it is set before the
        /// instance fields that read it.
        /// </summary>
        private static readonly string ProgramFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        private readonly string strOutLookFilesPath = ProgramFolder;
        private readonly string strExeStartPath = ProgramFolder + "\\";
        private readonly string strLogFolderPath = ProgramFolder + "\\Logs";
        /// <summary>
        /// Recomputed on each read from the current output folder text, so the archive sits beside
        /// that folder: D:\Out gives D:\Out.tar.gz.
        /// </summary>
        private string strTarGzFilePath => txtOutputFolder.Text + ".tar.gz";

        /// <summary>
        /// Parallel to srchItemDB: entry i here is the full path of the checked node at index i
        /// there, and treeViewOutlookData_AfterCheck adds and removes both together.
        /// </summary>
        internal readonly List<string> srcMboxFiles = new List<string>();
        internal readonly List<TreeNode> srchItemDB = new List<TreeNode>();
        private readonly List<string> PSTFiles = new List<string>(), StoreContainers = new List<string>(), SelectedFolders = new List<string>(),
            c733650bc4bceff9d4b07eb6cc3d4ca52 = new List<string>(), cd674cfaeac034b784d23c39f28c746e3 = new List<string>(),
            c3f4049579f2e9d975aed43bee96632f5 = new List<string>(), lstCreatedIMAPFolders = new List<string>();
        private readonly List<int> cc39607eddc233c337a1968465b759b5a = new List<int>();
        private readonly List<FolderInfoClass> c0428ec53b7ca67e6e8ce661e3b711fc1 = new List<FolderInfoClass>();
        private readonly LinkedList<StoreDBContainersTable> StoreDBContainerArray = new LinkedList<StoreDBContainersTable>();
        private readonly EseView.EseDatabase ConnectionProvider = new EseView.EseDatabase();
        private readonly MigAppDB objMigAppDB = new MigAppDB();
        private TreeNode newNode;
        private Thread oThreadMigration;
        /// <summary>
        /// Null while no log is open; WriteLogMessage opens it, and CloseScanFile closes it and
        /// sets it back to null.
        /// </summary>
        private StreamWriter swLogFile;
        /// <summary>
        /// ReadFolderStructure casts this to an mbox writer; when it is null in mode 12, that
        /// method makes and disposes a writer of its own.
        /// </summary>
        private object ObjStatusMbox;
        private Chilkat.Imap ceImapClient;
        private Aspose.Email.Clients.Imap.ImapClient ceMailClient;
        private MailBee.ImapMail.Imap mailBeeImapClient;
        private Domino.NotesSessionClass sNotesSession;
        private Domino.NotesDatabase ndBlankNsfDB, ndIdxReplDB;
        private SautinSoft.UseOffice objWord, uSp;
        private SautinSoft.PdfVision pdfVision;

        private delegate void dOnLoadDestinationEmailCredentials();
        private delegate void dOnLoadDestinationEmailCredentialsOnly();

        public MainWindow()
        {
            // Creates the controls that every handler below reads, so nothing may touch the tree
            // or the text boxes before this runs.
            InitializeComponent();
        }

        // Adds a node keyed and labelled strSource under treeNodes, or at the root when it is null; the loaders read
        // it back from newNode.
        private void Add1(TreeNode treeNodes, string strSource, int iImage, int yImage)
        {
            // iImage sets the node's image index and yImage the one shown while the node is
            // selected.
            newNode = (treeNodes == null ? treeViewOutlookData.Nodes : treeNodes.Nodes).Add(strSource, strSource, iImage, yImage);
        }

        /// <summary>
        /// Each change of Checked raises AfterCheck, so checking all nodes lists every file node in
        /// srcMboxFiles, and UnmarkAllCheckBox empties both lists the same way.
        /// </summary>
        private void CheckUnCheck() => SetChecked(treeViewOutlookData.Nodes, true);

        private void UnmarkAllCheckBox() => SetChecked(treeViewOutlookData.Nodes, false);

        private void SetChecked(TreeNodeCollection nodes, bool blChecked)
        {
            // Depth first: each node is set before its children, at every level.
            foreach (TreeNode node in nodes)
            {
                node.Checked = blChecked;
                SetChecked(node.Nodes, blChecked);
            }
        }

        // Keeps srcMboxFiles and srchItemDB in step with the checked file nodes (image 19). A file's path is the
        // source folder joined with the labels below the source node.
        private void treeViewOutlookData_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Folder and store nodes are skipped, so checking a folder neither lists nor checks
            // the files under it here.
            if (e.Node.ImageIndex != 19)
                return;
            // The node's position here is also its path's position in srcMboxFiles.
            int iIndex = srchItemDB.IndexOf(e.Node);
            // Adding only when absent keeps a node from being listed twice if the event fires
            // again in the same state.
            if (e.Node.Checked && iIndex == -1)
            {
                string strPath = e.Node.Text;
                // Walks up while the ancestor's level is above 1, so the level-0 and level-1 nodes
                // are left out: for a.mbox under Sub at level 2, strPath becomes Sub\a.mbox, which
                // is stored after the source folder and a backslash. The node needs a parent, as
                // the loop starts from it.
                for (TreeNode node = e.Node.Parent; node.Level > 1; node = node.Parent)
                    strPath = node.Text + "\\" + strPath;
                srcMboxFiles.Add(strSourceDirectory + "\\" + strPath);
                srchItemDB.Add(e.Node);
            }
            else if (!e.Node.Checked && iIndex != -1)
            {
                // Removing at the same index from both lists keeps them aligned.
                srcMboxFiles.RemoveAt(iIndex);
                srchItemDB.RemoveAt(iIndex);
            }
        }

        private void txtExchFolder_TextChanged(object sender, EventArgs e)
        {
            strSourceDirectory = txtExchFolder.Text;
            redobtn_clk = false;
        }

        private void btnFiles_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                redobtn_clk = true;
                Button_Click1(sender, e);
            }
        }

        private void cmbEmailType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Maps the list position to a type code, so position 2 gives 28. The combo needs a
            // selection among at most six items, since position -1 or 6 lies outside the table.
            intSelectedEmailType = new[] { 22, 24, 28, 29, 30, 31 }[cmbEmailType.SelectedIndex];
        }

        private async Task<int> FillStoreNamesAsync(string strFolder, TreeNode hItemParent)
        {
            // The drill step runs to the end first; only then is LoadStore awaited, and its count
            // is the result.
            DrillNodeForMultipleStoreFiles(strFolder, hItemParent);
            return await LoadStore(strFolder, hItemParent);
        }

        // Adds each folder below strStoreFolder that holds .msg files under tnStore, by its slash-separated path.
        private Task<int> LoadMsgStore(string strStoreFolder, TreeNode tnStore)
        {
            // Searches every level below the store folder but not the folder itself, so .msg files
            // lying directly in it add no node.
            foreach (string strFolder in Directory.GetDirectories(strStoreFolder, "*", SearchOption.AllDirectories))
            {
                // The test ignores case, so .MSG also counts. Cutting length+1 characters drops
                // the store path and its separator, so C:\S\A\B under C:\S gives A/B;
                // strStoreFolder must not end in a backslash.
                if (Directory.GetFiles(strFolder).Any(strFile => strFile.ToLower().EndsWith(".msg")))
                    CommonFillTreeDrill(strFolder.Substring(strStoreFolder.Length + 1).Replace('\\', '/'), tnStore);
            }
            // All the work is done before this point; the task is already complete when returned.
            return Task.FromResult(1);
        }

        // Runs the migration on the migration thread and waits for it to end.
        private void bgWorkerDoWork() => StartMigrate().Wait();

        // Appends a line to the one log, opening it when none is open; the jobs hand the log to notepad.exe or
        // explorer.exe while it is open, so others may read and write it meanwhile.
        private void WriteLogMessage(string strLine)
        {
            if (swLogFile == null)
            {
                Directory.CreateDirectory(strLogFolderPath);
                // Append mode creates the file or adds to its end, so the lines of earlier runs
                // are kept; AutoFlush puts each line on disk at once.
                swLogFile = new StreamWriter(new FileStream(strLogFolderPath + "\\" + LOG_FILE_NAME, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
            }
            swLogFile.WriteLine(strLine);
        }

        private void CloseScanFile()
        {
            // The null check lets this run when no log is open; resetting the field makes the next
            // write reopen the file in append mode.
            swLogFile?.Close();
            swLogFile = null;
        }

        private void WriteConvertStatus(string strLine)
        {
            // The folder is everything before the last backslash, so C:\Out\status.txt gives
            // C:\Out; the path must hold a backslash.
            Directory.CreateDirectory(strConvertStatusFile.Substring(0, strConvertStatusFile.LastIndexOf('\\')));
            File.AppendAllText(strConvertStatusFile, strLine + Environment.NewLine);
        }

        private void MergeLogFiles(string strFolder, string strCombinedFile)
        {
            // Reads only the files directly in the LogFiles folder, in no guaranteed order, and
            // adds each file's text with no separator; ReadFolderStructure's mode 23 writes one
            // log per source there.
            foreach (string strLogFile in Directory.GetFiles(strFolder + "\\LogFiles"))
                File.AppendAllText(strCombinedFile, File.ReadAllText(strLogFile));
        }

        private void FMove(string strSource, string strDestination) => Directory.Move(strSource, strDestination);

        private void CreateIMAPFolderList(string strFolder) => lstCreatedIMAPFolders.Add(strFolder);

        // The viewer started after an extraction reads the extracted output's location from this file.
        private void CreateUserConfigFile() => File.WriteAllText(strExeStartPath + "user.config", txtInput.Text);

        private void ClearFields() => txtDestFile.Text = string.Empty;

        // A negative value marks a step of unknown length: the bar runs as a marquee until the job resets it.
        private void UpdateProgressBar(int iValue)
        {
            // From another thread, the call is sent to the UI thread and this thread waits for it
            // to finish.
            if (progressBar.InvokeRequired)
            {
                progressBar.Invoke(new SetProgressTotalCallback(UpdateProgressBar), iValue);
                return;
            }
            // A negative value picks the marquee; the value is clamped between 0 and Maximum, so
            // -1 stores 0, and 150 with a maximum of 100 stores 100.
            progressBar.Style = iValue < 0 ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks;
            progressBar.Value = Math.Max(0, Math.Min(iValue, progressBar.Maximum));
        }

        private void SetTotalSize(int Total)
        {
            // A negative total is passed on as a marquee request and leaves Maximum unchanged.
            if (progressBar.InvokeRequired)
                progressBar.Invoke(new SetTotalCallback(SetTotalSize), Total);
            else if (Total < 0)
                UpdateProgressBar(Total);
            else
                progressBar.Maximum = Total;
        }

        private void ShowLogicalProgress(string strMessage, bool blShow)
        {
            if (lblStatus.InvokeRequired)
                lblStatus.Invoke(new ShowMessageCallback(ShowLogicalProgress), strMessage, blShow);
            else
                lblStatus.Text = blShow ? strMessage : string.Empty;
        }

        // -1 comes before the zipping and -2 after it.
        private void USBLogProgressChanged(int iState)
        {
            // Any value other than -1, such as -2, hides the text and puts the bar back to 0 in
            // block style.
            ShowLogicalProgress("Zipping the images", iState == -1);
            UpdateProgressBar(iState == -1 ? -1 : 0);
        }

        // -1: compressing the output folder, -2: deleting, -3: moving.
        private void SetFileOperationState(int iState)
        {
            // Any value other than -1 or -2 shows the moving text, and every state runs the bar as
            // a marquee.
            ShowLogicalProgress(iState == -1 ? "Compressing the output folder" : iState == -2 ? "Deleting the work files" : "Moving the exported files", true);
            UpdateProgressBar(-1);
        }

        private void ResetControls()
        {
            UpdateProgressBar(0);
            ShowLogicalProgress(string.Empty, false);
        }

        private void ResetControlsToDefault() => ResetControls();

        private void cAutoDownloaded_Close() => ResetControls();

        // Gives back what OnLoadDestinationEmailCredentialsOnly took while a migration runs.
        private void enableOnIdle()
        {
            if (pnlOuter.InvokeRequired)
            {
                pnlOuter.Invoke(new EnableCallback(enableOnIdle));
                return;
            }
            // Turns on the verify button and the login, password, server and port boxes, then
            // clears the progress display.
            btnVerifyEmail.Enabled = txtLogin.Enabled = txtPassword.Enabled = txtIMAPServer.Enabled = txtIMAPPort.Enabled = true;
            ResetControls();
        }

        private void ResoreAfterMigration()
        {
            if (pnlOuter.InvokeRequired)
            {
                pnlOuter.Invoke(new ResetCallback(ResoreAfterMigration));
                return;
            }
            // This runs on the UI thread by now, so enableOnIdle acts directly; the button label
            // goes back to Migrate afterwards.
            enableOnIdle();
            btnMigrate.Text = "Migrate";
        }

        // Shows a message box owned by a top-most form, so that it stays in front.
        private static class TopMostMessageBox
        {
            internal static DialogResult Show(string text, string caption) => Show(text, caption, MessageBoxButtons.OK);

            internal static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
            {
                // The owner form is never shown; using disposes it once the box closes, and the
                // box's answer is returned.
                using (Form owner = new Form { TopMost = true })
                    return MessageBox.Show(owner, text, caption, buttons);
            }
        }
    }
}
