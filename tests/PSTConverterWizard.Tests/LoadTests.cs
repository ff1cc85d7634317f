/*
 * Checks how MainWindow turns chosen files and typed folders into the treeViewOutlookData tree.
 * The sources are mbox files, PST and OST stores, folders of MSG files and text-form mail stores.
 * Store describes two accounts in a RootFolder table and their folders in a StoreFolder table, and
 * the tests check that these nest by id. Some tests reach private members of MainWindow through
 * reflection, so the names used here must match it exactly.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
using Xunit;

namespace PSTConverterWizard.Tests
{
    public class LoadTests
    {
        // A mail store in the ESE stand-in's text form: two accounts, the first with Inbox > Work and Sent Items.
        private const string Store = "[RootFolder]\nPidTagAccount\tPidTagDisplayName\n1\tAlice <alice@example.com>\n2\tBob\n"
            + "[StoreFolder]\nPidTagSignature\tPidTagAccount\tPidTagParentSignature\tPidTagDisplayName\n"
            + "1\t10\t-1\tInbox\n1\t11\t10\tWork\n1\t12\t-1\tSent Items\n2\t20\t-1\tArchive\n";

        /// <summary>
        /// Returns the labels of one tree level in order, without descending into child nodes.
        /// </summary>
        private static string[] Labels(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().Select(node => node.Text).ToArray();

        [Fact]
        public void FilesPutMailboxesAndStoreFoldersInTheTree()
        {
            string source = Mail.Folder();
            Window.Run(window =>
            {
                window.LoadFiles(Mail.Write(source, "a.mbox", Mail.Plain), Mail.Write(source, "b.pst", Store));
                // The root node holds one node per source folder, and that node's children are the
                // loaded items.
                TreeNode sourceNode = window.Main.treeViewOutlookData.Nodes[0].Nodes[0];
                Assert.Equal(source, sourceNode.Text);
                // The first account's label is the address inside the angle brackets of its
                // display name. The second account has no brackets and keeps its name as written.
                Assert.Equal(new[] { "a.mbox", "alice@example.com", "Bob" }, Labels(sourceNode.Nodes));
                Assert.Equal(19, sourceNode.Nodes[0].ImageIndex);
                // srcMboxFiles lists the full paths of the checked mbox files, joined with a
                // backslash.
                Assert.Equal(new[] { source + "\\a.mbox" }, window.Main.srcMboxFiles);

                // Unchecking the mbox node empties both srcMboxFiles and srchItemDB in this test.
                sourceNode.Nodes[0].Checked = false;
                Assert.Empty(window.Main.srcMboxFiles);
                Assert.Empty(window.Main.srchItemDB);
            });
        }

        [Fact]
        public void AccountsAndFoldersNestByContainerAndParentIds()
        {
            string source = Mail.Folder();
            Window.Run(window =>
            {
                window.LoadFiles(Mail.Write(source, "b.pst", Store));
                // Nodes[0].Nodes[0] is the source folder, and its children are the two accounts.
                TreeNodeCollection accounts = window.Main.treeViewOutlookData.Nodes[0].Nodes[0].Nodes;
                // StoreFolder rows whose first column is 1 go to the first account. A -1 in the
                // parent column puts Inbox and Sent Items at that account's top level.
                Assert.Equal(new[] { "Inbox", "Sent Items" }, Labels(accounts[0].Nodes));
                // Work's parent column holds 10, the value in Inbox's second column, so Work nests
                // under Inbox.
                Assert.Equal(new[] { "Work" }, Labels(accounts[0].Nodes[0].Nodes));
                Assert.Equal(new[] { "Archive" }, Labels(accounts[1].Nodes));
                Assert.Equal(new[] { 22, 3, 5 }, new[] { accounts[0].ImageIndex, accounts[0].Nodes[0].ImageIndex, accounts[0].Nodes[1].ImageIndex });
            });
        }

        [Fact]
        public void LoadReadsStoresFromATypedFolder()
        {
            string source = Mail.Folder();
            // Old holds a store only two levels down, Empty holds only a text file, and Saved
            // holds MSG files in nested folders.
            Directory.CreateDirectory(source + "\\Old\\Deep");
            Directory.CreateDirectory(source + "\\Empty");
            Directory.CreateDirectory(source + "\\Saved\\Inbox\\Work");
            Mail.Write(source, "a.pst", "");
            Mail.Write(source, "b.ost", "");
            Mail.Write(source + "\\Old\\Deep", "c.pst", "");
            Mail.Write(source + "\\Empty", "notes.txt", "");
            Mail.Write(source + "\\Saved\\Inbox", "1.msg", "");
            Mail.Write(source + "\\Saved\\Inbox\\Work", "2.msg", "");
            // A file named Information Store is read as a text-form store, which is why account
            // labels appear beside the file labels.
            Mail.Write(source, "Information Store", Store);
            Window.Run(window =>
            {
                window.Main.txtExchFolder.Text = source;
                window.Main.btnLoad.PerformClick();
                // The test pumps messages until the tree gets its first node, or until the WaitFor
                // timeout.
                window.WaitFor(() => window.Main.treeViewOutlookData.Nodes.Count > 0);
                TreeNode sourceNode = window.Main.treeViewOutlookData.Nodes[0].Nodes[0];
                string[] labels = Labels(sourceNode.Nodes);
                // Matching on the ending accepts a label with or without a path before the name.
                Assert.Contains(labels, label => label.EndsWith("a.pst"));
                Assert.Contains(labels, label => label.EndsWith("b.ost"));
                Assert.Contains(labels, label => label.EndsWith("Old"));
                // A folder that holds no mail file yields no node.
                Assert.DoesNotContain(labels, label => label.EndsWith("Empty"));
                Assert.Contains("alice@example.com", labels);
                // MSG folders become nodes named after their directories: Saved holds Inbox, which
                // holds Work.
                TreeNode saved = sourceNode.Nodes.Cast<TreeNode>().Single(node => node.Text.EndsWith("Saved"));
                Assert.Equal(new[] { "Inbox" }, Labels(saved.Nodes));
                Assert.Equal(new[] { "Work" }, Labels(saved.Nodes[0].Nodes));
            });
        }

        [Fact]
        public void LoadGoesOnAfterTheOutlookAndServiceChecks()
        {
            string source = Mail.Folder();
            Mail.Write(source, "a.pst", "");
            Window.Run(window =>
            {
                // With chk_MIMEAsCopy checked, Load must still list a.pst.
                window.Main.chk_MIMEAsCopy.Checked = true;
                window.Main.txtExchFolder.Text = source;
                window.Main.btnLoad.PerformClick();
                window.WaitFor(() => window.Main.treeViewOutlookData.Nodes.Count > 0);
                Assert.Contains(Labels(window.Main.treeViewOutlookData.Nodes[0].Nodes[0].Nodes), label => label.EndsWith("a.pst"));
            });
        }

        [Fact]
        public void FolderPathsReuseNodesAndIgnoreATrailingSlash()
        {
            Window.Run(window =>
            {
                TreeNode store = window.Main.treeViewOutlookData.Nodes.Add("Store");
                MethodInfo fill = typeof(MainWindow).GetMethod("CommonFillTreeDrill", BindingFlags.Instance | BindingFlags.NonPublic);
                // The trailing slash must not add an empty child under Work, and the second path
                // must reuse the Inbox node.
                fill.Invoke(window.Main, new object[] { "Inbox/Work/", store });
                fill.Invoke(window.Main, new object[] { "Inbox/Home", store });
                Assert.Equal(new[] { "Inbox" }, Labels(store.Nodes));
                Assert.Equal(new[] { "Work", "Home" }, Labels(store.Nodes[0].Nodes));
                Assert.Empty(store.Nodes[0].Nodes[0].Nodes);
            });
        }

        [Fact]
        public void AddNodePicksTheImageAndRecordsTheParentPath()
        {
            Window.Run(window =>
            {
                TreeNodeCollection nodes = window.Main.treeViewOutlookData.Nodes;
                window.Main.AddNode("Top", nodes, "Mail", new FolderInfo("IPM.Note", "\\Top\\Mail"));
                window.Main.AddNode("Top", nodes, "Junk E-mail", new FolderInfo("IPF.Note", "\\Top\\Junk E-mail"));
                window.Main.AddNode("Top", nodes, "Old Drafts", new FolderInfo("IPF.Note", "\\Top\\Old Drafts"));
                window.Main.AddNode("Top", nodes, "", new FolderInfo("IPF.Note", "\\Top"));
                // There must be exactly three nodes, because the call with an empty name adds
                // none. IPM.Note gives image 3, Junk E-mail gives 4 and Old Drafts gives 14.
                Assert.Equal(new[] { 3, 4, 14 }, nodes.Cast<TreeNode>().Select(node => node.ImageIndex));
                FieldInfo recorded = typeof(MainWindow).GetField("c0428ec53b7ca67e6e8ce661e3b711fc1", BindingFlags.Instance | BindingFlags.NonPublic);
                // Index 2 of the private list belongs to the third call, and its Parent holds the
                // path passed for Old Drafts.
                Assert.Equal("\\Top\\Old Drafts", ((System.Collections.Generic.List<FolderInfoClass>)recorded.GetValue(window.Main))[2].Parent);
            });
        }
    }
}
