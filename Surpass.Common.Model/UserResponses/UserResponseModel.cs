/*
 * Collects the pages of a user's responses, keeping only pages with at least one scene that has
 * components. ParseUserResponse works on a loaded XDocument and rebuilds the list, while ReadXml
 * streams from a reader and appends to it. Both fill the same ItemResponses list, which is created
 * once and never replaced.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Surpass.Common.Model.ItemResponses.Page;
using Surpass.Common.Model.UserResponses.Interfaces;

namespace Surpass.Common.Model.UserResponses
{
    [XmlRoot("assessmentDetails")]
    public class UserResponseModel : IUserResponse, IItemResponse, IXmlSerializable
    {
        public UserResponseModel()
        {
            ItemResponses = new List<ResponsePageModel>();
        }

        public IEnumerable<ResponsePageModel> ParseUserResponse(XDocument document)
        {
            if (document == null)
                throw new ArgumentNullException("document");

            // Descendants finds "p" elements at any depth. The list is cleared first, so repeated
            // calls do not pile up pages.
            var pages = document.Descendants("p").ToList();
            ItemResponses.Clear();

            pages.ForEach(p =>
            {
                var pageResponse = Utility.Xml.XmlSeralisation.XmlSerialisation.Deserialize<ResponsePageModel>(p.ToString());

                if (pageResponse.Scenes.Count > 0)
                    ItemResponses.Add(pageResponse);
            });

            // Returns the ItemResponses list itself, not a copy.
            return ItemResponses;
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema() { return null; }

        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            reader.MoveToContent();

            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            reader.Read();

            // Runs to the end of the reader, not just to the root's end tag. A page read leaves
            // the reader on or past that page's end, and every other node is passed with one Read.
            // Unlike ParseUserResponse, pages are appended to whatever is already in the list.
            while (!reader.EOF)
            {
                if (reader.IsStartElement())
                {
                    if (reader.Name == "p")
                    {
                        var page = new ResponsePageModel();
                        page.ReadXml(reader);

                        if (page.Scenes.Count > 0)
                            ItemResponses.Add(page);
                    }
                    else
                        reader.Read();
                }
                else
                    reader.Read();
            }
        }
        public void WriteXml(XmlWriter writer)
        {
            throw new NotImplementedException();
        }
        #endregion

        public IList<ResponsePageModel> ItemResponses { get; private set; }
    }
}
