using System.IO;
using System.Xml;
using Xunit;
using ZALNOLIA.Updater.Utility;

namespace Updater.Tests
{
    /// <summary>
    /// The config patch an update carries (configUpdates.xml): a modify changes a value the site kept
    /// at its default, or any value when forced; the extra patch (UpdateExtra.xml) left in the client's folder.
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

        [Fact]
        public void RemovingASettingTheConfigNoLongerHoldsKeepsTheOtherChanges()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hup-" + Path.GetRandomFileName())).FullName;
            string config = Path.Combine(dir, "app.config");
            File.WriteAllText(config, "<configuration><appSettings><add key=\"k\" value=\"old\" /></appSettings></configuration>");
            string script = Path.Combine(dir, "configUpdates.xml");
            File.WriteAllText(script,
                "<configUpdates><remove path=\"configuration/appSettings\" tagName=\"add\" keyName=\"key\" keyValue=\"gone\" />" +
                "<add path=\"configuration/appSettings\" name=\"\" key=\"n\" value=\"new\" valueName=\"value\" /></configUpdates>");

            new CConfigUpdate(config, script).DoConfigUpdate();

            var document = new XmlDocument();
            document.Load(config);
            Assert.Equal("<appSettings><add key=\"k\" value=\"old\" /><add key=\"n\" value=\"new\" /></appSettings>",
                document.SelectSingleNode("/configuration/appSettings").OuterXml);
        }

        [Fact]
        public void ExtraUpdateBesideTheClientFolderIsAppliedAndRemoved()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hup-" + Path.GetRandomFileName())).FullName;
            string client = Directory.CreateDirectory(Path.Combine(dir, "Client")).FullName;
            Directory.CreateDirectory(Path.Combine(dir, "UpdaterProgramme"));
            File.WriteAllText(Path.Combine(client, "app.config"), "<configuration><appSettings><add key=\"k\" value=\"old\" /></appSettings></configuration>");
            File.WriteAllText(Path.Combine(client, "UpdateExtra.xml"),
                "<update_extra><edit_attr filename=\"app.config\" xpath=\"/configuration/appSettings/add[@key='k']/@value\" w_value=\"new\" /></update_extra>");

            CExtraUpdater.CheckAndRunExtraUpdate(Path.Combine(dir, "UpdaterProgramme") + Path.DirectorySeparatorChar);

            var document = new XmlDocument();
            document.Load(Path.Combine(client, "app.config"));
            Assert.Equal("new", document.SelectSingleNode("/configuration/appSettings/add[@key='k']/@value").Value);
            Assert.False(File.Exists(Path.Combine(client, "UpdateExtra.xml")));
        }

        [Theory]
        [InlineData("edit", "add", 1, "<appSettings><add value=\"v\" /></appSettings>")]
        [InlineData("edit_el", "n", 2, "<appSettings><note type=\"n\" value=\"v\" /></appSettings>")]
        public void ExtraEditsAddTheirElementOnceHoldingItsValue(string edit, string name, int runs, string expected)
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hup-" + Path.GetRandomFileName())).FullName + Path.DirectorySeparatorChar;
            File.WriteAllText(dir + "app.config", "<configuration><appSettings /></configuration>");
            File.WriteAllText(dir + "UpdateExtra.xml",
                "<update_extra><" + edit + " filename=\"app.config\" xpath=\"/configuration/appSettings\" name=\"" + name + "\" w_value=\"v\" /></update_extra>");

            for (int run = 0; run < runs; run++)
            {
                CExtraUpdater.CheckAndRunExtraUpdate(dir, dir + "UpdateExtra.xml");
            }

            var document = new XmlDocument();
            document.Load(dir + "app.config");
            Assert.Equal(expected, document.SelectSingleNode("/configuration/appSettings").OuterXml);
        }
    }
}
