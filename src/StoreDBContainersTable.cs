using System.Windows.Forms;

namespace PSTConverterWizard
{
    // One account or folder row of a mail store; hItemDB is its tree node once it has one.
    internal class StoreDBContainersTable
    {
        internal string szDBPath;
        internal int iContainerID;
        internal int iParentContainerID;
        internal int iAccountID;
        internal string szLabel;
        internal TreeNode hItemDB;
    }
}
