namespace PSTConverterWizard.ZenreVia
{
    // The program keeps its own strings hidden behind these keys. They are not decoded here: every key gives an
    // empty string.
    internal static class GST
    {
        internal static string get(string key) => string.Empty;
    }
}
