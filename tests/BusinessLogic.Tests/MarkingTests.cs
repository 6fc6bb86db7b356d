using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.Exceptions;
using Surpass.BusinessLogic.Marking.ExamMarking;
using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt;
using Surpass.BusinessLogic.Marking.PageMarking;
using Surpass.BusinessLogic.Marking.SectionMarking;
using Surpass.Common.Model.Exams.Grading;
using Surpass.Common.Model.Exams.LOBoundaries;
using Surpass.Common.Model.Exams.ScaleScoring;
using Surpass.Common.Model.Sections.Enums;
using Xunit;

namespace BusinessLogic.Tests
{
    public class MarkingTests
    {
        // A multiple choice page: option A is the answer.
        private const string McqPage =
            "<P ID=\"3P101\" ver=\"1\"><S ID=\"1\"><C ID=\"1\" typ=\"10\" wei=\"1\">" +
            "<I ID=\"1\" ac=\"A\" cor=\"1\"><FONT>Paris</FONT></I>" +
            "<I ID=\"2\" ac=\"B\" cor=\"0\"><FONT>Lyon</FONT></I>" +
            "<I ID=\"3\" ac=\"C\" cor=\"0\"><FONT>Nice</FONT></I>" +
            "</C></S></P>";

        // A multiple response page: A and C are the answers; maM is the marking method.
        private const string MultipleResponsePage =
            "<P ID=\"3P103\" ver=\"1\"><S ID=\"1\"><C ID=\"1\" typ=\"10\" wei=\"1\" maM=\"{0}\">" +
            "<I ID=\"1\" ac=\"A\" cor=\"1\"/><I ID=\"2\" ac=\"B\" cor=\"0\"/><I ID=\"3\" ac=\"C\" cor=\"1\"/>" +
            "</C></S></P>";

        // A gap fill page: either answer, case is ignored.
        private const string GapFillPage =
            "<P ID=\"3P102\" ver=\"1\"><S ID=\"1\"><C ID=\"1\" typ=\"11\" wei=\"1\">" +
            "<I ID=\"1\" ans=\"Paris\u00acParee\"/>" +
            "</C></S></P>";

        private static XElement McqResponse(string pageId, params int[] selected) =>
            new XElement("p", new XAttribute("id", pageId),
                new XElement("s", new XAttribute("id", "1"),
                    new XElement("c", new XAttribute("id", "1"),
                        Enumerable.Range(1, 3).Select(i => new XElement("i",
                            new XAttribute("id", i), new XAttribute("sl", selected.Contains(i) ? "1" : "0"))))));

        private static XElement GapFillResponse(string text) =>
            new XElement("p", new XAttribute("id", "3P102"),
                new XElement("s", new XAttribute("id", "1"),
                    new XElement("c", new XAttribute("id", "1"),
                        new XElement("i", new XAttribute("id", "1"), text))));

        private static decimal MarkPage(string pageXml, XElement response) =>
            new PageMarker().MarkPage(XElement.Parse(pageXml), response, 1m).Mark;

        // The exam as the marker reads it: two sections, each item holding the page mark (a
        // fraction of its total) and grade boundaries on the percentage (passLevelType 1).
        private static XElement ExamStructure(decimal mcqMark, decimal gapFillMark) =>
            XElement.Parse(string.Format(CultureInfo.InvariantCulture,
                "<exam><assessment name=\"Geography\">" +
                "<section id=\"1\" name=\"Capitals\" passLevelValue=\"0\" passLevelType=\"0\" itemsToMark=\"0\">" +
                "<item id=\"3P101\" name=\"Capital\" version=\"1\" totalMark=\"3\" userMark=\"{0}\" markingType=\"0\" viewingTime=\"30\" userAttempted=\"1\"/>" +
                "</section>" +
                "<section id=\"2\" name=\"Spelling\" passLevelValue=\"0\" passLevelType=\"0\" itemsToMark=\"0\">" +
                "<item id=\"3P102\" name=\"Spell\" version=\"1\" totalMark=\"2\" userMark=\"{1}\" markingType=\"0\" viewingTime=\"20\" userAttempted=\"1\"/>" +
                "</section></assessment>" +
                "<gradeBoundaryData><gradeBoundaries passLevelType=\"1\" adjustedGradeBoundaries=\"0\">" +
                "<grade modifier=\"lt\" value=\"60\" description=\"Fail\"/>" +
                "<grade modifier=\"gt\" value=\"60\" description=\"Pass\"/>" +
                "<grade modifier=\"gt\" value=\"90\" description=\"Distinction\"/>" +
                "</gradeBoundaries></gradeBoundaryData></exam>", mcqMark, gapFillMark));

