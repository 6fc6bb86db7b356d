/*
 * Represents a file-attachment question that is never scored, so Mark always returns 0.
 * InjectCandidateResponse reads documents listed under the candidate's "i" elements into Items. It
 * decides Attempted from a ua attribute, or from whether any document exists when ua is absent.
 * FillModel passes Items to the result model, and Serialise writes them back as document elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.PageMarking.Rescoring.Internal;
using Surpass.BusinessLogic.Marking.Results;
using Surpass.BusinessLogic.Marking.Results.Model;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model.Components.FileAttach
{
    internal class FileAttach : MarkableComponent
    {
        public List<FileAttachItem> Items { get; set; }
        public FileAttach(XElement componentXml) : base(componentXml)
        {
            // Items starts empty, and each injection appends to it without clearing.
            Items = new List<FileAttachItem>();
            IsAttempted = false;
        }

        public override XElement Serialise()
        {
            var returnValue = new XElement("c");
            // The typ value comes from the component type enumeration, not from the XML read in.
            returnValue.Add(new XAttribute("typ", (int)EComponentType.FileAttach));
            returnValue.Add(new XAttribute("id", Id));
            returnValue.Add(new XAttribute("wei", Weight));
            returnValue.Add(new XAttribute("um", Mark()));
            returnValue.Add(new XAttribute("ua", SerialiseBool(Attempted)));
            var docs = new XElement("documents");
            docs.Add(Items.Select(x => x.Serialise()));
            returnValue.Add(docs);

            return returnValue;
        }

        public override bool Attempted
        {
            get { return IsAttempted; }
        }

        public bool HasData { get; internal set; }

        /// <summary>
        /// Always 0, whatever was attached.
        /// </summary>
        public  override decimal Mark()
        {
            return new decimal(0);
        }

        public override void InjectCandidateResponse(XElement candidateXmlDoc)
        {
            if (candidateXmlDoc != null)
            {
                // True when any "i" has a "documents" descendant with at least one "document"
                // child.
                HasData = candidateXmlDoc.Elements("i").Any(i => i.Descendants("documents").Elements("document").Any());
                // An explicit ua overrides HasData, and only "1" counts: ua="0" with documents
                // present still gives not attempted.
                IsAttempted = candidateXmlDoc.Attribute("ua") == null ? HasData : candidateXmlDoc.Attribute("ua").Value == "1";
        
                if (HasData)
                {
                    // Documents are read from every "i", the same way HasData is worked out,
                    // so no document that counts as data is left unloaded.
                    foreach (XElement element in candidateXmlDoc.Elements("i").Descendants("documents").Elements("document"))
                    {
                        this.Items.Add(new FileAttachItem(element));
                    }
                }
            }
        }

        public override void ApplyRescoringRule(RescoringComponentRule rule) { }

        public override void FillModel(ItemResultModel model, Page page, decimal mark, decimal totalMark)
        {
            model.FileAttachModel.Add(this.CreateFileAttachModel(page.Id, mark, totalMark));
        }

        private FileAttachResultModel CreateFileAttachModel(string pageId, decimal userMark, decimal totalMark)
        {
            var model = new FileAttachResultModel();
            SetBaseModelSettings(pageId, userMark, this, model, totalMark, EItemType.Question);
            // The same list instance is assigned, not a copy.
            model.Files = Items;
            return model;
        }

        private bool IsAttempted { get; set; }
    }

    public class FileAttachItem
    {
        /// <summary>
        /// Expects name, fileSize and id children; a missing child or non-numeric size or id
        /// throws. Content starts empty.
        /// </summary>
        public FileAttachItem(XElement element)
        {
            Name = element.Element("name").Value;
            Size = Convert.ToInt32(element.Element("fileSize").Value);
            Id = Convert.ToInt32(element.Element("id").Value);
            Content = string.Empty;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public int Size { get; set; }
        public string Content { get; set; }

        /// <summary>
        /// Content is not written, only name, size and id.
        /// </summary>
        public XElement Serialise()
        {
            var name = new XElement("name", Name);
            var size = new XElement("fileSize", Size);
            var id = new XElement("id", Id);

            return new XElement("document", name, size, id);
        }
    }
}
