using System.Linq;
using System.Xml.Linq;
using SecureClientCore.Data;
using SecureClientCore.Utility;
using Surpass.Common.Encryption;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// The next item of a stored branching section, asked of the JavaScript bridge as the page asks it: the bridge reads the
    /// section's rules and the candidate's responses from the stored structure and picks through 013.
    /// Uses the configured local database.
    /// </summary>
    [Collection(LocalStoreCollection.Name)]
    public class QuestionPickerFromCoreTests
    {
        // section 1 is branching: Q1, then Q2 only if Q1 was answered A, then Q3
        private const string BranchingStructure =
            "<assessmentDetails>" +
            "<AssessmentDetails><Section Id=\"1\" IsBranchingSection=\"true\" />" +
            "<ExtendedXml><branching><xxl version=\"1.0\"><group name=\"S1\" sectionID=\"1\">" +
            "<presentation item=\"Q1\"/>" +
            "<presentation item=\"Q2\"><condition>getResponse(\"Q1\")=\"A\"</condition></presentation>" +
            "<presentation item=\"Q3\"/>" +
            "</group></xxl></branching></ExtendedXml></AssessmentDetails>" +
            "<assessment><section id=\"1\">" +
            "<item id=\"Q1\" version=\"1\"><CandidateResponse><p id=\"Q1\"><s id=\"1\"><c id=\"1\" typ=\"10\">" +
            "<i id=\"1\" ac=\"A\" sl=\"{0}\"/><i id=\"2\" ac=\"B\" sl=\"{1}\"/>" +
            "</c></s></p></CandidateResponse></item>" +
            "<item id=\"Q2\" version=\"1\"/><item id=\"Q3\" version=\"1\"/>" +
            "</section></assessment></assessmentDetails>";

        [Theory]
        [InlineData("A", "Q2")]
        [InlineData("B", "Q3")]
        public void NextItemOfAStoredBranchingSectionFollowsTheCandidatesAnswer(string q1Answer, string expectedItem)
        {
            IData data = LocalExamTests.Store();
            string keycode = LocalExamTests.StoreDownloadedExam(data, 4713,
                string.Format(BranchingStructure, q1Answer == "A" ? 1 : 0, q1Answer == "B" ? 1 : 0));
            try
            {
                using (var communications = new CCommunications(new CConstantsFactory().GetConstants(), false, null,
                           LocalExamTests.LocalExam(data, keycode, 4713), null, new StandardEncryption(false), new ExamMarkerController(),
                           new CQuestionPickerAdapterFactory(), null, new CommandLineArgs.CommandLineArgs(), null, new CommunicationsTests.OfflineConnection(), null, null, null, null, null, null, null))
                {
                    var answer = XElement.Parse(communications.GetNextQuestionBase(1, "Q1")).Element("full");

                    Assert.Equal("0", (string)answer.Attribute("errorCode"));
                    Assert.Equal("0", answer.Descendants("IsEndOfSection").Single().Value);
                    Assert.Equal(new[] { expectedItem },
                        answer.Descendants("NextItem").Where(item => !item.HasElements && item.Value.Length > 0).Select(item => item.Value));
                }
            }
            finally
            {
                data.DeleteExam(keycode);
            }
        }
    }
}
