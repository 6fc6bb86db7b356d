using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SecureClientCore.Utility;

namespace SecureClientCore.StyleProfile
{
    /// <summary>
    /// Holds the style profile attributes that are read from the manifest. Only the delivery window
    /// position is parsed. It is Centre unless a valid value is given.
    /// </summary>
    public class StyleProfileAttributes
    {
        private const EDeliveryHorizontalAlignment DefaultAlignment = EDeliveryHorizontalAlignment.Centre;

        /// <summary>
        /// The names of the style profile's attributes (&lt;attributes&gt;&lt;attribute name="..." value="..."/&gt;&lt;/attributes&gt;).
        /// </summary>
        private static class StyleAttribute
        {
            public const string DeliveryHorizontalAlignment = "DeliveryWindowPosition";
        }
        private readonly IEnumerable<XElement> m_attributeNode;
        private EDeliveryHorizontalAlignment m_deliveryHorizontalAlignment = DefaultAlignment;

        /// <summary>
        ///     Initializes a new instance of the <see cref="StyleProfileAttributes" /> class.
        /// </summary>
        public StyleProfileAttributes()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="StyleProfileAttributes" /> class.
        /// </summary>
        /// <param name="attributeNode">The attribute node.</param>
        public StyleProfileAttributes(IEnumerable<XElement> attributeNode)
        {
            // The input is materialised once so it is not enumerated twice. An empty sequence
            // keeps the Centre default.
            var elements = attributeNode as XElement[] ?? attributeNode.ToArray();
            if (!elements.Any()) return;

            m_attributeNode = elements;
            ParseStyleAttributes();
        }

        public StyleProfileAttributes(EDeliveryHorizontalAlignment? horizontalAlignment)
        {
            var alignment = DefaultAlignment;

            // IsDefined rejects values cast from out-of-range integers. For example,
            // (EDeliveryHorizontalAlignment)99 falls back to Centre.
            if (horizontalAlignment.HasValue && Enum.IsDefined(typeof(EDeliveryHorizontalAlignment), (int) horizontalAlignment.Value))
            {
                alignment = horizontalAlignment.Value;
            }
            m_deliveryHorizontalAlignment = alignment;
        }

        /// <summary>
        ///     Gets the delivery window horizontal alignment.
        /// </summary>
        /// <value>
        ///     The delivery horizontal alignment.
        /// </value>
        public virtual EDeliveryHorizontalAlignment DeliveryHorizontalAlignment => m_deliveryHorizontalAlignment;

        private void ParseStyleAttributes()
        {
            var deliveryAlignment = m_attributeNode.GetAttributeValue<string>(StyleAttribute.DeliveryHorizontalAlignment);
            // Enum.Parse is case-sensitive and throws ArgumentException for an unknown name. A
            // numeric string parses even when it is not a defined member.
            m_deliveryHorizontalAlignment = deliveryAlignment == null ? DefaultAlignment : (EDeliveryHorizontalAlignment) Enum.Parse(typeof(EDeliveryHorizontalAlignment), deliveryAlignment);
        }
    }
}