        // The specification the client builds for a first marking (ExamMarkingReader).
        private static MarkingSpecification ClientSpecification() => new MarkingSpecification
        {
            PassPercentage = -1.0m,
            MarkingMethodology = EExamMarkingMethodolgy.RawScore,
            ScaleScoreMappings = new List<ScaleScoreItem>(),
            ScaleScoreType = ScaleScoreType.Percentage,
            IrtSettings = IrtSettings.Default
        };

        [Theory]
        [InlineData(1, "Paris", 5, 100, true, "Distinction")]
        [InlineData(1, "Lyon", 3, 60, true, "Pass")]
        [InlineData(2, "Paris", 2, 40, false, "Fail")]
        public void MarkExamGivesTotalPassAndGradeFromThePageMarks(int mcqChoice, string gapFillText,
            decimal expectedMark, decimal expectedPercentage, bool expectedPass, string expectedGrade)
        {
            var mcqMark = MarkPage(McqPage, McqResponse("3P101", mcqChoice));
            var gapFillMark = MarkPage(GapFillPage, GapFillResponse(gapFillText));

            var result = new ExamMarker(2, 1, 0, false)
                .MarkExam(ExamStructure(mcqMark, gapFillMark), null, null, ClientSpecification());

            Assert.Equal(5m, result.TotalMark);
            Assert.Equal(expectedMark, result.UserMark);
            Assert.Equal(expectedPercentage, result.ExamPercentage);
            Assert.Equal(expectedPass, result.PassValue);
            Assert.Equal(expectedGrade, result.Grade);
            Assert.Equal(new[] { 1, 2 }, result.SectionResults.Select(s => s.Id));
            Assert.Equal(expectedPass ? "1" : "0", result.ResultData.Attribute("passValue").Value);
        }

        [Fact]
        public void MarkExamFailsAnExamWithASectionOutcomeOfFail()
        {
            var structure = ExamStructure(1, 1);
            structure.Descendants("section").First().SetAttributeValue("outcome", (int)ESectionOutcome.Fail);

            var result = new ExamMarker(2, 1, 0, false).MarkExam(structure, null, null, ClientSpecification());

            Assert.False(result.PassValue);
            Assert.Equal("Fail", result.Grade);
        }

        [Fact]
        public void MarkExamWithLearningOutcomesKeepsTheSectionResults()
        {
            var specification = ClientSpecification();
            specification.LearningOutcome = new LearningOutcome();

            var result = new ExamMarker(2, 1, 0, false).MarkExam(ExamStructure(1, 1), null, null, specification);

            Assert.Equal(new[] { 1, 2 }, result.SectionResults.Select(s => s.Id));
        }

        // One best-of section marking its top itemsToMark items of 10 marks each.
        private static XElement BestOfStructure(int itemsToMark, params string[] idMarkNonScored) =>
            XElement.Parse("<exam><assessment name=\"x\"><section id=\"1\" name=\"s\" passLevelValue=\"0\" passLevelType=\"0\" itemsToMark=\"" + itemsToMark + "\">" +
                string.Concat(idMarkNonScored.Select(i => i.Split(' ')).Select(i => "<item id=\"" + i[0] + "\" name=\"i\" version=\"1\" totalMark=\"10\" userMark=\"" + i[1] +
                    "\" nonScored=\"" + i[2] + "\" markingType=\"0\" viewingTime=\"1\" userAttempted=\"1\"/>")) +
                "</section></assessment><gradeBoundaryData><gradeBoundaries passLevelType=\"1\" adjustedGradeBoundaries=\"0\">" +
                "<grade modifier=\"lt\" value=\"50\" description=\"Fail\"/><grade modifier=\"gt\" value=\"50\" description=\"Pass\"/>" +
                "</gradeBoundaries></gradeBoundaryData></exam>");

