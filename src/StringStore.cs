namespace PSTConverterWizard
{
    // The program keeps its own strings hidden in a table read through this accessor. They are not decoded here:
    // every id gives an empty string.
    internal static class StringStore
    {
        internal static string Get(int id) => string.Empty;
    }
}
