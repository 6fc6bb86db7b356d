namespace ZALNOLIA.Updater.Remote
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Xml;

    using ZALNOLIA.Updater.Utility;
    using ZALNOLIA.Utilities.Logging;

    /// <summary>
    /// What the update providers share: the store that updates are saved to, and the reading of the
    /// versions list (Version elements) that the update services answer with.
    /// </summary>
    internal abstract class AppUpdateProviderServiceBase
    {
        protected readonly IStorage _storage;

        protected AppUpdateProviderServiceBase(IStorage storage)
        {
            _storage = storage;
        }

        protected decimal[] ParseVersionXml(string stringXml)
        {
            var versions = new List<decimal>();

            if (string.IsNullOrEmpty(stringXml))
            {
                return versions.ToArray();
            }

            var xmlReader = new XmlTextReader(new StringReader(stringXml)) { DtdProcessing = DtdProcessing.Prohibit };

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element
                    && xmlReader.LocalName == "Version")
                {
                    versions.Add(decimal.Parse(xmlReader.ReadString(), NumberStyles.Float, CultureInfo.InvariantCulture));
                }
            }

            xmlReader.Close();

            CLog.WriteDebug("Number of versions: " + versions.Count.ToString(CultureInfo.InvariantCulture));

            versions.Sort();
            return versions.ToArray();
        }
    }
}