        [Fact]
        public void MarkExamBestOfIgnoresAnUnmarkedItemWhoseIdIsPartOfAMarkedOne()
        {
            var result = new ExamMarker(2, 1, 0, false).MarkExam(BestOfStructure(1, "3P1 0.2 0", "3P12 1 0"), null, null, ClientSpecification());

            Assert.Equal(new[] { "3P1" }, result.IgnoredItemList.Root.Elements("item").Select(i => i.Value));
        }

        [Fact]
        public void MarkExamBestOfLeavesOutNonScoredItems()
        {
            var result = new ExamMarker(2, 1, 0, false).MarkExam(BestOfStructure(2, "3P1 0.2 0", "3P2 0.5 0", "3P3 1 1"), null, null, ClientSpecification());

            Assert.Equal(7m, result.UserMark);
            Assert.Equal(20m, result.TotalMark);
        }

        [Theory]
        [InlineData(new[] { 1 }, 1)]
        [InlineData(new[] { 2 }, 0)]
        [InlineData(new int[0], 0)]
        public void MarkPageMarksASingleAnswerMultipleChoice(int[] selected, decimal expected)
        {
            var page = new PageMarker().MarkPage(XElement.Parse(McqPage), McqResponse("3P101", selected), 1m);

            Assert.Equal(expected, page.Mark);
            Assert.Equal(selected.Length > 0, page.Attempted);
        }

        [Theory]
        [InlineData("0", new[] { 1 }, 0.5)]
        [InlineData("0", new[] { 1, 3 }, 1)]
        [InlineData("0", new[] { 1, 2, 3 }, 0)]
        [InlineData("1", new[] { 1 }, 0)]
        [InlineData("1", new[] { 1, 3 }, 1)]
        public void MarkPageGivesPartOrNoMarksToAMultipleResponse(string markingMethod, int[] selected, decimal expected)
        {
            var page = string.Format(MultipleResponsePage, markingMethod);

            Assert.Equal(expected, MarkPage(page, McqResponse("3P103", selected)));
        }

        [Theory]
        [InlineData("Paris", 1)]
        [InlineData(" pArIs ", 1)]
        [InlineData("Paree", 1)]
        [InlineData("Lyon", 0)]
        public void MarkPageMarksAGapFillAgainstEachAcceptedAnswer(string text, decimal expected)
        {
            Assert.Equal(expected, MarkPage(GapFillPage, GapFillResponse(text)));
        }

        [Fact]
        public void MarkPageRejectsAResponseForAnotherPage()
        {
            Assert.Throws<Exception>(() => MarkPage(McqPage, McqResponse("3P999", 1)));
        }

        [Fact]
        public void MarkPageSerialisesTheMarkedResponse()
        {
            var page = new PageMarker().MarkPage(XElement.Parse(McqPage), McqResponse("3P101", 1), 2m, true);

            Assert.Equal(2m, page.AwardedMark);
            var option = page.CandidateResponseXML.Descendants("i").First();
            Assert.Equal("1", option.Attribute("sl").Value);
            Assert.Equal("A", option.Attribute("ac").Value);
            Assert.Equal("1", option.Attribute("ca").Value);
        }

        // A section of two scored items (3 of 4 marks) and one non-scored item.
        private static XElement SectionStructure(string sectionAttributes) =>
            XElement.Parse(
                "<assessment><section id=\"7\" " + sectionAttributes + ">" +
                "<item id=\"a\" userMark=\"1\" totalMark=\"2\"/>" +
                "<item id=\"b\" userMark=\"0.5\" totalMark=\"2\"/>" +
                "<item id=\"c\" userMark=\"1\" totalMark=\"6\" nonScored=\"1\"/>" +
                "</section></assessment>");

