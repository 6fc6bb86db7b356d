using System;
using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.QuestionPicker;
using Surpass.BusinessLogic.QuestionPicker.Framework;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;
using Surpass.Common.Model.UserResponses;
using Xunit;

namespace BusinessLogic.Tests
{
    public class QuestionPickerTests
    {
        // Section 1: Q1, then Q2 only if Q1 was answered A, then Q3, then the group Q4+Q5.
        private const string BranchingXml =
            "<xxl version=\"1.0\"><group name=\"S1\" sectionID=\"1\">" +
            "<presentation item=\"Q1\"/>" +
            "<presentation item=\"Q2\"><condition>getResponse(\"Q1\")=\"A\"</condition></presentation>" +
            "<presentation item=\"Q3\"/>" +
            "<presentation><presentation item=\"Q4\"/><presentation item=\"Q5\"/></presentation>" +
            "</group></xxl>";

        private static ExamSection BranchingSection(string xml, int sectionId = 1) => new ExamSection
        {
            SectionId = sectionId,
            IsBranching = true,
            ExtendedData = new ExtendedExamSessionData { BranchingXMLData = xml }
        };

        // The candidate's responses as the client reads them: Q1 answered with the given letter.
        private static UserResponseModel Responses(string q1Answer)
        {
            var model = new UserResponseModel();
            model.ParseUserResponse(XDocument.Parse(
                "<assessmentDetails><p id=\"Q1\"><s id=\"1\"><c id=\"1\" typ=\"10\">" +
                "<i id=\"1\" ac=\"A\" sl=\"" + (q1Answer == "A" ? "1" : "0") + "\"/>" +
                "<i id=\"2\" ac=\"B\" sl=\"" + (q1Answer == "B" ? "1" : "0") + "\"/>" +
                "</c></s></p></assessmentDetails>"));
            return model;
        }

        [Theory]
        [InlineData(null, null, "Q1")]
        [InlineData("Q1", "A", "Q2")]
        [InlineData("Q1", "B", "Q3")]
        [InlineData("Q2", "A", "Q3")]
        public void GetNextItemFollowsTheBranchingRule(string currentItem, string q1Answer, string expectedItem)
        {
            var response = new QuestionPicker().GetNextItem(BranchingSection(BranchingXml), Responses(q1Answer), currentItem);

            Assert.Equal(new[] { expectedItem }, response.NextItems.Select(i => i.ItemId));
            Assert.False(response.IsItemGroup);
            Assert.False(response.IsEndOfSection);
        }

        [Fact]
        public void GetNextItemGivesAGroupAndThenTheEndOfTheSection()
        {
            var picker = new QuestionPicker();

            var group = picker.GetNextItem(BranchingSection(BranchingXml), Responses("A"), "Q3");
            var end = picker.GetNextItem(BranchingSection(BranchingXml), Responses("A"), "Q5");

            Assert.Equal(new[] { "Q4", "Q5" }, group.NextItems.Select(i => i.ItemId));
            Assert.True(group.IsItemGroup);
            Assert.True(end.IsEndOfSection);
            Assert.Empty(end.NextItems);
        }

        [Fact]
        public void GetNextItemEndsTheSectionWithoutResponsesToCheck()
        {
            var response = new QuestionPicker().GetNextItem(BranchingSection(BranchingXml), null, "Q1");

            Assert.True(response.IsEndOfSection);
        }

        [Theory]
        [InlineData("")]
        [InlineData("<xxl><group sectionID=\"2\"><presentation item=\"Q1\"/></group></xxl>")]
        [InlineData("<notBranching/>")]
        public void GetNextItemRejectsBranchingXmlWithoutRulesForTheSection(string xml)
        {
            Assert.Throws<InvalidBranchingXmlException>(() =>
                new QuestionPicker().GetNextItem(BranchingSection(xml), new UserResponseModel(), (string)null));
        }

        [Fact]
        public void GetNextItemRejectsAConditionThatIsNotAnExpression()
        {
            var xml = BranchingXml.Replace("getResponse(\"Q1\")=\"A\"", "getResponse(\"Q1\")=\"A\" and");

            var error = Assert.Throws<InvalidBranchingConditionException>(() =>
                new QuestionPicker().GetNextItem(BranchingSection(xml), new UserResponseModel(), (string)null));
            Assert.Equal("Q2", error.ItemId);
        }

        [Fact]
        public void GetNextItemNeedsExactlyOnePickerType()
        {
            var both = BranchingSection(BranchingXml);
            both.IsAdaptive = true;
            var neither = new ExamSection { SectionId = 1 };

            Assert.Throws<ArgumentException>(() => new QuestionPicker().GetNextItem(both, new UserResponseModel(), "Q1"));
            Assert.Throws<QuestionPickerException>(() => new QuestionPicker().GetNextItem(neither, new UserResponseModel(), "Q1"));
        }

        [Fact]
        public void GetNextItemEndsTheSectionWhenASkippedRuleHasNoItems()
        {
            var xml = BranchingXml.Replace("<presentation item=\"Q2\"><condition>", "<presentation><condition>");

            var response = new QuestionPicker().GetNextItem(BranchingSection(xml), Responses("B"), "Q1");

            Assert.True(response.IsEndOfSection);
        }
    }
}
