namespace Aliasing.LIB.AliasTerms.Collections
{
    using Aliasing.LIB.AliasTerms.Model;
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Collection of messages
    /// </summary>
    public class CMessageCollection
    {
        /// <summary>
        /// List of messages
        /// </summary>
        private List<CMessage> m_messages;

        /// <summary>
        /// Index keyed by message name. Only AddMessage fills it, so the lookups fall back to the list
        /// for messages set through the Messages property or loaded by XmlSerializer.
        /// </summary>
        private Dictionary<string, CMessage> m_messageDictionary;

        /// <summary>
        /// Initializes a new instance of the CMessageCollection class.
        /// </summary>
        public CMessageCollection()
        {
            this.m_messages = new List<CMessage>();
            m_messageDictionary = new Dictionary<string, CMessage>();
        }

        /// <summary>
        /// Gets or sets the message collection
        /// </summary>
        [XmlElement("message")]
        public List<CMessage> Messages
        {
            get { return this.m_messages; }
            set { this.m_messages = value; }
        }

        /// <summary>
        /// Add message to the messages collection
        /// </summary>
        /// <param name="message">message to add</param>
        public void AddMessage(CMessage message)
        {
            if (null == message)
            {
                throw new ArgumentNullException("message");
            }

            m_messages.Add(message);
            // A repeated name overwrites the index entry while the list keeps every copy, so the
            // last added message wins.
            if (m_messageDictionary.ContainsKey(message.Name))
            {
                m_messageDictionary[message.Name] = message;
            }
            else
            {
                // A null Name makes Dictionary.Add throw ArgumentNullException after the message
                // has already been added to the list.
                m_messageDictionary.Add(message.Name, message);
            }
        }
        /// <summary>
        /// Gets alias message 
        /// </summary>
        /// <param name="messageName">name of the alias message to get</param>
        public string GetMessageByName(string messageName)
        {
            // A null messageName makes ContainsKey throw ArgumentNullException. An unknown name
            // returns an empty string.
            CMessage found = FindMessage(messageName);
            return found == null ? string.Empty : found.Message;
        }
        /// <summary>
        /// Gets the message PDF style 
        /// </summary>
        /// <param name="messageName">name of the message to get its PDF style</param>
        public string GetPDFStyleByName(string messageName)
        {
            // Same lookup rules as GetMessageByName, so a missing name gives an empty style rather
            // than null.
            CMessage found = FindMessage(messageName);
            return found == null ? string.Empty : found.PDFName;
        }

        private CMessage FindMessage(string messageName)
        {
            if (m_messageDictionary.ContainsKey(messageName))
            {
                return m_messageDictionary[messageName];
            }

            return m_messages.FindLast(m => m != null && m.Name == messageName);
        }
    }
}
