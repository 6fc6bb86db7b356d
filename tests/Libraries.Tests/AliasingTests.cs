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
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            File.WriteAllText(Path.Combine(dir, "shared.xml"),
                "<aliasing><keywords><word><name>exam</name><singular>test</singular><plural>tests</plural></word></keywords>" +
                "<messages><client><message><name>start</name><script>Start the [exam]</script></message>" +
                "<message><name>finish</name><script>Finish</script></message></client></messages>" +
                "<errors><error id='5'>The [exam(l)] could not be loaded</error></errors></aliasing>");
            File.WriteAllText(Path.Combine(dir, "client.xml"),
                "<aliasing><keywords/><messages><client><message><name>finish</name><script>Hand in</script></message></client></messages></aliasing>");

            var manager = CAliasingManager.Instance;
            manager.SharedPath = Path.Combine(dir, "shared");
            manager.ClientPath = Path.Combine(dir, "client");

            var terms = manager.GetAliasTermsAsXmlString(string.Empty, false);
            Assert.Contains("Start the Test", terms);
            Assert.Contains("Hand in", terms);
            Assert.DoesNotContain(">Finish<", terms);
            Assert.Equal("The test could not be loaded", manager.GetAliasError(string.Empty, 5));
        }
    }
}
