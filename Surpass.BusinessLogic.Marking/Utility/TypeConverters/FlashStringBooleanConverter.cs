/*
 * Parses boolean strings leniently: null or empty gives false, and after trimming and upper-casing
 * only "TRUE" or "1" give true, while any other text such as "yes" or "0" gives false. Non-string
 * inputs are left to BooleanConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Surpass.BusinessLogic.Marking.Utility.TypeConverters
{
    internal class FlashStringBooleanConverter : BooleanConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var strValue = value as string;
            if (strValue == null)
            {
                return base.ConvertFrom(context, culture, value);
            }

            string attributeValue = strValue;

            if (String.IsNullOrEmpty(attributeValue))
            {
                return false;
            }

            string upperValue = attributeValue.Trim().ToUpper();

            if (upperValue == "TRUE" || upperValue == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
