/*
 * Loads a request string as XML and answers typed lookups against the root's child nodes, each
 * matched by the value of one fixed attribute. The first constructor first tries to decrypt the
 * request with StandardEncryption, configured from the constants factory, and falls back to the
 * raw text when decryption throws FormatException. The second constructor parses the text as-is.
 * Each getter that returns a value also records it in m_list under the requested name, and
 * GetAttributes renders that record as text. A null request loads nothing, which leaves
 * m_argumentsXml and m_list null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SecureClientCore.Logging;

using System.Windows.Forms;
using System.Text;
using Surpass.Common.Encryption;

namespace SecureClientCore.Utility {
    public class CFlashArguments: IFlashArguments {
        /// <summary>
        /// Static and public, so all instances share it, and replacing it changes the constants
        /// used for every later decryption.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        private XmlDocument m_argumentsXml = null;
        /// <summary>
        /// Keys stay unique because addToList replaces an existing entry.
        /// </summary>
        private readonly Dictionary<String, Object> m_list;

        public CFlashArguments(string flashRequest = null) {
            if( flashRequest != null ) {
                String allXml = "";
               
                m_list = new Dictionary<string, object>();
                try {
                    allXml = decryptFlashRequest( flashRequest );
                } catch( FormatException ex ) {
                    Logger.GetInstance().LogException( ex, mz.btt(125614), mz.btt(125620), 173 );
                    // A FormatException is taken to mean the request was not encrypted, so the
                    // original text is parsed directly.
                    allXml = flashRequest;
                } catch( Exception ex ) {
                    Logger.GetInstance().LogCriticalError( ex.Message, mz.btt(125614), mz.btt(125620), 198 );
                    // Any other decryption failure is logged and raised as
                    // FlashRequestDecryptionFailed, wrapping the caught exception's inner
                    // exception.
                    throw new CCoreException( ex.InnerException, EErrorCodes.FlashRequestDecryptionFailed );      
                }
                loadXml( allXml );
            }
        }

        /// <summary>
        /// The bool is never read; calling this overload is what skips decryption.
        /// </summary>
        public CFlashArguments( String aFlashRequest, bool notEncrpted ) {
            m_list = new Dictionary<string, object>();
            loadXml( aFlashRequest );
        }

        public string GetAttributes() {
            String myAttr = null;
            StringBuilder SourceCodeInfo = new StringBuilder();
            try {
                foreach( KeyValuePair<string, object> pair in this.m_list ) {
                    myAttr = pair.Value.ToString();
                    // A longer value keeps the 58 characters starting at index 3, plus a fixed
                    // suffix. A 59- or 60-character value makes Substring throw, and the catch
                    // below returns only the lines built so far.
                    if(( myAttr ).Length > 58 ) {
                        myAttr = myAttr.Substring( 3, 58 ) + mz.btt(126212);
                    }
                    SourceCodeInfo.AppendLine( mz.btt(126216) + pair.Key + mz.btt(126223) + myAttr );
                }
            } catch( Exception ex ) {
                Logger.GetInstance().LogException( ex, mz.btt(126230), mz.btt(126244), 6 );
            }
            return SourceCodeInfo.ToString();
        }

        public int GetIntArg( String attributeName ) {
            int value;
            // GetStringArg records the text first, then a successful parse overwrites that entry
            // with the int: "42" gives 42, while "4x2" throws InvalidIntegerArgument.
            if( !Int32.TryParse( GetStringArg( attributeName ), out value ) ) {
                throw new CCoreException( EErrorCodes.InvalidIntegerArgument );
            } else {
                addToList( attributeName, value );
                return value;
            }
        }

        public string GetXmlArg( String attributeName ) {
            String value = "";
            // The loop never stops early, so when names repeat the last match wins; with no match
            // the result is the empty string.
            foreach( XmlNode node in m_argumentsXml.DocumentElement.ChildNodes ) {
                if( node.Attributes[mz.btt(126452)].Value == attributeName ) {
                    value = node.InnerXml;
                }
            }
            if( value == null ) {
                throw new Exception();
            }
            addToList( attributeName, value );
            return value;
        }
        public string GetStringArg( String attributeName ) {
            String value = "";
            foreach( XmlNode node in m_argumentsXml.DocumentElement.ChildNodes ) {
                if( node.Attributes[mz.btt(126459)].Value == attributeName ) {
                    // InnerText drops child markup, unlike GetXmlArg and GetInnerXmlArg, which
                    // return InnerXml.
                    value = node.InnerText;
                }
            }
            if( value == null ) {
                throw new Exception();
            }
            addToList( attributeName, value );
            return value;
        }

        public string GetInnerXmlArg( String attributeName ) {
            String value = "";
            foreach( XmlNode node in m_argumentsXml.DocumentElement.ChildNodes ) {
                if( node.Attributes[mz.btt(126462)].Value == attributeName ) {
                    value = node.InnerXml;
                }
            }
            if( value == null ) {
                throw new Exception();
            }
            addToList( attributeName, value );
            return value;
        }

        public bool GetBoolArg( String attributeName ) {
            // Uses ordinal, case-sensitive string equality against one fixed string.
            return GetStringArg( attributeName ) == mz.btt(126341);
        }

        public XmlNode GetFirstChildOfArgument( String attributeName ) {
            XmlNode node = null;
            // Unlike the other getters, this stops at the first match and throws when nothing
            // matches or the matching node has no child.
            foreach( XmlNode n in m_argumentsXml.DocumentElement.ChildNodes ) {
                if( n.Attributes[mz.btt(126344)].Value == attributeName ) {
                    node = n.FirstChild;
                    break;
                }
            }
            if( node == null ) {
                throw new Exception();
            }
            this.addToList( attributeName, node );
            return node;

        }

        private String decryptFlashRequest( String encryptedRequest ) {
            // A new StandardEncryption is built per call from whatever ConstantsFactory holds at
            // that moment.
            StandardEncryption enc = new StandardEncryption( ConstantsFactory.GetConstants().ENCRYPT_FLEX_CALLS );
            return enc.Decrypt( encryptedRequest );
        }
        /// <summary>
        /// Removing before adding makes a repeated lookup overwrite its entry instead of throwing
        /// on a duplicate key.
        /// </summary>
        private void addToList( String key, Object value ) {
            if( m_list.ContainsKey( key ) ) {
                m_list.Remove( key );
            }
            m_list.Add( key, value );
        }

        private void loadXml( String xml ) {
            m_argumentsXml = new XmlDocument();
            // A null XmlResolver keeps LoadXml from resolving external DTDs or entities.
            m_argumentsXml.XmlResolver = null;
            m_argumentsXml.LoadXml( xml );
        }

    }
}
