using System;
using System.ComponentModel;
using System.Linq;

namespace Surpass.BusinessLogic.Marking.Utility
{
    /// <summary>
    /// EnumExtenstions class
    /// </summary>
    public static class EnumExtenstions
    {
        /// <summary>
        /// Return description of a enum, if doesn't exist then return its string format
        /// </summary>
        /// <param name="enum">Enum object</param>
        /// <returns>returns description of enum's items</returns>
        public static string ToDescription(this Enum @enum)
        {
            // Falls back to the enum's ToString name when the member carries no
            // DescriptionAttribute.
            var attr = @enum.GetAttributeOnEnumItem<DescriptionAttribute>();
            return attr?.Description ?? @enum.ToString();
        }

        /// <summary>
        /// returns attribute of a enum item
        /// </summary>
        /// <typeparam name="TAttribute">enum type of attribute</typeparam>
        /// <param name="enum">enum object</param>
        /// <returns>returns an attribute object</returns>
        public static TAttribute GetAttributeOnEnumItem<TAttribute>(this Enum @enum)
            where TAttribute : Attribute
        {
            // A value with no named member (such as an undeclared cast or a flags combination)
            // yields an empty member array, so member[0] throws instead of returning null.
            var member = @enum.GetType().GetMember(@enum.ToString());
            return (TAttribute)member[0].GetCustomAttributes(typeof(TAttribute), false).FirstOrDefault();
        }
    }
}
