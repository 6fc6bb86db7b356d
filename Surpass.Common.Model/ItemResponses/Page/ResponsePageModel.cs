/*
 * Reads one "p" page of a response: its id, then each "s" scene through ResponseSceneModel,
 * keeping only scenes that ended up with components. UserResponseModel reads pages through this
 * class, either directly or by deserialising page elements through a helper, and drops pages left
 * with no scenes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Surpass.Common.Model.ItemResponses.Page.Scene;
using Surpass.Common.Utility.Xml.Shared;

namespace Surpass.Common.Model.ItemResponses.Page
{
    [XmlRoot("p")]
    public class ResponsePageModel : IXmlSerializable
    {
        public ResponsePageModel()
        {
            Scenes = new List<ResponseSceneModel>();
        }

        public string Id { get; set; }

        public List<ResponseSceneModel> Scenes { get; set; }
        #region IXmlSerializable
        #region GetSchema
        public XmlSchema GetSchema()
        {
            return null;
        }
        #endregion

        #region ReadXml
        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            // Skips any declaration or whitespace to reach the page element before reading its id.
            reader.MoveToContent();
            Id = reader.GetAttributeValue<string>("id");
            if (reader.IsEmptyElement)
            {
                // Moves past a self-closing page so that a caller's loop does not get stuck on it.
                reader.Read();
                return;
            }

            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    if (reader.Name == "s")
                    {
                        var scene = new ResponseSceneModel();

                        scene.ReadXml(reader);

                        // A scene whose components were all of unhandled types is dropped; for
                        // example, a scene with no typ="10" component.
                        if (scene.Components.Count > 0)
                            Scenes.Add(scene);
                    }
                }
                else if (reader.Name == "p")
                    break;

            }
        }
        #endregion

        #region WriteXml
        public void WriteXml(XmlWriter writer)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion
    }
}
