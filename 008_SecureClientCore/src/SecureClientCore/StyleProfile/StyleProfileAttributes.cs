/*
 * Holds the delivery horizontal alignment of a style profile, taken from a DeliveryWindowPosition
 * attribute in manifest XML, from a nullable enum value, or left at Centre. Missing values fall
 * back to Centre, while an unrecognised name in the XML throws from Enum.Parse.
 */
namespace SecureClientCore.StyleProfile
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    using SecureClientCore.Utility;

    public class StyleProfileAttributes
    {
        private const EDeliveryHorizontalAlignment DefaultAlignment = EDeliveryHorizontalAlignment.Centre;

        private readonly IEnumerable<XElement> m_attributeNode;

        private EDeliveryHorizontalAlignment m_deliveryHorizontalAlignment = DefaultAlignment;

        public StyleProfileAttributes()
        {
        }

        public StyleProfileAttributes(IEnumerable<XElement> attributeNode)
        {
            var node = attributeNode as XElement[] ?? attributeNode.ToArray();
            // An empty sequence keeps Centre and leaves m_attributeNode null, so attributes are
            // read only when at least one element exists.
            if (!node.Any())
            {
                return;
            }

            m_attributeNode = node;

            readStyleProfileAttributeProperties();
        }

        public StyleProfileAttributes(EDeliveryHorizontalAlignment? horizontalAlignment)
        {
            var alignment = DefaultAlignment;
            // IsDefined rejects numeric values with no named member; for example, a value cast
            // from 99 yields Centre.
            if (horizontalAlignment.HasValue && Enum.IsDefined(typeof(EDeliveryHorizontalAlignment), (int)horizontalAlignment.Value))
            {
                alignment = horizontalAlignment.Value;
            }

            m_deliveryHorizontalAlignment = alignment;
        }

        public virtual EDeliveryHorizontalAlignment DeliveryHorizontalAlignment => m_deliveryHorizontalAlignment;

        private void readStyleProfileAttributeProperties()
        {
            string deliveryHorizontalAlignment = m_attributeNode.GetAttributeValue<string>("DeliveryWindowPosition");
            // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not a
            // member, such as "centre".
            m_deliveryHorizontalAlignment = deliveryHorizontalAlignment == null
                ? DefaultAlignment : (EDeliveryHorizontalAlignment)Enum.Parse(typeof(EDeliveryHorizontalAlignment), deliveryHorizontalAlignment);
        }
    }
}
