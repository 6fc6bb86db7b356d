using System;
using System.Linq;
using System.Xml.Linq;
using SecureClientCore.Local;
using SecureClientCore.Utility;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// Marking a section on the client (ExamMarkerController.GetSectionPercentage, as CLocalExamHTML calls it): each
    /// answered item of the section is marked against its page (read through the local exam), its mark written back
    /// into the structure, and the section's percentage worked out from the marks. The local exam is a stand-in that
    /// serves the pages.
    /// </summary>
    public class ExamMarkerControllerTests
    {
        // A multiple choice page (A is the answer) and a gap fill page (Paris).
        private const string McqPage =
            "<P ID=\"3P101\" ver=\"1\"><S ID=\"1\"><C ID=\"1\" typ=\"10\" wei=\"1\">" +
            "<I ID=\"1\" ac=\"A\" cor=\"1\"/><I ID=\"2\" ac=\"B\" cor=\"0\"/></C></S></P>";

        private const string GapFillPage =
            "<P ID=\"3P102\" ver=\"1\"><S ID=\"1\"><C ID=\"1\" typ=\"11\" wei=\"1\"><I ID=\"1\" ans=\"Paris\"/></C></S></P>";

        private static string McqResponse(int selected) =>
            "<userData><p id=\"3P101\"><s id=\"1\"><c id=\"1\">" +
            "<i id=\"1\" sl=\"" + (selected == 1 ? 1 : 0) + "\"/><i id=\"2\" sl=\"" + (selected == 2 ? 1 : 0) + "\"/>" +
            "</c></s></p></userData>";

        private static string GapFillResponse(string text) =>
            "<userData><p id=\"3P102\"><s id=\"1\"><c id=\"1\"><i id=\"1\">" + text + "</i></c></s></p></userData>";

        private static XDocument Structure(int mcqChoice, string gapFillText) => XDocument.Parse(
            "<exam><assessment name=\"Geography\">" +
            "<section id=\"1\" name=\"Capitals\" sectionPassType=\"UserMark\" passLevelValue=\"50\">" +
            "<item id=\"3P101\" name=\"Capital\" version=\"1\" totalMark=\"2\" type=\"1\" markingType=\"0\" userAttempted=\"1\">" +
            McqResponse(mcqChoice) + "</item>" +
            "<item id=\"3P102\" name=\"Spell\" version=\"1\" totalMark=\"3\" type=\"1\" markingType=\"0\" userAttempted=\"1\">" +
            GapFillResponse(gapFillText) + "</item>" +
            "</section></assessment></exam>");

        private static ILocalExam LocalExam() => new InterfaceFake<ILocalExam>()
            .On(nameof(ILocalExam.GetDecryptedPageXML), a => (string)a[0] == "3P101" ? McqPage : GapFillPage)
            .Object;

        private static IConstantsFactory Constants() => new InterfaceFake<IConstantsFactory>()
            .On(nameof(IConstantsFactory.GetConstants), _ => new InterfaceFake<IConstants>()
                .On("get_" + nameof(IConstants.HTML_MARKING_MAX_DEGREES_PARALLELIZATION_DEFAULT), __ => 2)
                .Object)
            .Object;

        [Theory]
        [InlineData(1, "Paris", 100, "2", "3")]
        [InlineData(1, "Lyon", 40, "2", "0")]
        [InlineData(2, "Paris", 60, "0", "3")]
        [InlineData(2, "Lyon", 0, "0", "0")]
        public void SectionPercentageComesFromTheItemsMarkedAgainstTheirPages(int mcqChoice, string gapFillText,
            decimal percentage, string mcqMark, string gapFillMark)
        {
            var structure = Structure(mcqChoice, gapFillText);
            var saved = ExamMarkerController.ConstantsFactory;
            ExamMarkerController.ConstantsFactory = Constants();
            try
            {
                var result = new ExamMarkerController().GetSectionPercentage(structure, "1", LocalExam());

                Assert.Equal(percentage, result.UserPercentage);
            }
            finally
            {
                ExamMarkerController.ConstantsFactory = saved;
            }

            var marks = structure.Descendants("item").ToDictionary(i => (string)i.Attribute("id"), i => decimal.Parse((string)i.Attribute("actualUserMark")));
            Assert.Equal(decimal.Parse(mcqMark), marks["3P101"]);
            Assert.Equal(decimal.Parse(gapFillMark), marks["3P102"]);
        }

        [Fact]
        public void ResponseToAnotherPageIsNotMarked()
        {
            var structure = Structure(1, "Paris");
            var localExam = new InterfaceFake<ILocalExam>()
                .On(nameof(ILocalExam.GetDecryptedPageXML), _ => McqPage)
                .Object;
            var saved = ExamMarkerController.ConstantsFactory;
            ExamMarkerController.ConstantsFactory = Constants();
            try
            {
                var error = Assert.Throws<AggregateException>(() => new ExamMarkerController().GetSectionPercentage(structure, "1", localExam));

                Assert.Contains("do not match", error.Flatten().InnerExceptions.Single().Message);
            }
            finally
            {
                ExamMarkerController.ConstantsFactory = saved;
            }
        }

        [Fact]
        public void ScaleScoresOfTheMarkedStructureAreReadTheSameOnAMachineWithADecimalComma()
        {
            var structure = XDocument.Parse("<ExtendedXml><Branching><ScaleScoreItem><RawScore>1.5</RawScore><ScaleScore>42.5</ScaleScore>" +
                "<TagScore>0.25</TagScore></ScaleScoreItem></Branching></ExtendedXml>");
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var item = ExamMarkingReader.GetInstance().GetMarkingSpecification(structure).ScaleScoreMappings.Single();

                Assert.Equal(new decimal?[] { 1.5m, 42.5m, 0.25m }, new decimal?[] { item.RawScore, item.ScaleScore, item.TagScore });
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
