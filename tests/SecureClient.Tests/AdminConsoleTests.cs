using System;
using ZALNOLIA.Surpass.SecureClient;
using Xunit;

namespace SecureClient.Tests
{
    /// <summary>The admin console: launched from the exam page, it opens its local page and binds its JS object.</summary>
    public class AdminConsoleTests
    {
        [Fact]
        public void The_exam_page_opens_the_admin_console_whose_JS_object_answers_the_console_page()
        {
            using (var program = new ProgramForms("-e -l=ABCD1234"))
            {
                var examBrowser = program.BrowserOf(program.MainForm);
                Assert.True(program.WaitForPage(examBrowser));

                var launch = program.Evaluate(examBrowser, "ApplicationCoreWrapper.launchAdminConsole()");
                Assert.True(launch.Success, launch.Message);

                Assert.True(program.Ui.WaitFor(() => program.OpenForm<SecureClientAdminConsoleForm>() != null, TimeSpan.FromSeconds(10)));
                var console = program.OpenForm<SecureClientAdminConsoleForm>();
                var consoleBrowser = program.BrowserOf(console);
                Assert.True(program.WaitForPage(consoleBrowser));
                Assert.EndsWith("ClientApp/adminconsole/index.html", consoleBrowser.Address);

                var version = program.Evaluate(consoleBrowser, "AdminConsoleWrapper.getProductVersion()");
                Assert.True(version.Success, version.Message);
                Assert.Equal("23.01", version.Result);
            }
        }
    }
}
