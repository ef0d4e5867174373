/*
 * Converts between ActivationMethod values and text for the .NET TypeConverter system. ConvertFrom
 * reads a string in either the enum member name or a short lowercase alias, ignoring case.
 * ConvertTo produces a spaced display label. The labels written by ConvertTo are not among the
 * strings ConvertFrom accepts, so a value converted to text and back comes out as Undefined.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace JaldeMex.LicenseManager.Utility
{
    public class ActivationMethodConverter : TypeConverter
    {
        /// <summary>
        /// Answers true for the ActivationMethod type itself and leaves every other source type,
        /// string included, to the base TypeConverter's answer.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Determines if it is OK to convert from this type.
            if (sourceType == typeof(ActivationMethod))
            {
                return (true);
            }

            // if source type is not what we have checked already,
            // then the base classes' counts as well
            return (base.CanConvertFrom(context, sourceType));
        }

        /// <summary>
        /// Non-string input goes straight to the base converter. A string that matches no known
        /// spelling yields Undefined rather than an exception.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Converts to our type from the passed object
            string stringValue = value as string;
            if (stringValue == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            else
            {
                ActivationMethod am = ActivationMethod.Undefined;

                // Each branch accepts two spellings, both compared with OrdinalIgnoreCase. For
                // example "BYPORTAL" and "Portal" both give ByPortal, while "By Web Portal"
                // matches neither and stays Undefined.
                if (stringValue.Equals(ActivationMethod.ByPortal.ToString(), StringComparison.OrdinalIgnoreCase) ||
                    stringValue.Equals("portal", StringComparison.OrdinalIgnoreCase))
                {
                    am = ActivationMethod.ByPortal;
                }
                else if (stringValue.Equals(ActivationMethod.ByPhone.ToString(), StringComparison.OrdinalIgnoreCase) ||
                         stringValue.Equals("phone", StringComparison.OrdinalIgnoreCase))
                {
                    am = ActivationMethod.ByPhone;
                }
                else if (stringValue.Equals(ActivationMethod.ByWeb.ToString(), StringComparison.OrdinalIgnoreCase) ||
                         stringValue.Equals("web", StringComparison.OrdinalIgnoreCase))
                {
                    am = ActivationMethod.ByWeb;
                }
                else if (stringValue.Equals(ActivationMethod.ByMobile.ToString(), StringComparison.OrdinalIgnoreCase) ||
                         stringValue.Equals("mobile", StringComparison.OrdinalIgnoreCase))
                {
                    am = ActivationMethod.ByMobile;
                }
                return (am);
            }
        }

        /// <summary>
        /// Only string is handled here. Any other destination type goes to the base class.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // determines if it is a legal convert of the type

            // if converting to a string, format it and send it back
            if (destinationType == typeof(string))
            {
                string stringValue = "";
                // The unboxing cast requires value to be a boxed ActivationMethod; any other type
                // throws before a label is chosen.
                switch ((ActivationMethod)value)
                {
                    case ActivationMethod.ByPortal:
                        stringValue = "By Web Portal";
                        break;
                    case ActivationMethod.ByPhone:
                        stringValue = "By Phone";
                        break;
                    case ActivationMethod.ByWeb:
                        stringValue = "By Web";
                        break;
                    case ActivationMethod.ByMobile:
                        stringValue = "By Mobile";
                        break;
                    // Undefined, and any number outside the four named members, gets the label
                    // "Undefined".
                    default:
                        stringValue = "Undefined";
                        break;
                }
                return (stringValue);
            }

            // let base class have a shot down the inheritence path
            return (base.ConvertTo(context, culture, value, destinationType));
        }
    }
}
