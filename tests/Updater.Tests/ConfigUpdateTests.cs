using System.IO;
using System.Xml;
using Xunit;
using ZALNOLIA.Updater.Utility;

namespace Updater.Tests
{
    /// <summary>
    /// The config patch an update carries (configUpdates.xml): a modify changes a value the site kept
    /// at its default, or any value when forced.
    /// </summary>
    public class ConfigUpdateTests
    {
        [Theory]
        [InlineData("default", "false", "new")]
        [InlineData("site", "false", "site")]
        [InlineData("site", "true", "new")]
        public void ModifyChangesDefaultOrForcedValuesOnly(string current, string force, string expected)
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hup-" + Path.GetRandomFileName())).FullName;
            string config = Path.Combine(dir, "app.config");
            File.WriteAllText(config, "<configuration><appSettings><add key=\"k\" value=\"" + current + "\" /></appSettings></configuration>");
            string script = Path.Combine(dir, "configUpdates.xml");
            File.WriteAllText(script,
                "<configUpdates><modify path=\"configuration/appSettings\" tagName=\"add\" keyName=\"key\" keyValue=\"k\" " +
                "valueName=\"value\" defaultValue=\"default\" newValue=\"new\" forceChange=\"" + force + "\" /></configUpdates>");

            new CConfigUpdate(config, script).DoConfigUpdate();

            var document = new XmlDocument();
            document.Load(config);
            Assert.Equal(expected, document.SelectSingleNode("/configuration/appSettings/add[@key='k']/@value").Value);
        }
    }
}
