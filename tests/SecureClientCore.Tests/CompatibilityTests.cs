using System.Data;
using System.Linq;
using System.Xml;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// The start-up compatibility check with the program's settings: on this machine the operating system rule (Windows
    /// only) fails, so the check fails and the diagnostics screen's rows are the requirements not met, and only those.
    /// </summary>
    public class CompatibilityTests
    {
        [Fact]
        public void DiagnosticsRowsAreTheRequirementsThisMachineFails()
        {
            var compatibility = new CCompatibilityInformation();

            var failedCaptions = compatibility.SystemCompatibilityTestResult.DocumentElement.ChildNodes.Cast<XmlElement>()
                .Where(test => test["TestPassed"].InnerText == "0")
                .Select(test => test["Caption"].InnerText)
                .ToList();
            DataTable rows = compatibility.getResultData();

            Assert.True(compatibility.SystemCompatibilityFailedStatus);
            Assert.Contains("Operating System", failedCaptions);
            Assert.DoesNotContain("RAM", failedCaptions);
            Assert.DoesNotContain(".NET Framework", failedCaptions);
            Assert.Equal(failedCaptions, rows.Rows.Cast<DataRow>().Select(row => (string)row["Caption"]));
        }
    }
}
