/*
 * Rebuilds the Outlook data tree view when the button is clicked, after first emptying a Temp
 * folder under strOutLookFilesPath. When redobtn_clk is false, it can check for Outlook processes
 * and stop certain services, then add a machine node and a source-directory node and fill stores
 * under them asynchronously. Otherwise it walks the files chosen in openFileDialog1: PST files are
 * opened through ConnectionProvider and ConnectDB and their top-level containers drilled into,
 * while other files become leaf nodes. Every node is added by invoking Add1 on the tree view's
 * thread, and this.newNode is then read as the parent for the next add, so each Invoke must finish
 * before newNode is read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Isam.Esent.Interop;


namespace PSTConverterWizard
{
    
    
    public partial class MainWindow : System.Windows.Forms.Form
    {
        
        /// <summary>
        /// Signature matching Add1, so it can be marshalled through treeViewOutlookData.Invoke with
        /// a parent node (null for a top-level node), a label and two image indices.
        /// </summary>
        public delegate void Add(System.Windows.Forms.TreeNode treeNodes, string strSource, int iImage, int yImage);
        
        public delegate void _FillTree();
        
        /// <summary>
        /// Same parameter shape as FillChildDrill, which is called below with a parent node, a
        /// parent container id of -2 and an account id.
        /// </summary>
        private delegate void BackupStructureCallback(System.Windows.Forms.TreeNode hRoot, int iParentContainerID, int iAccountID);
        
        private delegate void RefreshCallback();
        
        private delegate void SetTotalCallback(int Total);
        
        private delegate void ResetCallback();
        
        private delegate void StartCallback();
        
        private delegate void ShowMessageCallback(string strMessage, bool blShow);
        
        private delegate void SetProgressTotalCallback(int Total);
        
        private delegate void ShowScreenCallback(int iScreenNo);
        
        private delegate void FinishCallback();
        
        private delegate void SetMaximumCallback(int Total);
        
        private delegate void SetPathCallback(string strPath);
        
        private delegate void EnableCallback();
        
        private delegate void DisableCallback();
        
        private delegate void AddFolderNodeCallback(System.Windows.Forms.TreeNode treeNodes, string strFolderName);
        
        private delegate void ShowControlCallback(bool blShow);
        
        /// <summary>
        /// Being async void, this handler returns to the message loop at each await; the outer
        /// catch turns any exception that escapes the inner handlers into a message box.
        /// </summary>
        private async void Button_Click1(object sender, System.EventArgs e)
        {
            string strSource = this.strOutLookFilesPath;
            strSource += "\\Temp";
            try
            {
                // An existing Temp folder is deleted recursively and recreated so each run starts
                // empty; any failure here is swallowed and loading still goes on.
                if ((!System.IO.Directory.Exists(strSource)))
                {
                    System.IO.Directory.CreateDirectory(strSource);
                }
                else
                {
                    System.IO.Directory.Delete(strSource, true);
                    System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(strSource);
                }
            }
            catch
            {
            }
            try
            {
                // Cleared at the start of every load, in both branches.
                this.SelectedFolders.Clear();
                // False takes the directory-scan path driven by txtExchFolder; true rebuilds the
                // tree from the files already chosen in openFileDialog1.
                if (!this.redobtn_clk)
                {
                    bool blOutlook = false;
                    // The Outlook-process and service checks run only when chk_MIMEAsCopy is
                    // checked.
                    if (this.chk_MIMEAsCopy.Checked)
                    {
                        try
                        {
                            Process[] pList = Process.GetProcesses();
                            for (int i = 0; (i < pList.Length); i = (i + 1))
                            {
                                Process p = pList[i];
                                // The name is lowercased and matched with Contains, so any process
                                // whose name includes "outlook" counts, and each one gets its own
                                // prompt.
                                string strProcessName = p.ProcessName.ToLower();
                                if (strProcessName.Contains("outlook"))
                                {
                                    blOutlook = true;
                                    string strMessage = "Outlook is running. Would you like to kill the process to complete the migration?";
                                    System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.YesNo;
                                    System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(strMessage, this.CaptionName, buttons, System.Windows.Forms.MessageBoxIcon.Question);
                                    // Yes kills that process and resets blOutlook; if every match
                                    // is killed, the service stage below still runs.
                                    if ((result == System.Windows.Forms.DialogResult.Yes))
                                    {
                                        blOutlook = false;
                                        p.Kill();
                                    }
                                    else
                                    {
                                        // No adds only the two root nodes, clears the collections,
                                        // refreshes check states and returns from the whole
                                        // handler, so no stores are filled.
                                        try
                                        {
                                            this.treeViewOutlookData.Invoke(new Add(this.Add1), new object[] {
                                                        null,
                                                        System.Environment.MachineName,
                                                        21,
                                                        21});
                                            // this.newNode is read only after the Invoke has
                                            // returned, so the value passed as the parent is the
                                            // one current after the machine node was added.
                                            System.Windows.Forms.TreeNode hRoot = this.newNode;
                                            this.treeViewOutlookData.Invoke(new Add(this.Add1), new object[] {
                                                        hRoot,
                                                        this.strSourceDirectory,
                                                        0,
                                                        0});
                                            hRoot = this.newNode;
                                            this.PSTFiles.Clear();
                                            this.StoreContainers.Clear();
                                            this.StoreDBContainerArray.Clear();
                                            this.CheckUnCheck();
                                            return;
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    strMessage = null;
                                }
                            }
                            pList = null;
                        }
                        catch
                        {
                        }
                        // Services are examined only if no Outlook process was left running.
                        if (!blOutlook)
                        {
                            try
                            {
                                ServiceController[] scServices;
                                scServices = ServiceController.GetServices();
                                System.Management.ManagementObject wmiService = new System.Management.ManagementObject();
                                System.Console.WriteLine("Service found.");
                                foreach (ServiceController scTemp in scServices)
                                {
                                    try
                                    {
                                        // Only running services are looked up in WMI; a failure on
                                        // one service is caught and the loop moves on to the next.
                                        if (scTemp.Status == ServiceControllerStatus.Running)
                                        {
                                            Console.WriteLine();
                                            Console.WriteLine("Service Name: {0}", scTemp.ServiceName);
                                            Console.WriteLine("Service Display Name: {0}", scTemp.DisplayName);
                                            try
                                            {
                                                // Win32_Service is queried by service name and Get
                                                // loads its properties; if PathName is missing,
                                                // ToString throws and the inner catch skips that
                                                // service.
                                                wmiService = new System.Management.ManagementObject(@"Win32_Service.Name='" + scTemp.ServiceName + "'");
                                                wmiService.Get();
                                                string strPath = wmiService["PathName"].ToString();
                                                // A service is stopped when its executable path
                                                // contains a listed file name or its name starts
                                                // with a listed prefix (IndexOf returning 0). These
                                                // string.IndexOf calls are case-sensitive, so a name
                                                // with different casing does not match the prefix
                                                // test.
                                                if ((strPath.IndexOf("SyncIntegrationManager.exe") != -1 || scTemp.ServiceName.IndexOf("syncintegrationmanager") == 0))
                                                {
                                                    this.stopService(scTemp.ServiceName);
                                                }
                                                else if ((strPath.IndexOf("SyncIntegrationMgr.exe") != -1 || scTemp.ServiceName.IndexOf("syncintegrationMgr") == 0))
                                                {
                                                    this.stopService(scTemp.ServiceName);
                                                }
                                                else if ((strPath.IndexOf("vmware-converter-a.exe") != -1 || scTemp.ServiceName.IndexOf("AsnIspSrvc_") == 0))
                                                {
                                                    this.stopService(scTemp.ServiceName);
                                                }
                                                Console.WriteLine("Path of Service: {0}", wmiService["PathName"]);
                                                strPath = null;
                                            }
                                            catch (System.Exception ex)
                                            {
                                                // The exception is kept in a local and then dropped,
                                                // so the loop goes on with the next service.
                                                System.Exception createdStopException = ex;
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                scServices = null;
                                wmiService = null;
                            }
                            catch
                            {
                            }
                        }
                    }
                    // Machine node first (images 21/21), then the source-directory node (images
                    // 0/0) under it; the latter becomes the parent for the store fill.
                    this.treeViewOutlookData.Invoke(new Add(this.Add1), new object[] {
                                null,
                                System.Environment.MachineName,
                                21,
                                21});
                    System.Windows.Forms.TreeNode hRootNode = this.newNode;
                    this.treeViewOutlookData.Invoke(new Add(this.Add1), new object[] {
                                hRootNode,
                                this.strSourceDirectory,
                                0,
                                0});
                    hRootNode = this.newNode;
                    this.PSTFiles.Clear();
                    this.StoreContainers.Clear();
                    this.StoreDBContainerArray.Clear();
                    // CheckUnCheck runs only after the asynchronous fill has completed.
                    int iRes = await this.FillStoreNamesAsync(this.txtExchFolder.Text, hRootNode);
                    this.CheckUnCheck();
                    hRootNode = null;
                }
                else
                {
                    string strPath = string.Empty;
                    string[] files = this.openFileDialog1.FileNames;
                    int iFileCount = files.Length;
                    // An empty selection skips the whole branch, including the FileName reset
                    // below.
                    if (files.Length != 0)
                    {
                        string strShortFileName = string.Empty;
                        // The folder of the first selected file is used for the directory node,
                        // e.g. "C:\data\a.pst" gives strSourceDirectory "C:\data". Every selected
                        // file is placed under that one node.
                        int DirFilePos = files[0].ToString().LastIndexOf('\\');
                        if ((DirFilePos != -1))
                        {
                            strShortFileName = files[0].ToString().Substring(0, DirFilePos + 1);
                            this.strSourceDirectory = files[0].ToString().Substring(0, DirFilePos);
                            this.treeViewOutlookData.Invoke(new Add(this.Add1), new object[] {
                                        null,
                                        System.Environment.MachineName,
                                        21,
                                        21});
                            System.Windows.Forms.TreeNode hRoot = this.newNode;
                            this.treeViewOutlookData.Invoke(new Add(this.Add1), new object[] {
                                        hRoot,
                                        this.strSourceDirectory,
                                        0,
                                        0});
                            hRoot = this.newNode;
                            for (int i = 0; (i < iFileCount); i = (i + 1))
                            {
                                string strExt;
                                // Each file has its own try, so an error on one file moves on to
                                // the next; only failures while opening a PST end the whole
                                // handler.
                                try
                                {
                                    strPath = files[i];
                                    string strFileName = string.Empty;
                                    // The file name is the text after the last backslash; with no
                                    // backslash strFileName stays empty and the .jnls check below
                                    // is skipped.
                                    int DirFPos = strPath.ToString().LastIndexOf('\\');
                                    if ((DirFPos != -1))
                                    {
                                        strFileName = strPath.ToString().Substring(DirFPos + 1);
                                    }
                                    // Needs more than five characters, so "mail.jnls" becomes
                                    // "mail" but ".jnls" alone is kept; Replace removes every
                                    // ".jnls" in the name, not only the suffix.
                                    if ((strFileName.Length > 5))
                                    {
                                        strExt = strFileName.Substring((strFileName.Length - 5), 5);
                                        if ((strExt == ".jnls"))
                                            strFileName = strFileName.Replace(".jnls", "");
                                        strExt = null;
                                    }
                                    // The extension test lowercases the full path, so ".PST" also
                                    // matches.
                                    if (strPath.ToLower().EndsWith(".pst"))
                                    {
                                        // Cleared for every PST, so the container loop below sees
                                        // only state from this file's ConnectDB call.
                                        this.PSTFiles.Clear();
                                        this.StoreContainers.Clear();
                                        this.StoreDBContainerArray.Clear();
                                        System.IO.StreamWriter risWriter = null;
                                        string safePath = string.Empty;
                                        List<string> databaseNames = new List<string>();
                                        databaseNames.Add("PST Database");
                                        try
                                        {
                                            safePath = strPath;
                                            bool readOnly = false;
                                            // Any open failure shows a message and returns from
                                            // the handler, leaving any remaining selected files
                                            // unprocessed.
                                            await this.ConnectionProvider.OpenDatabaseAsync(safePath, readOnly);
                                        }
                                        catch (EsentDatabaseDirtyShutdownException)
                                        {
                                            System.Windows.Forms.MessageBox.Show("error: database has been shut down dirty and needs recovery");
                                            return;
                                        }
                                        catch (System.Exception ex)
                                        {
                                            System.Windows.Forms.MessageBox.Show("error: " + ex.Message);
                                            return;
                                        }
                                        if ((this.ConnectionProvider != null))
                                        {
                                            // ReportProgresses and Flag are set before ConnectDB
                                            // is called with this file's path, and the container
                                            // loop reads StoreDBContainerArray only after
                                            // ConnectDB returns.
                                            this.ReportProgresses = true;
                                            safePath = strPath;
                                            this.Flag = 1;
                                            this.ConnectDB(safePath, ref risWriter, "", false, safePath, -1, -1, false, "");
                                            foreach (StoreDBContainersTable dbContainer3 in this.StoreDBContainerArray)
                                            {
                                                string szLabel = dbContainer3.szLabel;
                                                // Any NUL characters are removed from the label
                                                // before it is compared with the file name.
                                                char szPathDelimitor = '\0';
                                                szLabel = szLabel?.Replace(szPathDelimitor.ToString(), "");
                                                // Only containers with parent id -2 and a non-null
                                                // label are drilled into, and a container whose
                                                // cleaned label equals the file name (after .jnls
                                                // removal) is skipped.
                                                if (dbContainer3.iParentContainerID == -2 && dbContainer3.szLabel != null && szLabel != strFileName)
                                                {
                                                    this.FillChildDrill(hRoot, -2, dbContainer3.iAccountID);
                                                }
                                            }
                                        }
                                        risWriter = null;
                                        safePath = null;
                                        databaseNames = null;
                                    }
                                    else
                                    {
                                        // A non-PST file becomes a single leaf under the directory
                                        // node with images 19/20, and no database is opened for
                                        // it.
                                        this.treeViewOutlookData.Invoke(new Add(this.Add1), new object[] {
                                                    hRoot,
                                                    strFileName,
                                                    19,
                                                    20});
                                        System.Windows.Forms.TreeNode firstPST = this.newNode;
                                        firstPST = null;
                                    }
                                    strFileName = null;
                                }
                                catch
                                {
                                }
                            }
                            hRoot = null;
                        }
                        // Runs whenever files were chosen, even if the first path had no
                        // backslash; strPstFilePath is always taken from the first file, PST or
                        // not.
                        this.openFileDialog1.FileName = files[0];
                        this.strPstFilePath = this.openFileDialog1.FileName;
                        this.CheckUnCheck();
                        strShortFileName = null;
                    }
                    strPath = null;
                    files = null;
                }
            }
            catch (System.Exception ex)
            {
                // Catches whatever escapes the inner handlers in either branch and shows its
                // message.
                System.Exception loadException = ex;
                System.Windows.Forms.MessageBox.Show("error: " + loadException.Message);
            }
        }
    }
}
