// Stands in for the Notes client's COM library (Domino), which is not rebuilt: a database is a text file at its
// .nsf path, and each saved document is appended to it as one block of "Item: value" lines ended by an empty
// line; a line that continues a value starts with a space.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Domino
{
    public enum ACLLEVEL { ACLLEVEL_READER = 2 }

    public class NotesSessionClass
    {
        public string NotesVersion => "Release 9.0.1";

        public void Initialize(string password)
        {
        }

        public NotesDatabase GetDatabase(string server, string fileName, bool createOnFail) => new NotesDatabase(fileName);
    }

    public class NotesDatabase
    {
        private readonly string path;

        internal NotesDatabase(string path)
        {
            this.path = path;
        }

        public NotesDatabase CreateFromTemplate(string server, string fileName, bool inherit, int maxSize)
        {
            File.WriteAllText(fileName, "");
            return new NotesDatabase(fileName);
        }

        // The text database keeps no access list.
        public void GrantAccess(string name, ACLLEVEL level)
        {
        }

        public NotesDocument CreateDocument() => new NotesDocument(path);
    }

    public class NotesDocument
    {
        private readonly string path;
        private readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();

        internal NotesDocument(string path)
        {
            this.path = path;
        }

        public object ReplaceItemValue(string name, object value)
        {
            items.RemoveAll(item => item.Key == name);
            items.Add(new KeyValuePair<string, string>(name, Convert.ToString(value)));
            return value;
        }

        public void PutInFolder(string folderName) => ReplaceItemValue("Folder", folderName);

        public bool Save(bool force, bool makeResponse)
        {
            File.AppendAllText(path, string.Concat(items.Select(item => item.Key + ": " + item.Value.Replace("\r", "").Replace("\n", "\n ") + "\n")) + "\n");
            return true;
        }
    }
}
