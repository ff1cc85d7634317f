/*
 * Source formats numbered from zero in order; ReadFolderStructure treats mode 0, UNIX_MAILBOX, as
 * an IMAP append.
 */
namespace PSTConverterWizard
{
    internal enum ImportType
    {
        UNIX_MAILBOX,
        OUTLOOK_PST,
        OUTLOOK_OST_COM,
        OUTLOOK_NSF,
        MICROSOFT_WINMAIL,
        MICROSOFT_EXCHANGE,
        MICROSOFT_WINBOX,
        DOMINO_NSF,
        IBM_VERSE,
        LOTUS_NOTES,
    }
}
