/*
 * Entry kinds that RGE.WriteOPIM writes by name; the first Text entry fixes its index file.
 */
namespace PSTConverterWizard
{
    internal enum OPIMType
    {
        Text,
        Directory,
        Info,
        PkgInfo,
    }
}
