namespace PSTConverterWizard
{
    internal class MigAppDB
    {
        // The settings are the program's hidden strings, which the callers base64-decode. They are not decoded here:
        // every setting is an empty string.
        internal string getGlobalSetting(int id) => string.Empty;

        internal string CompletedJobLogFileName => MainWindow.LOG_FILE_NAME;
    }
}
