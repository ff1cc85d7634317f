using System;
using System.IO;

namespace PSTConverterWizard
{
    internal static class RGE
    {
        private static string strIndexPath;

        // Appends "type<TAB>path" to the OPIM.TXT index, whose path is the first Text entry given.
        internal static void WriteOPIM(string strPath, OPIMType type)
        {
            if (type == OPIMType.Text && strIndexPath == null)
                strIndexPath = strPath;
            if (strIndexPath != null)
                File.AppendAllText(strIndexPath, type + "\t" + strPath + Environment.NewLine);
        }
    }
}
