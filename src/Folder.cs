/*
 * Holds fixed strings, most of them lower-case parts of folder names such as inbox, sent items and
 * search folder, plus RootFolder and StoreFolder, whose values equal their own names.
 */
namespace PSTConverterWizard
{
    // Parts of folder names, compared with names put in lower case, and the two tables of a mail store.
    internal static class Folder
    {
        internal const string inbox = "inbox";
        internal const string Outbox = "outbox";
        internal const string junkemail = "junk";
        internal const string sentitems = "sent items";
        internal const string deleteditems = "deleted items";
        internal const string Draft = "draft";
        internal const string Tasks = "tasks";
        internal const string Todo = "to-do";
        internal const string Archive = "archive";
        internal const string Calendar = "calendar";
        internal const string Journal = "journal";
        internal const string Notes = "notes";
        internal const string Notiz = "notiz";
        internal const string Contacts = "contacts";
        /// <summary>
        /// Contacts, contact, contacto and kontakt are separate entries, so each spelling has to be
        /// matched on its own.
        /// </summary>
        internal const string contact = "contact";
        internal const string contacto = "contacto";
        internal const string kontact = "kontakt";
        internal const string កាន់តាក់ = "កាន់តាក់";
        internal const string Ruby = "ruby";
        internal const string Restore = "restore";
        internal const string OutlookSearchFolder = "search folder";
        /// <summary>
        /// Unlike the constants above, these two keep capitals, so a name put in lower case never
        /// equals them.
        /// </summary>
        internal const string RootFolder = "RootFolder";
        internal const string StoreFolder = "StoreFolder";
    }
}
