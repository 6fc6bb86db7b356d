/*
 * Gives Word and Excel paths; the factory interface supplies which locator to use, so callers can
 * swap it.
 */
using System.Windows.Forms;
using Microsoft.Win32;

namespace SecureClientCore.DocumentLauncher
{
    public interface IOfficeLocator
    {
        string GetWordPath();
        string GetExcelPath();   
    }

    public interface IOfficeLocatorFactory
    {
        IOfficeLocator GetOfficeLocator();
    }

    internal static class EmbeddedBytes 
    {
        public static readonly byte[] Data;
    }
}
