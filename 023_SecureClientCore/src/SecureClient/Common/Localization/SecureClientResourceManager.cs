/*
 * Loads localized string tables directly from the assembly's embedded resources and caches one
 * ResourceSet per culture in the base ResourceManager's ResourceSets table. Cultures without a
 * matching embedded stream fall back to the standard lookup. When two threads load the same
 * culture at once, the set stored first wins.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace SecureClient.Common.Localization
{
    public class SecureClientResourceManager : ResourceManager
    {
        private const string LocalizationNamespace = "SecureClient.Common.Localization.Resources.Localization";

        public SecureClientResourceManager(Assembly assembly)
            : base(LocalizationNamespace, assembly)
        { }

        protected override ResourceSet InternalGetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents)
        {
            ResourceSet resourceSet = (ResourceSet) ResourceSets[culture];
            if (resourceSet == null)
            {
                string resourceFileName = GetResourceFileName(culture);
                // GetResourceFileName builds the per-culture name, so each culture needs its own
                // embedded stream. A missing stream yields null here.
                Stream stream = MainAssembly.GetManifestResourceStream(resourceFileName);
                if (stream == null)
                {
                    // Only this fallback path honours tryParents and createIfNotExists. A found
                    // embedded stream is used as it is.
                    return base.InternalGetResourceSet(culture, createIfNotExists, tryParents);
                }

                resourceSet = new ResourceSet(stream);

                // resourceSet is passed by ref so that, if another thread stored a set first, this
                // method returns that stored set.
                AddResourceSet(ResourceSets, culture, ref resourceSet);
            }

            return resourceSet;
        }

        private static void AddResourceSet(Hashtable localResourceSets, CultureInfo culture, ref ResourceSet rs)
        {
            // If another thread added this culture, let it be.
            lock (localResourceSets)
            {
                var resourceSet = (ResourceSet) localResourceSets[culture];
                if (resourceSet != null)
                {
                    // The same instance means this set is already cached, so nothing is disposed.
                    if (!object.Equals(resourceSet, rs))
                    {
                        // we lost the race, clean up our resources
                        rs.Dispose();
                        rs = resourceSet;
                    }
                }
                else
                {
                    Debug.Assert(rs != null, "resource manager must not set a null ResourceSet");
                    localResourceSets.Add(culture, rs);
                }
            }
        }
    }
}
