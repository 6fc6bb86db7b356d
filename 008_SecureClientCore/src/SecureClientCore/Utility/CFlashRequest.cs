/*
 * Parses a request document, takes Name from an attribute of the root element, and builds
 * Arguments from the text of one selected node. When that node is missing or empty, Arguments is
 * still non-null but holds no loaded XML.
 */
using System.Xml;
using SecureClientCore.Data.Services.MultipleKeycodes;

namespace SecureClientCore.Utility {
    public class CFlashRequest {

        public string Name { get; set; }

        public CFlashArguments Arguments { get; set; }

        public CFlashRequest( string request ) { 
            XmlNode dataNode;
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;

            document.LoadXml( request );

            dataNode = document.SelectSingleNode( mz.btt(126351) );
            if(( dataNode != null) && (dataNode.SelectSingleNode( mz.btt(126363) ) != null) && ( dataNode.SelectSingleNode( mz.btt(126363) ).InnerText != string.Empty ) ) {
                // This text goes through the decrypting constructor.
                this.Arguments = new CFlashArguments( dataNode.SelectSingleNode( mz.btt(126363) ).InnerText );
            }
            if( this.Arguments == null ) {
                this.Arguments = new CFlashArguments();
            }
            Name = "";
            if( ( document.DocumentElement != null ) ) {
                Name = document.DocumentElement.Attributes[mz.btt(126370)].Value;
            }
        }
    }
}
