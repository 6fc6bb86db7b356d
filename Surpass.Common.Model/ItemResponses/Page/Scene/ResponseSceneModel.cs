/*
 * Reads one "s" scene: its id, attempted flag and mark, then each "c" component whose typ is
 * handled. Only multiple choice components (typ 10) are built. Any other component is skipped, and
 * the loop passes over its contents. The caller must leave the reader on the scene's start
 * element, since no MoveToContent is done here.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Surpass.Common.Model.ItemResponses.Page.Components;
using Surpass.Common.Utility.Xml.Shared;

namespace Surpass.Common.Model.ItemResponses.Page.Scene
{
    [XmlRoot("s")]
    public class ResponseSceneModel : IXmlSerializable
    {
        public ResponseSceneModel()
        {
            Components = new List<ResponseComponentModel>();
        }

        #region public properties
        public int Id { get; set; }
        public bool UserAttempted { get; set; }
        public double UserMark { get; set; }

        public List<ResponseComponentModel> Components { get; set; }
        #endregion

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
            Id = reader.GetAttributeValue<int>("id");
            UserAttempted = reader.GetAttributeValue<bool>("ua");
            UserMark = reader.GetAttributeValue<double>("um");

            // A self-closing scene has no children and no end tag, so without this return the loop
            // would run past it.
            if (reader.IsEmptyElement)
            {
                return;
            }

            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    if (reader.Name == "c")
                    {
                        // A missing typ gives None, so the component is skipped.
                        var componentType = reader.GetAttributeValue("typ", EComponentType.None);

                        switch (componentType)
                        {
                            // For example, typ="10" matches here. typ="20" matches nothing, and
                            // only its end tag is seen later; that tag is not "s", so it does not
                            // stop the loop.
                            case EComponentType.MultipleChoice:
                                {
                                    var component = new ResponseMcqComponentModel();
                                    component.ReadXml(reader);
                                    Components.Add(component);
                                    break;
                                }
                        }
                    }
                }
                else if (reader.Name == "s")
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
        public enum EComponentType
        {
            None = 0,
            MultipleChoice = 10
        }
    }
}
