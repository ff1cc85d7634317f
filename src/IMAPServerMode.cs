/*
 * One IMAP server mode, CLI_MODE_AUTO, equal to zero and so the default.
 */
namespace PSTConverterWizard
{
    internal enum IMAPServerMode
    {
        CLI_MODE_AUTO = 0,
    }
}
