/*
 * Fixed user-facing text for the IMAP destination: the inbox name, a folder prefix, the stop
 * label, a prompt for each provider when login details are missing or rejected, two help page
 * addresses, and a notice that the migration could not start.
 */
namespace PSTConverterWizard
{
    internal static class Strings
    {
        /// <summary>
        /// ReadFolderStructure appends to this folder whenever dest and subFolder together give an
        /// empty path.
        /// </summary>
        internal const string StrInbox = "INBOX";
        /// <summary>
        /// Ends in a dot, so a name added to it reads as a child of the inbox in dotted form, e.g.
        /// INBOX.Work.
        /// </summary>
        internal const string strIMAPFolderPrefix = "INBOX.";
        internal const string strKillMigration = "Stop Migration";
        internal const string StrmapIncompleteForMailGmailV2 = "Please enter the IMAP server name.";
        internal const string StrmapIncompleteForMailGmailPortNumberV2 = "Please enter the IMAP port number.";
        /// <summary>
        /// One prompt per provider; they differ in asking for an app password or for a plain
        /// password.
        /// </summary>
        internal const string StrInvalidDestLogin_IcloudEmail = "Please enter the iCloud email address and app password.";
        internal const string StrInvalidDestLogin_OutlookEmail = "Please enter the Outlook email address and password.";
        internal const string StrInvalidDestLogin_GmailEmail = "Please enter the Gmail email address and app password.";
        internal const string StrInvalidDestLogin_YahooEmail = "Please enter the Yahoo email address and app password.";
        internal const string StrInvalidDestLogin_AolEmail = "Please enter the AOL email address and app password.";
        internal const string StrInvalidDestLogin_OthersEmail = "Please enter the IMAP login and password.";
        internal const string StrIMAPNotActivated = "The login failed. Please turn on IMAP access and access for less secure apps in the account settings.";
        internal const string strLowerSecureAppgoogle = "https://myaccount.google.com/lesssecureapps";
        internal const string strOutlookImapprompt = "The login failed. Please check that IMAP access is turned on for this Outlook account.";
        internal const string strOutlookImaphelp = "https://support.microsoft.com/office/pop-imap-and-smtp-settings-for-outlook-com-d088b986-291d-42b8-9564-9c414e2aa040";
        internal const string strInvalidDestIMAPLogin = "The login failed. Please check the IMAP server, port, login and password.";
        internal const string strMigrationError = "The migration could not be started. Please try again.";
    }
}
