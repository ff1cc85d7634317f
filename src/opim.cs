namespace PSTConverterWizard
{
    // The contents of the package marker files; the program holds none, so they are empty.
    internal static class opim
    {
        internal const string Archive = "";
        internal static readonly byte[] Info = new byte[0];
        internal static readonly byte[] PkgInfo = new byte[0];
    }
}
