using System.Linq;
using System.Xml.Linq;
using Surpass.Common.Model.UserResponses;
using Surpass.Common.Utility.Xml.XDocument;
using Surpass.Common.Utility.Xml.XmlDocument;
using Surpass.Common.Utility.Xml.XmlSeralisation;
using Xunit;

namespace Libraries.Tests
{
    public class XmlAndModelTests
    {
        public class Candidate
        {
            public string Name { get; set; }
            public int Score { get; set; }
        }

        [Fact]
        public void SafeParseReadsXmlButRefusesADocumentType()
        {
            Assert.Equal("exam", XDocumentZalnolia.SafeParse("<exam id='1'/>").Root.Name.LocalName);
            Assert.Equal("exam", XmlDocumentZalnolia.SafeLoadXml("<exam id='1'/>").DocumentElement.Name);
            const string withEntity = "<!DOCTYPE x [<!ENTITY e 'boom'>]><x>&e;</x>";
            Assert.ThrowsAny<System.Xml.XmlException>(() => XDocumentZalnolia.SafeParse(withEntity));
            Assert.ThrowsAny<System.Xml.XmlException>(() => XmlDocumentZalnolia.SafeLoadXml(withEntity));
        }

        [Fact]
        public void SerialisedObjectDeserialisesToTheSameValues()
        {
            var xml = XmlSerialisation.Serialize(new Candidate { Name = "Ann", Score = 7 });
            var back = XmlSerialisation.Deserialize<Candidate>(xml);
            Assert.Equal("Ann", back.Name);
            Assert.Equal(7, back.Score);
        }

        [Fact]
        public void CandidateResponseKeepsOnlyPagesWithMultipleChoiceScenes()
        {
            var document = XDocument.Parse(
                "<assessmentDetails>" +
                "<p id='101P1'><s id='1' ua='1' um='1'><c id='1' typ='10' wei='1' ua='1' um='1'>" +
                "<i id='1' sl='1' ac='A' ca='1'/><i id='2' sl='0' ac='B' ca='0'/></c></s></p>" +
                "<p id='101P2'><s id='1' ua='0' um='0'><c id='1' typ='20'/></s></p>" +
                "</assessmentDetails>");

            var pages = new UserResponseModel().ParseUserResponse(document).ToList();

            var page = Assert.Single(pages);
            Assert.Equal("101P1", page.Id);
            var component = Assert.Single(Assert.Single(page.Scenes).Components);
            Assert.Equal(2, component.Items.Count);
        }

        [Fact]
        public void SelfClosingScenesAndComponentsDoNotSwallowTheNextScene()
        {
            var responses = XmlSerialisation.Deserialize<UserResponseModel>(
                "<assessmentDetails><p id='101P1'><s id='1'/>" +
                "<s id='2'><c id='1' typ='10'/></s>" +
                "<s id='3'><c id='1' typ='10'><i id='1' sl='1' ac='A' ca='1'/></c></s></p></assessmentDetails>");

            var page = Assert.Single(responses.ItemResponses);

            Assert.Equal(new[] { 2, 3 }, page.Scenes.Select(s => s.Id));
        }

        [Fact]
        public void MarksWrittenWithADecimalPointAreReadOnACommaDecimalMachine()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var component = new Surpass.Common.Model.ItemResponses.Page.Components.ResponseMcqComponentModel();
                using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader("<c id='1' wei='1.5' ua='1' um='0.5'/>")))
                {
                    reader.MoveToContent();
                    component.ReadXml(reader);
                }

                Assert.Equal(1.5, component.Weight);
                Assert.Equal(0.5, component.UserMark);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
