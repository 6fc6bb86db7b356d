/*
 * Holds the recording details of one candidate "i" element and writes them back in the same
 * i/data/h shape. The constructor reads attributes from the item, from its first "data" child and
 * from that child's first "h" child. Serialise rebuilds those three levels with the same attribute
 * names, so an item read and then written keeps its values.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.VoiceCapture
{
    using System.Linq;
    using System.Xml.Linq;
    using Surpass.Common.Utility.Xml;
    using Utility;

    public class VoiceCaptureItem
    {
        public VoiceCaptureItem(XElement element)
        {
            // Each missing integer attribute defaults to 0.
            this.FileType = element.GetAttributeValue("coU", 0);
            this.Id = element.GetAttributeValue("id", 0);
            this.RecordDurationInMs = element.GetAttributeValue("rcD", 0);
            this.Upi = element.GetAttributeValue("upI", 0);
            this.Att = element.GetAttributeValue("att", 0);

            // First needs at least one "data" child here and at least one "h" child below it, and
            // it throws InvalidOperationException when either is absent.
            var rootData = element.Elements("data").First();
            Sr = rootData.GetAttributeValue("sr", 0);
            Uc = rootData.GetAttributeValue("uc", 0);

            var waveFormData = rootData.Elements("h").First();
            // Only the "v" attribute of the waveform element is kept, and WaveForm is null when
            // that attribute is absent.
            WaveForm = waveFormData.GetAttributeValue<string>("v", null);
        }

        public int Sr { get; set; }
        public int Id { get; set; }
        public int Upi { get; set; }
        public int Att { get; set; }
        public int Uc { get; set; }
        public int RecordDurationInMs { get; set; }
        public int FileType { get; set; }
        public string WaveForm { get; set; }

        public XElement Serialise()
        {
            var result = new XElement("i");

            result.Add(new XAttribute("id", Id));
            result.Add(new XAttribute("rcD", RecordDurationInMs));
            result.Add(new XAttribute("upI", Upi));
            result.Add(new XAttribute("coU", FileType));
            result.Add(new XAttribute("att", Att));

            result.Add(this.SerialiseDataElement());

            return result;
        }

        private XElement SerialiseDataElement()
        {
            var result = new XElement("data");

            result.Add(new XAttribute("uc", Uc));
            result.Add(new XAttribute("sr", Sr));
            result.Add(this.SerialiseWaveFormElement());

            return result;
        }

        private XElement SerialiseWaveFormElement()
        {
            var result = new XElement("h");

            result.Add(new XAttribute("v", this.WaveForm));

            return result;
        }
    }
}
