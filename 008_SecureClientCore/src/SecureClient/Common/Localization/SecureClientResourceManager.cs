/*
 * Serves localized string tables embedded directly in one assembly and keeps one ResourceSet per
 * culture. InternalGetResourceSet checks the cache, then the embedded stream named for the
 * culture, and only then falls back to the standard ResourceManager search. AddResourceSet stores
 * new sets under a lock so that concurrent first loads share one cached set.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace SecureClient.Common.Localization
{
    public class SecureClientResourceManager : ResourceManager
    {
        /// <summary>
        /// Base name of the embedded tables; GetResourceFileName appends the culture, giving
        /// SecureClient.Common.Localization.Resources.Localization.nl.resources for "nl" and the
        /// name without ".nl" for the invariant culture.
        /// </summary>
        private const string LocalizationNamespace = "SecureClient.Common.Localization.Resources.Localization";

        public SecureClientResourceManager(Assembly assembly) : base(LocalizationNamespace, assembly)
        {
        }

        protected override ResourceSet InternalGetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents)
        {
            System.Resources.ResourceSet latestResourceSet = (ResourceSet)this.ResourceSets[culture];
            if (latestResourceSet != null)
            {
                return latestResourceSet;
            }

            var resourceFilename = GetResourceFileName(culture);
            // MainAssembly is the assembly passed to the constructor; a null stream means no table
            // is embedded for this culture.
            System.IO.Stream stream = MainAssembly.GetManifestResourceStream(resourceFilename);
            if (stream != null)
            {
                ResourceSet resourceSet = new ResourceSet(stream);
                AddResourceSet(this.ResourceSets, culture, ref resourceSet);
                return resourceSet;
            }

            return base.InternalGetResourceSet(culture, createIfNotExists, tryParents);
        }

        /// <summary>
        /// Adds the resource set to the cache under a lock. If a different resource set is already
        /// cached for the culture, that one is returned instead.
        /// </summary>
        private static void AddResourceSet(Hashtable resourceSets, CultureInfo culture, ref ResourceSet resourceSet)
        {
            Hashtable getResourceSetSyncObject() => resourceSets;

            bool lockWasTaken = false;
            try
            {
                Hashtable syncTable = getResourceSetSyncObject();

                // Checks the cache again under the lock: if another thread stored a set for this
                // culture first, the caller gets that set through ref instead of adding a second
                // one.
                System.Threading.Monitor.Enter(syncTable, ref lockWasTaken);
                ResourceSet lostrace = (ResourceSet)resourceSets[culture];
                if (lostrace != null)
                {
                    if (!object.Equals(lostrace, resourceSet))
                    {
                        resourceSet = lostrace;
                    }
                }
                else
                {
                    resourceSets.Add(culture, resourceSet);
                }
            }
            finally
            {
                if (lockWasTaken)
                {
                    System.Threading.Monitor.Exit(resourceSets);
                }
            }
        }
    }
}
