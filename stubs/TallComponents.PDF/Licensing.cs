// Stand-in for TallComponents.Licensing (TallPDF.NET), written from the callers in
// ZALNOLIA.SecureAssess.Core.DocumentReport. The stand-in needs no licence; it keeps the keys it is given.
using System.Collections.Generic;

namespace TallComponents.Licensing
{
    public static class LicenseCollection
    {
        private static readonly Dictionary<string, string> Keys = new Dictionary<string, string>();

        public static void Add(string product, string key)
        {
            lock (Keys)
            {
                Keys[product] = key;
            }
        }
    }
}