        [Theory]
        [InlineData("sectionPassType=\"1\" valueType=\"1\" lowerValue=\"70\" upperValue=\"70\"", ESectionOutcome.Passed)]
        [InlineData("sectionPassType=\"1\" valueType=\"1\" lowerValue=\"80\" upperValue=\"80\"", ESectionOutcome.Failed)]
        [InlineData("sectionPassType=\"1\" valueType=\"1\" lowerValue=\"50\" upperValue=\"90\"", ESectionOutcome.NoValue)]
        [InlineData("sectionPassType=\"1\" valueType=\"0\" lowerValue=\"3\" upperValue=\"3\"", ESectionOutcome.Passed)]
        [InlineData("valueType=\"0\" lowerValue=\"4\" upperValue=\"4\"", ESectionOutcome.Failed)]
        public void MarkSectionGivesTheOutcomeFromTheThresholds(string sectionAttributes, ESectionOutcome expected)
        {
            var result = new SectionMarker().MarkSection(SectionStructure(sectionAttributes), 7);

            Assert.Equal(expected, result.Outcome);
        }

        [Fact]
        public void MarkSectionOnUserMarkFailsMarksBelowThePassLevelAndReportsThePercentage()
        {
            var result = new SectionMarker().MarkSectionForMarkingDetails(
                SectionStructure("sectionPassType=\"0\" passLevelValue=\"50\""), 7);

            Assert.Equal(ESectionOutcome.Failed, result.Outcome);
            Assert.Equal(75m, result.UserPercentage);
            Assert.Equal(3m, result.UserMark);
            Assert.Equal(4m, result.TotalMark);
        }

        [Fact]
        public void MarkSectionRejectsAnUnknownSection()
        {
            Assert.Throws<Exception>(() => new SectionMarker().MarkSection(SectionStructure(""), 8));
        }

        // One item of 10 marks; the pass mark is the fail boundary, in marks (passLevelType 0) or
        // a percentage (1). The close boundary is 5 percentage points (type 1).
        [Theory]
        [InlineData(1, 60, 0.56, true)]
        [InlineData(1, 60, 0.50, false)]
        [InlineData(0, 6, 0.56, true)]
        [InlineData(0, 6, 0.50, false)]
        public void MarkExamFlagsAFailWithinTheCloseBoundary(int passLevelType, decimal passMark, decimal userMark, bool expectedClose)
        {
            var structure = XElement.Parse(string.Format(CultureInfo.InvariantCulture,
                "<exam><assessment name=\"x\"><section id=\"1\" name=\"s\" passLevelValue=\"0\" passLevelType=\"0\" itemsToMark=\"0\">" +
                "<item id=\"i1\" name=\"i\" version=\"1\" totalMark=\"10\" userMark=\"{2}\" markingType=\"0\" viewingTime=\"1\" userAttempted=\"1\"/>" +
                "</section></assessment><gradeBoundaryData><gradeBoundaries passLevelType=\"{0}\" adjustedGradeBoundaries=\"0\">" +
                "<grade modifier=\"lt\" value=\"{1}\" description=\"Fail\"/><grade modifier=\"gt\" value=\"{1}\" description=\"Pass\"/>" +
                "</gradeBoundaries></gradeBoundaryData></exam>", passLevelType, passMark, userMark));

            var result = new ExamMarker(2, 1, 5, false).MarkExam(structure, null, null, ClientSpecification());

            Assert.False(result.PassValue);
            Assert.Equal(expectedClose, result.CloseValue);
        }

        [Fact]
        public void MarkExamWithoutGradeBoundariesFails()
        {
            var structure = ExamStructure(1, 1);
            structure.Element("gradeBoundaryData").Remove();

            Assert.Throws<MarkingGradeBoundaryException>(() =>
                new ExamMarker(2, 1, 0, false).MarkExam(structure, null, null, ClientSpecification()));
        }

