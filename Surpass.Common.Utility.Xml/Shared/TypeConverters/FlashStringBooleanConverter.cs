/*
 * Parses booleans leniently: non-string input goes to BooleanConverter, and any other string that
 * is not "true" or "1" becomes false.
 */
using System;
using System.ComponentModel;
using System.Globalization;

// ReSharper disable once CheckNamespace
namespace Surpass.Common.Utility.Xml.Shared.TypeConverters {
    internal class FlashStringBooleanConverter : BooleanConverter
    {
        public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var stringValue = value as string;

            if (stringValue == null)
                return (base.ConvertFrom (context, culture, value));

            if (String.IsNullOrEmpty (stringValue))
                return (false);

            // Trimming and invariant upper-casing make " 1 " and "True" true, while "yes" is
            // false.
            string evalString = stringValue.Trim ().ToUpper (CultureInfo.InvariantCulture);
            if (evalString == "TRUE" || evalString == "1") {
                return (true);
            }
            return (false);
        }
    }
}
