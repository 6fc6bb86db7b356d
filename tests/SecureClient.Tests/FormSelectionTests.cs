using System;
using System.IO;
using ZALNOLIA.Surpass.SecureClient;
using ZALNOLIA.Surpass.SecureClient.SurpassViewer;
using Xunit;

namespace SecureClient.Tests
{
    /// <summary>The window the program opens first (FormService.CreateForm through the Bootstrapper).</summary>
    public class FormSelectionTests
    {
        [Fact]
        public void Started_by_the_launcher_with_a_keycode_the_program_opens_the_exam_form_on_the_delivery_page()
        {
            using (var program = new ProgramForms("-e -l=ABCD1234"))
            {
                var form = Assert.IsType<SecureClientChromiumForm>(program.MainForm);
                var browser = program.BrowserOf(form);

                Assert.True(program.WaitForPage(browser));
                Assert.EndsWith("ClientApp/delivery/index.html", browser.Address);
                Assert.Equal("ABCD1234", program.CommandLineArgs.KeyCode);
            }
        }

        [Fact]
        public void With_a_viewer_address_the_program_opens_the_viewer_on_that_address()
        {
            string page = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "viewer-page.html");
            File.WriteAllText(page, "<html><head><title>Viewer page</title></head><body>Viewed</body></html>");
            string url = new Uri(page).AbsoluteUri;

            using (var program = new ProgramForms("-e -n=" + url))
            {
                var viewer = Assert.IsType<SurpassViewerForm>(program.MainForm);
                var browser = program.BrowserOf(viewer);

                Assert.True(program.WaitForPage(browser));
                Assert.Equal(url, browser.Address);
            }
        }
    }
}