        [Fact]
        public void MarkExamWritesNewGradeBoundariesEditedByANameWithAnAmpersand()
        {
            var specification = ClientSpecification();
            specification.GradeBoundaries = new GradeBoundaries(false, new GradeBoundary("Fail", "lt", 50, true),
                new List<GradeBoundary> { new GradeBoundary("Pass", "gt", 50, true) }, "1", "Smith & Jones");
            var structure = ExamStructure(1, 1);

            new ExamMarker(2, 1, 0, false).MarkExam(structure, null, null, specification);

            Assert.Equal("Smith & Jones", structure.Descendants("gradeBoundaries").Last().Attribute("EditedUserName").Value);
        }

        // Weighted extended matching where right options may be shared (Many2One): both cities
        // are matched to France, one mark each, so matching both cities there is full marks.
        private const string SharedRightOptionMatchingPage =
            "<P ID=\"3P104\" ver=\"1\"><S ID=\"1\"><C ID=\"1\" typ=\"20\" wei=\"1\"><I ID=\"1\" gTy=\"21\"><Extension>" +
            "<v nam=\"MatchType\">Many2One</v>" +
            "<v nam=\"Left box\"><v nam=\"Text left\">Paris</v><v nam=\"Correct answers left\">1</v><v nam=\"Weighted marking left\">1</v></v>" +
            "<v nam=\"Left box\"><v nam=\"Text left\">Lyon</v><v nam=\"Correct answers left\">1</v><v nam=\"Weighted marking left\">1</v></v>" +
            "<v nam=\"Right box\"><v nam=\"Text right\">France</v><v nam=\"Correct answers right\"></v></v>" +
            "<v nam=\"Right box\"><v nam=\"Text right\">Spain</v><v nam=\"Correct answers right\"></v></v>" +
            "</Extension></I></C></S></P>";

        [Fact]
        public void MarkPageGivesAtMostFullMarksToAnExtendedMatchingWithASharedRightOption()
        {
            var response = new XElement("p", new XAttribute("id", "3P104"),
                new XElement("s", new XAttribute("id", "1"),
                    new XElement("c", new XAttribute("id", "1"),
                        new XElement("i", new XAttribute("id", "1"), new XElement("answers", "1\u00ac1")))));

            Assert.Equal(1m, MarkPage(SharedRightOptionMatchingPage, response));
        }

        [Theory]
        [InlineData("<C ID=\"1\" typ=\"16\" wei=\"1\"><I ID=\"1\" typ=\"16\"><FONT>Paris</FONT></I><I ID=\"2\" typ=\"17\" maI=\"1\" coD=\"1\" zoN=\"France\"/></C>")]
        [InlineData("<C ID=\"1\" typ=\"23\" wei=\"1\"/>")]
        public void MarkPageSerialisesAPageTheCandidateLeftUnanswered(string component)
        {
            var page = new PageMarker().MarkPage(XElement.Parse("<P ID=\"3P105\" ver=\"1\"><S ID=\"1\">" + component + "</S></P>"), null, 1m, true);

            Assert.Equal(0m, page.Mark);
            var serialised = page.CandidateResponseXML.Descendants("c").Single();
            Assert.Equal("0", serialised.Attribute("ua").Value);
        }

        [Fact]
        public void MarkPageSerialisesAVoiceRecordingWhereItIsReadBack()
        {
            var response = new XElement("p", new XAttribute("id", "3P106"),
                new XElement("s", new XAttribute("id", "1"),
                    new XElement("c", new XAttribute("id", "1"),
                        new XElement("i", new XAttribute("id", "1"), new XAttribute("rcD", "4000"),
                            new XElement("data", new XAttribute("sr", "44100"), new XAttribute("uc", "2"), new XElement("h", new XAttribute("v", "0,5,9")))))));

            var page = new PageMarker().MarkPage(XElement.Parse("<P ID=\"3P106\" ver=\"1\"><S ID=\"1\"><C ID=\"1\" typ=\"23\" wei=\"1\"/></S></P>"), response, 1m, true);

            var data = page.CandidateResponseXML.Descendants("data").Single();
            Assert.Equal(new[] { "44100", "2" }, new[] { (string)data.Attribute("sr"), (string)data.Attribute("uc") });
        }
    }
}
