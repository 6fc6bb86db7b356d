using System.IO;
using Aliasing.LIB;
using Xunit;

namespace Libraries.Tests
{
    public class AliasingTests
    {
        [Fact]
        public void ClientTermsOverrideSharedTermsAndKeywordsAreReplaced()
        {
            var dir = NewFolder();
            File.WriteAllText(Path.Combine(dir, "shared.xml"),
                "<aliasing><keywords><word><name>exam</name><singular>test</singular><plural>tests</plural></word></keywords>" +
                "<messages><client><message><name>start</name><script>Start the [exam]</script></message>" +
                "<message><name>finish</name><script>Finish</script></message></client></messages>" +
                "<errors><error id='5'>The [exam(l)] could not be loaded</error></errors></aliasing>");
            File.WriteAllText(Path.Combine(dir, "client.xml"),
                "<aliasing><keywords/><messages><client><message><name>finish</name><script>Hand in</script></message></client></messages></aliasing>");

            var manager = ManagerReading(dir);

            var terms = manager.GetAliasTermsAsXmlString(string.Empty, false);
            Assert.Contains("Start the Test", terms);
            Assert.Contains("Hand in", terms);
            Assert.DoesNotContain(">Finish<", terms);
            Assert.Equal("The test could not be loaded", manager.GetAliasError(string.Empty, 5));
        }

        [Fact]
        public void PackageTermsAreNotServedFromTheCentralTermsOfTheSameLanguage()
        {
            var dir = NewFolder();
            File.WriteAllText(Path.Combine(dir, "shared.xml"),
                "<aliasing><keywords/><messages><message><name>title</name><script>Central title</script></message></messages></aliasing>");
            File.WriteAllText(Path.Combine(dir, "packageShared.xml"),
                "<aliasing><keywords/><messages><message><name>title</name><script>Package title</script></message></messages></aliasing>");

            var manager = ManagerReading(dir);
            manager.SharedPathForPackage = Path.Combine(dir, "packageShared");
            manager.ClientPathForPackage = Path.Combine(dir, "packageClient");

            Assert.Equal("Central title", manager.GetAliasTerm(string.Empty, false, string.Empty, "title", false));
            Assert.Equal("Package title", manager.GetAliasTerm(string.Empty, false, string.Empty, "title", true));
            Assert.Equal("Central title", manager.GetAliasTerm(string.Empty, false, string.Empty, "title", false));
        }

        [Fact]
        public void AClientFileWithoutMessagesLeavesTheSharedMessages()
        {
            var dir = NewFolder();
            File.WriteAllText(Path.Combine(dir, "shared.xml"),
                "<aliasing><keywords/><messages><message><name>start</name><script>Start</script></message></messages></aliasing>");
            File.WriteAllText(Path.Combine(dir, "client.xml"),
                "<aliasing><errors><error id='7'>Not found</error></errors></aliasing>");

            var manager = ManagerReading(dir);

            Assert.Equal("Start", manager.GetAliasTerm(string.Empty, "start"));
            Assert.Equal("Not found", manager.GetAliasError(string.Empty, 7));
        }

        private static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        /// <summary>The aliasing manager reading shared.xml and client.xml of the folder.</summary>
        private static IAliasingManager ManagerReading(string dir)
        {
            var manager = CAliasingManager.Instance;
            manager.SharedPath = Path.Combine(dir, "shared");
            manager.ClientPath = Path.Combine(dir, "client");
            return manager;
        }
    }
}
