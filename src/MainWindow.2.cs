/*
 * Builds the tree of Outlook data in treeViewOutlookData from three sources. The first is a scan
 * of the file system for .pst, .ost and .ldb files. The second is slash-separated folder paths.
 * The third is store container rows that ConnectDB reads through ConnectionProvider into
 * StoreDBContainerArray and that FillChildDrill then arranges by parent and account ids. Every
 * node these methods add goes through treeViewOutlookData.Invoke with Add1, and the new node is
 * then read from newNode, so that field links each addition to the next level of the walk. AddNode
 * instead adds nodes for Aspose PST folders straight to a TreeNodeCollection, and stopService
 * stops a Windows service. Most read and UI errors are swallowed, and the flag
 * c58c7262287f9a62dd1f0ff84024738c8 cuts the loops short.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
using EseView;
namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Adds a node under hItemParent for each .pst, .ost or .ldb file directly in
        /// strFolderPath. It then adds a node for each subfolder that has such a file somewhere
        /// below it and recurses into that subfolder, so the tree follows the folder layout.
        /// Control.Invoke runs Add1 on the control's thread and returns only when it is done, which
        /// is why newNode can be read right after it. Any exception not handled inside ends the
        /// walk of this folder quietly through the outer catch.
        /// </summary>
        private void DrillNodeForMultipleStoreFiles(string strFolderPath, TreeNode hItemParent)
        {
            try
            {
                bool blIsMailStore = false;
                if (strFolderPath.LastIndexOf('\\') != -1)
                {
                    int iPos = strSourceDirectory.LastIndexOf('\\');
                    string strDirName = strFolderPath;
                    strDirName = strDirName.Remove(0, iPos);
                    if (String.Compare(strDirName, Translate.Instance.Key("strMailBox"), true) == 0)
                    {
                        blIsMailStore = true;
                    }
                }
                string strPath = c2de112759e638f7a73d8aba11c56d3ca + Translate.Instance.Key("strFile");
                string strRowCategory = String.Empty;
                // Only the top level is listed here; files in subfolders are reached through the
                // recursion below. Extensions are compared after ToLower, so "Mail.PST" counts as
                // well.
                string[] fileEntries = Directory.GetFiles(strFolderPath, "*", SearchOption.TopDirectoryOnly);
                for (int j = 0; j < fileEntries.Length; j++)
                {
                    // Once the flag is set the loop stops, and the nodes added so far stay in the
                    // tree; the subfolder loop and the subtree search below check the same flag.
                    if (c58c7262287f9a62dd1f0ff84024738c8)
                    {
                        break;
                    }
                    {
                        strRowCategory = fileEntries[j];
                        if (strRowCategory.ToLower().EndsWith(".pst")
                            || strRowCategory.ToLower().EndsWith(".ost")
                            || strRowCategory.ToLower().EndsWith(".ldb")
                            )
                        {
                            string strFileName = string.Empty;
                            // The node text is the part of the returned path after the last
                            // backslash.
                            int pos = strRowCategory.ToString().LastIndexOf('\\');
                            if (pos != -1)
                            {
                                strFileName = strRowCategory.ToString().Substring(pos + 1);
                            }
                            // .ldb files get the pair 3, 3 in the Add1 call, while .pst and .ost
                            // files get 19, 20.
                            if (strRowCategory.ToLower().EndsWith(".ldb"))
                            {
                                treeViewOutlookData.Invoke(new Add(Add1), new object[] { hItemParent, strFileName, 3, 3 });
                            }
                            else
                            {
                                treeViewOutlookData.Invoke(new Add(Add1), new object[] { hItemParent, strFileName, 19, 20 });
                            }
                        }
                    }
                }
                strRowCategory = string.Empty;
                // Each subfolder becomes either a plain entry, when it sits right under the
                // translated mail-data folder, or a walked entry, when its subtree holds a store
                // file.
                string[] dirs = Directory.GetDirectories(strFolderPath, "*", SearchOption.TopDirectoryOnly);
                foreach (string foldercategory in dirs)
                {
                    if (c58c7262287f9a62dd1f0ff84024738c8)
                    {
                        break;
                    }
                    else
                    {
                        strRowCategory = foldercategory;
                        string strDirName = string.Empty;
                        int pos = strRowCategory.ToString().LastIndexOf('\\');
                        if (pos != -1)
                        {
                            strDirName = strRowCategory.ToString().Substring(pos + 1);
                        }
                        bool blValidFolder = true;
                        // The text kept starts nine characters past the start of the match. When
                        // that text has no further backslash and is not empty, the folder is added
                        // with the pair 6, 6 and is not walked. Deeper folders fall through to the
                        // normal subtree test.
                        if (strRowCategory.IndexOf(Translate.Instance.Key("strMailData"), 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            string szSubFolder = strRowCategory;
                            int iAt = strRowCategory.IndexOf(Translate.Instance.Key("strMailData"), 0, StringComparison.OrdinalIgnoreCase);
                            szSubFolder = szSubFolder.Substring(iAt + 9);
                            iAt = szSubFolder.IndexOf("\\", 0);
                            if (iAt == -1 && szSubFolder.Length > 0)
                            {
                                blValidFolder = false;
                                treeViewOutlookData.Invoke(new Add(Add1), new object[] { hItemParent, strDirName, 6, 6 });
                            }
                        }
                        if (blValidFolder)
                        {
                            // The search covers the whole subtree only to decide whether the
                            // folder is shown at all; a folder with no .pst, .ost or .ldb anywhere
                            // below it is left out of the tree, and so is one with a subfolder that
                            // cannot be read, while the walk goes on with its siblings.
                            string[] files;
                            try { files = Directory.GetFiles(strRowCategory, "*", SearchOption.AllDirectories); }
                            catch (UnauthorizedAccessException) { continue; }
                            if (files.Length > 0)
                            {
                                string szFilename = string.Empty;
                                bool blMatch = false;
                                // The search stops at the first match, so szFilename ends up
                                // holding that match and its extension alone picks the pair. A
                                // folder with both an .ldb and .pst files below it is therefore
                                // shown according to whichever one GetFiles returns first.
                                for (int i = 0; i < files.Length; i++)
                                {
                                    if (c58c7262287f9a62dd1f0ff84024738c8)
                                    {
                                        break;
                                    }
                                    szFilename = files[i];
                                    if (szFilename.ToLower().EndsWith(".pst")
                                      || szFilename.ToLower().EndsWith(".ost")
                                      || szFilename.ToLower().EndsWith(".ldb")
                                        )
                                    {
                                        blMatch = true;
                                        break;
                                    }
                                }
                                if (blMatch)
                                {
                                    if (szFilename.ToLower().EndsWith(".ldb"))
                                    {
                                        treeViewOutlookData.Invoke(new Add(Add1), new object[] { hItemParent, strDirName, 3, 3 });
                                    }
                                    else if (strDirName.IndexOf(Translate.Instance.Key("strLocalStore"), 0, StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        treeViewOutlookData.Invoke(new Add(Add1), new object[] { hItemParent, strDirName, 6, 6 });
                                    }
                                    else
                                    {
                                        treeViewOutlookData.Invoke(new Add(Add1), new object[] { hItemParent, strDirName, 19, 20 });
                                    }
                                    // newNode is read after Invoke has returned, and the recursion
                                    // then lists this subfolder's own files and subfolders under
                                    // the node just added.
                                    TreeNode st = newNode;
                                    DrillNodeForMultipleStoreFiles(strRowCategory, st);
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Adds a slash-separated path such as "Inbox/Work/Old" under hItemParent, one level per
        /// segment. "Inbox" is added or reused, then the call recurses with "Work/Old" under that
        /// node, and then with "Old". Each call handles just one segment: the loop either recurses
        /// and returns, or clears blContinue. A trailing slash, as in "Inbox/", stops after
        /// "Inbox".
        /// </summary>
        private void CommonFillTreeDrill(string strName, TreeNode hItemParent)
        {
            try
            {
                string strName1 = String.Empty;
                bool blContinue = true;
                while (blContinue)
                {
                    int iPos1 = strName.IndexOf('/', 0);
                    if (iPos1 != -1)
                    {
                        blContinue = true;
                        strName1 = strName.Substring(0, iPos1);
                    }
                    else
                    {
                        blContinue = false;
                        strName1 = strName;
                    }

                    string szTextName = strName1;
                    // 22 stays when no check matches. The checks run in order on the lowercased,
                    // trimmed segment and the first hit wins, so a segment that contains two of
                    // the Folder values gets the earlier one's index.
                    int iImage = 22;
                    if (szTextName.ToLower().Trim().Contains(Folder.Contacts) || szTextName.ToLower().Trim().Contains(Folder.contact) || szTextName.ToLower().Trim().Contains(Folder.កាន់តាក់) || szTextName.ToLower().Trim().Contains(Folder.inbox))
                    {
                        iImage = 3;
                    }
                    else if (szTextName.ToLower().Trim().Contains(Folder.Outbox))
                    {
                        iImage = 2;
                    }
                    else if (szTextName.ToLower().Trim().Contains(Folder.junkemail))
                    {
                        iImage = 4;
                    }
                    else if (szTextName.ToLower().Trim().Contains(Folder.sentitems))
                    {
                        iImage = 5;
                    }
                    else if (szTextName.ToLower().Trim().Contains(Folder.deleteditems))
                    {
                        iImage = 8;
                    }
                    else if (szTextName.ToLower().Trim().Contains(Folder.Ruby))
                    {
                        iImage = 17;
                    }
                    else if (szTextName.ToLower().Trim().Contains(Folder.Todo))
                    {
                        iImage = 13;
                    }
                    else if (szTextName.ToLower().Trim().Contains(Folder.OutlookSearchFolder))
                    {
                        iImage = 18;
                    }

                    TreeNode t = null;
                    // Reuse depends on ContainsKey, which looks nodes up by their Name key. A
                    // segment already present under that key is not added again, and the rest of
                    // the path continues beneath the existing node.
                    if (!hItemParent.Nodes.ContainsKey(strName1))
                    {
                        treeViewOutlookData.Invoke(new Add(Add1), new object[] { hItemParent, strName1, iImage, iImage });
                        t = newNode;
                    }
                    else
                    {
                        t = hItemParent.Nodes[strName1];
                    }
                    if (blContinue)
                    {
                        strName = strName.Remove(0, iPos1 + 1);
                        if (strName.Length > 0)
                        {
                            CommonFillTreeDrill(strName, t);
                            return;
                        }
                        else
                        {
                            blContinue = false;
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Places entries of StoreDBContainerArray under hItemParent as a tree. Each entry of
        /// account iAccountID whose iParentContainerID equals the given id becomes a child node,
        /// and the call then recurses with that entry's iContainerID to place its own children.
        /// Root entries from ConnectDB carry parent -2 and container -1, so a call with -2 adds the
        /// roots with index 22 and then looks for entries whose parent is -1. ConnectDB has to have
        /// filled the list first, or nothing is placed.
        /// </summary>
        private void FillChildDrill(TreeNode hItemParent, int iParentContainerID, int iAccountID)
        {
            try
            {
                // The first loop finds the position of the first entry of this account that has no
                // node yet, and the second loop ignores every entry before that position. If no
                // entry qualifies, index ends on the last entry, so only that one is examined.
                // With an empty list, nothing happens.
                int index = -1;
                foreach (StoreDBContainersTable r in StoreDBContainerArray)
                {
                    index++;
                    if (r.hItemDB == null && r.iAccountID == iAccountID) // donot re add the items again
                    {
                        break;
                    }
                }
                bool blStart = false;
                int indexNew = -1;
                foreach (StoreDBContainersTable r in StoreDBContainerArray)
                {
                    indexNew++;
                    if ((index == indexNew) || blStart)
                    {
                        blStart = true;
                        int i = r.iParentContainerID;
                        if (i == iParentContainerID && iAccountID == r.iAccountID)
                        {
                            int siAccountID = r.iAccountID;
                            int iContainerID1 = r.iContainerID;
                            string szText = r.szLabel;
                            string szTextName = szText;
                            // 6 is the default here. For root entries, when iParentContainerID is
                            // -2, 22 replaces whatever index the name checks picked.
                            int iImage = 6;
                            if (szTextName.ToLower().Trim().Contains(Folder.inbox) || szTextName.ToLower().Trim().Contains(Folder.contacto) || szTextName.ToLower().Trim().Contains(Folder.kontact) || szTextName.ToLower().Trim().Contains(Folder.Calendar) || szTextName.ToLower().Trim().Contains(Folder.contact) || szTextName.ToLower().Trim().Contains(Folder.កាន់តាក់) || szTextName.ToLower().Trim().Contains(Folder.Journal))
                            {
                                iImage = 3;
                            }
                            else if (szTextName.ToLower().Trim().Contains(Folder.Outbox) || szTextName.ToLower().Trim().Contains(Folder.Notes) || szTextName.ToLower().EndsWith(Folder.Notiz))
                            {
                                iImage = 2;
                            }
                            else if (szTextName.ToLower().Trim().Contains(Folder.junkemail))
                            {
                                iImage = 4;
                            }
                            else if (szTextName.ToLower().Trim().Contains(Folder.sentitems))
                            {
                                iImage = 5;
                            }
                            else if (szTextName.ToLower().Trim().Contains(Folder.deleteditems))
                            {
                                iImage = 8;
                            }
                            else if (szTextName.ToLower().Trim().Contains(Folder.Ruby) || szTextName.ToLower().Trim().Contains(Folder.Restore))
                            {
                                iImage = 17;
                            }
                            else if (szTextName.ToLower().Trim().Contains(Folder.Todo))
                            {
                                iImage = 13;
                            }
                            else if (szTextName.ToLower().Trim().Contains(Folder.OutlookSearchFolder))
                            {
                                iImage = 18;
                            }
                            TreeNode tNode = hItemParent;
                            // An entry labelled "." or ".." gets no node and keeps a null hItemDB,
                            // and its children are placed directly under hItemParent instead.
                            if (szText != "." && szText != "..")
                            {
                                if (iParentContainerID == -2) iImage = 22;
                                treeViewOutlookData.Invoke(new Add(Add1), new object[] { hItemParent, szText, iImage, iImage });
                                tNode = newNode;
                                // Storing the node in the entry marks it as placed, and later
                                // calls' first loop then starts past it. StoreDBContainersTable is
                                // a class, since a field can only be set through a foreach
                                // variable of a reference type, so the mark stays in the list.
                                r.hItemDB = tNode;
                            }
                            FillChildDrill(tNode, iContainerID1, siAccountID);
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Shows a progress message, then takes one of two paths. When blHeadersData is false and
        /// the file at strSourcePath exists, it loads root and folder rows into
        /// StoreDBContainerArray. Otherwise it collects the ids of the direct children of one
        /// container. Rows come from ConnectionProvider rather than from anything opened here;
        /// strDBPath only supplies szContainerName before it is replaced by strSourcePath. Read
        /// errors are swallowed per value, per row and per table, and the method returns true in
        /// every case.
        /// </summary>
        public bool ConnectDB(string strDBPath, ref StreamWriter FinalStream, string strContainerID, Boolean blHeadersData, string strSourcePath, int iContainerID, int iAccountID, Boolean blContacts, string strTreePath)

        {
            string blPst = "";
            // The progress text names the last segment of strTreePath; a path with no backslash
            // gets the generic drill message instead.
            int iPos = strTreePath.LastIndexOf('\\');
            if (iPos != -1)
            {
                blPst = strTreePath.Substring(iPos + 1);
            }
            if (blPst.Length > 0)
            {
                ShowLogicalProgress(Translate.Instance.Key("strTsHeaderData") + blPst + Translate.Instance.Key("strTsFromPst"), true);
            }
            else
            {
                ShowLogicalProgress(Translate.Instance.Key("strTsFromPstDrill"), true);
            }
            string szContainerName = "";
            iPos = strDBPath.LastIndexOf('\\');
            if (iPos != -1)
            {
                szContainerName = strDBPath.Substring(iPos + 1);
            }
            strDBPath = strSourcePath;
            if (!blHeadersData && File.Exists(strDBPath))
            {
                List<string> tables = new List<string>();
                tables.Add(Folder.RootFolder);
                try
                {
                    // Each root row becomes an entry with container -1, parent -2, and its
                    // PidTagAccount as the account. A row whose account can't be read keeps 0, and
                    // a row with no display name is skipped.
                    foreach (DBRow row in ConnectionProvider.Rows(Folder.RootFolder, ""))
                    {
                        try
                        {
                            int signature = 0;
                            string displayName = string.Empty;
                            // Either flag ends the row loop, and the rows read so far stay in the
                            // list.
                            if (c58c7262287f9a62dd1f0ff84024738c8 || c4285b9aac1c69471062fe0f52454b8bf)
                            {
                                break;
                            }
                            try
                            {
                                object innerAccountID = row.GetValue("PidTagAccount");
                                signature = Convert.ToInt32(innerAccountID);
                            }
                            catch
                            {
                            }
                            try
                            {
                                object displayname = row.GetValue("PidTagDisplayName");
                                if (displayname != null)
                                    displayName = displayname.ToString();
                            }
                            catch
                            {
                            }
                            if (displayName.Length > 0)
                            {
                                StoreDBContainersTable s = new StoreDBContainersTable();
                                s.szDBPath = strDBPath;
                                s.iContainerID = -1;
                                s.iParentContainerID = -2;
                                s.iAccountID = signature;

                                // NUL characters and double quotes are removed. If a '<' is
                                // present, only the text after the first '<' is kept and every '>'
                                // is dropped, so `Sales "Desk" <desk>` becomes `desk`. The label
                                // set before the quote step is overwritten at the end.
                                char ch = '\0';
                                displayName = displayName.Replace(ch.ToString(), "");

                                s.szLabel = displayName;
                                char c = '"';
                                displayName = displayName.Replace(c.ToString(), "");
                                int position = displayName.IndexOf('<');
                                if (position != -1)
                                {
                                    displayName = displayName.Substring(position + 1);
                                    displayName = displayName.Replace(">", "");
                                }
                                s.szLabel = displayName;
                                s.hItemDB = null;
                                LinkedListNode<StoreDBContainersTable> cseNew = StoreDBContainerArray.AddLast(s);
                            }

                        }
                        catch { }
                    }
                }
                catch (Exception) { }
                // For folder rows, PidTagSignature becomes the account, PidTagAccount the
                // container id and PidTagParentSignature the parent id. FillChildDrill matches on
                // account, so a folder goes under a root whose PidTagAccount equals the folder's
                // PidTagSignature.
                tables.Clear();
                tables.Add(Folder.StoreFolder);
                try
                {
                    foreach (DBRow row in ConnectionProvider.Rows(Folder.StoreFolder, ""))
                    {
                        try
                        {
                            int signature = 0;
                            int siAccountID = 0;
                            int iSortOrder = 0;
                            string szText = string.Empty;
                            if (c58c7262287f9a62dd1f0ff84024738c8 || c4285b9aac1c69471062fe0f52454b8bf)
                            {
                                break;
                            }
                            try
                            {

                                object innerAccountID = row.GetValue("PidTagSignature");
                                signature = Convert.ToInt32(innerAccountID);
                            }
                            catch
                            {
                            }
                            try
                            {
                                object siAccount = row.GetValue("PidTagAccount");
                                siAccountID = Convert.ToInt32(siAccount);
                            }
                            catch
                            {
                            }
                            // A parent that can't be read becomes -1, the same value root entries
                            // carry as their container id, so FillChildDrill places such a folder
                            // directly under the root of its account.
                            try
                            {
                                object sortOrder = row.GetValue("PidTagParentSignature");
                                iSortOrder = Convert.ToInt32(sortOrder);
                            }
                            catch { iSortOrder = -1; }
                            try
                            {
                                // A null display name throws on ToString and is caught, leaving
                                // szText empty so the row is skipped. Unlike root labels, folder
                                // labels keep their quotes and angle brackets.
                                object text = row.GetValue("PidTagDisplayName");
                                szText = text.ToString();
                            }
                            catch
                            {
                            }
                            if (szText.Length > 0)
                            {
                                StoreDBContainersTable s = new StoreDBContainersTable();
                                s.szDBPath = strDBPath;
                                s.iContainerID = siAccountID;
                                s.iParentContainerID = iSortOrder;
                                s.iAccountID = signature;

                                char cs = '\0';
                                szText = szText.Replace(cs.ToString(), "");

                                s.szLabel = szText;
                                s.hItemDB = null;
                                StoreDBContainerArray.AddLast(s);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception) { }
            }
            else
            {
                // This branch runs in headers mode and also whenever the file is missing. When the
                // file is missing, File.Exists fails again below, so only the three collections
                // are cleared.
                c733650bc4bceff9d4b07eb6cc3d4ca52.Clear();
                cd674cfaeac034b784d23c39f28c746e3.Clear();
                c3f4049579f2e9d975aed43bee96632f5.Clear();
                szContainerName = szContainerName.Replace(".pst", "");
                string szDBPath = strDBPath;
                if (File.Exists(szDBPath))
                {
                    List<string> tables = new List<string>();
                    tables.Clear();
                    tables.Add(Folder.StoreFolder);
                    try
                    {
                        List<string> aTable = tables;
                        if (aTable.Count == 0)
                        {
                            aTable = ConnectionProvider.Tables;
                        }
                        foreach (DBRow row in ConnectionProvider.Rows(Folder.StoreFolder, ""))
                        {
                            try
                            {
                                int signature = 0;
                                int siAccountID = 0;
                                int iSortOrder = 0;
                                string szText = string.Empty;
                                if (c58c7262287f9a62dd1f0ff84024738c8 || c4285b9aac1c69471062fe0f52454b8bf)
                                {
                                    break;
                                }
                                try
                                {

                                    object innerAccountID = row.GetValue("PidTagSignature");
                                    signature = Convert.ToInt32(innerAccountID);
                                }
                                catch
                                {
                                }
                                try
                                {
                                    object siAccount = row.GetValue("PidTagAccount");
                                    siAccountID = Convert.ToInt32(siAccount);
                                }
                                catch
                                {
                                }
                                try
                                {
                                    object sortOrder = row.GetValue("PidTagParentSignature");
                                    iSortOrder = Convert.ToInt32(sortOrder);
                                }
                                catch { iSortOrder = -1; }
                                // Only direct children of iContainerID within account iAccountID
                                // are collected, by their PidTagAccount value; with iContainerID
                                // -1 this also takes rows whose parent could not be read. The
                                // values are appended to cc39607eddc233c337a1968465b759b5a, which
                                // this method does not clear.
                                if (iContainerID == iSortOrder && iAccountID == signature)
                                {
                                    cc39607eddc233c337a1968465b759b5a.Add(siAccountID);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch (Exception) { }

                }
            }

            return true;
        }
        /// <summary>
        /// Stops the named Windows service if it is running, then waits with no timeout until it
        /// reports Stopped, writing progress to the console. The first Status read is outside the
        /// try, so an InvalidOperationException from it, as for a name that matches no installed
        /// service, reaches the caller. Any status other than Running, including pending or paused
        /// states, is reported as already stopped.
        /// </summary>
        public void stopService(string ServiceName)
        {
            ServiceController service = new ServiceController();
            service.ServiceName = ServiceName;
            Console.WriteLine("The {0} service status is currently set to {1}", ServiceName, service.Status.ToString());

            if (service.Status == ServiceControllerStatus.Running)
            {
                Console.WriteLine("Stopping the {0} service...", ServiceName);
                try
                {
                    // An InvalidOperationException from Stop or WaitForStatus is written to the
                    // console, and the method then returns normally.
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped);
                    Console.WriteLine("The {0} service status is now set to {1}.", ServiceName, service.Status.ToString());

                }
                catch (InvalidOperationException e)
                {
                    Console.WriteLine("Could not stop the {0} service.", ServiceName);
                    Console.WriteLine(e.Message);

                }
            }
            else
            {
                Console.WriteLine("{0} is already stopped.", ServiceName);
            }
        }
        /// <summary>
        /// Adds value as a node with ParentFolder as its key, picks an image index from the name or
        /// the container class, and records the name together with folderInfo's full path in
        /// c0428ec53b7ca67e6e8ce661e3b711fc1. An empty value adds nothing. Exceptions are
        /// swallowed, so if folderInfo or its ContainerClass is null, the node may already be added
        /// but no record is made.
        /// </summary>
        public void AddNode(string ParentFolder, TreeNodeCollection nodes, string value, FolderInfo folderInfo)
        {
            try
            {
                if (value.Length > 0)
                {
                    TreeNode node = nodes.Add(ParentFolder, value);
                    // The checks run in order and the first hit wins. A ContainerClass that starts
                    // with "IPM.Note", such as "IPM.Note.Custom", gives 3 whatever the name, and
                    // when nothing matches the node keeps the tree's default image.
                    if ((value.ToLower().Trim().Contains(Folder.inbox) || (folderInfo.ContainerClass.IndexOf("IPM.Note", 0) == 0)))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 3;
                    }
                    else if (value.ToLower().Trim().Contains(Folder.junkemail))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 4;
                    }
                    else if (value.ToLower().Trim().Contains(Folder.sentitems))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 5;
                    }
                    else if (value.ToLower().Trim().Contains(Folder.deleteditems))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 8;
                    }
                    else if (value.ToLower().Trim().Contains(Folder.Outbox) || (folderInfo.ContainerClass == "IPF.Note.OutlookHomepage"))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 2;
                    }
                    else if (value.ToLower().Trim().Contains(Folder.Draft))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 14;
                    }
                    else if (value.ToLower().Trim().Contains(Folder.Ruby))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 17;
                    }
                    else if (value.ToLower().Trim().Contains(Folder.OutlookSearchFolder))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 18;
                    }
                    else if (value.ToLower().Trim().Contains(Folder.Tasks))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 9;
                    }
                    else if (value.ToLower().Trim().Contains(Folder.Todo))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 13;
                    }
                    else if (value.ToLower().Trim().Contains(Folder.Archive))
                    {
                        nodes[nodes.Count - 1].ImageIndex = 6;
                    }
                    // The record is made only after the node has been added, so the tree and the
                    // list stay in step unless an exception occurs earlier.
                    FolderInfoClass f = new FolderInfoClass();
                    f.FolderName = value;
                    f.Parent = folderInfo.RetrieveFullPath();
                    c0428ec53b7ca67e6e8ce661e3b711fc1.Add(f);
                }
            }
            catch { }
        }
    }
}
