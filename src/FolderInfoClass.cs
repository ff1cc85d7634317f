/*
 * Pairs a folder name with its parent's name; both start null.
 */
namespace PSTConverterWizard
{
    internal class FolderInfoClass
    {
        internal string FolderName;
        internal string Parent;
    }
}
