/*
 * Builds the tree-view entries for one converted store folder. If the folder holds an "Information
 * Store" database file, the file is opened through ConnectionProvider, ConnectDB loads its
 * containers, and each top-level container (parent ID -2) other than "Common View" has its
 * children added under the root node by FillChildDrill. Then each immediate subfolder whose name
 * lacks "IPM_SUBTREE" and that holds at least one .msg file anywhere beneath it gets its own node
 * and is loaded by LoadMsgStore. The shared flag mbCancelConversion is checked before starting and
 * between folders and files. Exceptions are swallowed; the result is 0 only when cancelled before
 * any work, otherwise 1.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Isam.Esent.Interop;
using System.Threading.Tasks;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        public async Task<int> LoadStore(string szPath, TreeNode tnRootPST)
        {
            string szStoreName = string.Empty;
            try
            {
                if (mbCancelConversion) return 0;

                szStoreName = szPath;
                StreamWriter sw = null;
                string line = szStoreName;
                // The database is expected as a file named "Information Store" directly inside
                // szPath, so its presence alone decides whether the database branch runs.
                line += "\\Information Store";
                if (File.Exists(line))
                {
                    // The flag is set before the open attempt, so it is already 1 even when
                    // opening fails.
                    miMapiFormStore = 1;
                    List<string> lstReftables = new List<string>();
                    lstReftables.Add("Reference.edb");
                    bool blOpened = false;
                    try
                    {
                        bool miMapiMode = false;
                        await ConnectionProvider.OpenDatabaseAsync(line, miMapiMode);
                        blOpened = true;
                    }
                    catch (EsentDatabaseDirtyShutdownException)
                    {
                        DialogResult result1 = MessageBox.Show("Information Store database was created with MAPI data. Cannot process this MAPI data.");
                    }
                    catch (Exception exception)
                    {
                        Exception exception2 = exception;
                        DialogResult result1 = MessageBox.Show("Error while opening information store data." + exception2.Message);
                    }

                    // An open failure was reported above and skips this block; the message
                    // stores below are still read.
                    if (ConnectionProvider != null && blOpened)
                    {
                        mbISStoreConverted = true;
                        miMapiFormStore = 1;
                        ConnectDB(line, ref sw, "", false, line, -1, -1, false, "");
                        foreach (StoreDBContainersTable sdct in StoreDBContainerArray)
                        {
                            string QWE = sdct.szLabel;
                            char CC = '\0';
                            // Labels may hold embedded null characters; stripping them lets a
                            // padded "Common View" label still match the comparison below.
                            QWE = QWE?.Replace(CC.ToString(), "");

                            // The -2 parent ID marks a top-level container, and the same -2 is
                            // passed on as the parent for FillChildDrill together with that
                            // container's account ID.
                            if (sdct.iParentContainerID == -2 && sdct.szLabel != null && QWE != "Common View")
                            {

                                FillChildDrill(tnRootPST, -2, sdct.iAccountID);
                            }
                            QWE = null;
                        }
                    }
                    lstReftables = null;
                }
                sw = null;
                line = null;
                szStoreName = string.Empty;
                string[] asMSGStoresFolders = Directory.GetDirectories(szPath, "*.*", SearchOption.TopDirectoryOnly);
                for (int loop = 0; loop < asMSGStoresFolders.Length; loop++)
                {
                    if (mbCancelConversion) break;
                    szStoreName = asMSGStoresFolders[loop];
                    string szMsgStoreFolderName = string.Empty;
                    // With no backslash in the path the name stays empty, which still passes the
                    // "IPM_SUBTREE" check.
                    int slastIndex = szStoreName.ToString().LastIndexOf('\\');
                    if (!(slastIndex == -1))
                        szMsgStoreFolderName = szStoreName.ToString().Substring(slastIndex + 1);

                    bool bAllowedMsgStoreFolderName = true;
                    // Contains is case-sensitive and matches anywhere in the name, so
                    // "X_IPM_SUBTREE" is skipped too.
                    if (szMsgStoreFolderName.Contains("IPM_SUBTREE"))
                        bAllowedMsgStoreFolderName = false;
                    if (bAllowedMsgStoreFolderName)
                    {
                        string[] asMsgFiles = Directory.GetFiles(szStoreName, "*.*", SearchOption.AllDirectories);
                        if (asMsgFiles.Length > 0)
                        {
                            //Check if the folder has msg file
                            string szMsgFile = string.Empty;
                            bool bMsgFilesAvailable = false;
                            for (int iMsgFilesCount = 0; iMsgFilesCount < asMsgFiles.Length; iMsgFilesCount++)
                            {
                                if (mbCancelConversion) break;
                                szMsgFile = asMsgFiles[iMsgFilesCount];
                                // The scan stops at the first file ending in ".msg" in any letter
                                // case, so "A.MSG" counts.
                                if (szMsgFile.ToLower().EndsWith(".msg"))
                                {
                                    bMsgFilesAvailable = true;
                                    break;
                                }
                            }
                            if (bMsgFilesAvailable)
                            {
                                // Add1 runs on the tree view's thread; the new node is then read
                                // from the newNode field, which it is expected to hold once the
                                // synchronous Invoke returns.
                                object objReturn = treeViewOutlookData.Invoke(new Add(Add1), new object[] { tnRootPST, szMsgStoreFolderName, 6, 6 });

                                TreeNode tnStore = newNode;

                                // Each folder is loaded before the loop moves on, and its errors
                                // reach the catch below.
                                int loadMsgstoretask = await LoadMsgStore(szStoreName, tnStore);
                                tnStore = null;
                            }
                            szMsgFile = null;

                        }
                        asMsgFiles = null;
                    }
                }
                szStoreName = null;
                asMSGStoresFolders = null;
            }
            catch
            {
            }
            // A cancellation in the middle of the loop or a caught exception still returns 1.
            return 1;
        }
    }
}
