/*
 * Type converter for ToolLanguage that adds int and uint as conversion sources and targets.
 * Numeric strings are taken as LCIDs; any other string goes to the enum-name conversion of
 * EnumConverter. No range check is made, so any integer comes back cast even when no member has
 * that value. CommandLineClass checks Enum.IsDefined for that reason.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Converts a ToolLanguage to and from its LCID, as int, uint or LCID string.
    /// </summary>
    public class ToolLanguageConverter : EnumConverter
    {
        public ToolLanguageConverter(Type type) : base(type)
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(int) || sourceType == typeof(uint) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(int) || destinationType == typeof(uint) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // An LCID string such as "1033" gives its language; other strings are enum names.
            if (value is string text && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int lcid))
            {
                return (ToolLanguage)lcid;
            }
            if (value is int || value is uint)
            {
                // A uint above int.MaxValue makes Convert.ToInt32 throw OverflowException.
                return (ToolLanguage)Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is ToolLanguage language && (destinationType == typeof(int) || destinationType == typeof(uint)))
            {
                // For example, a language whose value is 1033 converts to 1033 as uint. A negative
                // value converted to uint throws OverflowException.
                return Convert.ChangeType((int)language, destinationType, CultureInfo.InvariantCulture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
