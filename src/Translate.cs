using System.Collections.Generic;

namespace PSTConverterWizard
{
    internal class Translate
    {
        internal static readonly Translate Instance = new Translate();

        private readonly Dictionary<string, string> texts = new Dictionary<string, string>
        {
            { "strMailBox", "\\Mailbox" },
            { "strFile", "File" },
            // Nine characters: the folder scan cuts the path just past them.
            { "strMailData", "MailData\\" },
            { "strLocalStore", "Local Store" },
            { "strTsHeaderData", "Reading the folders of " },
            { "strTsFromPst", " from the PST file" },
            { "strTsFromPstDrill", "Reading the folders of the PST file" },
        };

        // A key with no text comes back as itself.
        internal string Key(string key) => texts.TryGetValue(key, out string text) ? text : key;
    }
}
