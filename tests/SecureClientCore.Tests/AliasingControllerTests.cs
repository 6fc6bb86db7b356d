using System.IO;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// Alias terms for a delivery (CSecureClientAliasingController over the aliasing library, part 016): the
    /// delivery's SRC folder names the client in aliasing_definition_file.xml; the client's terms (SRC\Clients\name)
    /// override the shared ones (SRC\Shared), keywords are replaced, and the result is also written beside the
    /// delivery as AliasingManifest.xml. Paths are built with backslashes as the controller does (MONO_IOMAP=all).
    /// </summary>
    public class AliasingControllerTests
    {
        private static string NewDelivery()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        [Fact]
        public void ClientTermsInTheRequestedLanguageOverrideTheSharedTerms()
        {
            var root = NewDelivery();
            var src = Directory.CreateDirectory(Path.Combine(root, "SRC")).FullName;
            File.WriteAllText(Path.Combine(src, "aliasing_definition_file.xml"),
                "<aliasing><client title=\"Acme\"/><languages>" +
                "<language name=\"en\" used=\"1\" def=\"1\">English</language><language name=\"fr\" used=\"1\">Francais</language>" +
                "</languages></aliasing>");
            // The aliasing library reads <path>.xml, or <path>_<language>.xml when there is one.
            var shared = Directory.CreateDirectory(Path.Combine(src, "Shared")).FullName;
            File.WriteAllText(Path.Combine(shared, ".xml"),
                "<aliasing><keywords><word><name>exam</name><singular>test</singular><plural>tests</plural></word></keywords>" +
                "<messages><client><message><name>start</name><script>Start the [exam]</script></message>" +
                "<message><name>finish</name><script>Finish</script></message></client></messages></aliasing>");
            var client = Directory.CreateDirectory(Path.Combine(src, "Clients", "Acme")).FullName;
            File.WriteAllText(Path.Combine(client, "_fr.xml"),
                "<aliasing><keywords/><messages><client><message><name>finish</name><script>Terminer</script></message></client></messages></aliasing>");

            var controller = new CSecureClientAliasingController();
            var terms = controller.UpdateAliasingFile(root + "\\delivery.xml", "fr", "Standard", false);

            Assert.Equal("Acme", controller.ClientName);
            Assert.Contains("Start the Test", terms);
            Assert.Contains("Terminer", terms);
            Assert.DoesNotContain(">Finish<", terms);
            Assert.Equal(terms, File.ReadAllText(Path.Combine(root, "AliasingManifest.xml")));
        }

        [Fact]
        public void DeliveryWithoutAnAliasingDefinitionIsRefused()
        {
            var root = NewDelivery();

            var error = Assert.Throws<CCoreException>(() =>
                new CSecureClientAliasingController().UpdateAliasingFile(root + "\\delivery.xml", string.Empty, "Standard", false));

            Assert.Equal((int)EErrorCodes.AliasingDefinitionFileNotFound, error.ErrorCode);
        }
    }
}
