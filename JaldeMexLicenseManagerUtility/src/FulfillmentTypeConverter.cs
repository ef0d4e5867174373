/*
 * Maps FulfillmentType to and from display strings, and also maps the wrapper library's
 * EnumFulfillmentType onto FulfillmentType. ConvertFrom takes an exact string, compared
 * case-insensitively against enum names and spaced aliases, or a boxed EnumFulfillmentType.
 * Anything else goes to the base TypeConverter. Each label written by ConvertTo is accepted again
 * by ConvertFrom, so a value survives a round trip through text; "Undefined" comes back as
 * Undefined because nothing matches it.
 */
using ActBrickDotNetWrapper;
using System;
using System.ComponentModel;
using System.Globalization;

namespace JaldeMex.LicenseManager.Utility
{
    public class FulfillmentTypeConverter : TypeConverter
    {
        /// <summary>
        /// Both FulfillmentType and the wrapper's EnumFulfillmentType are accepted directly. Any
        /// other type, string included, is left to the base class's answer.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Determines if it is OK to convert from this type.
            if (sourceType == typeof(FulfillmentType) || (sourceType == typeof(EnumFulfillmentType)))
            {
                return (true);
            }

            // if source type is not what we have checked already,
            // then the base classes' counts as well
            return (base.CanConvertFrom(context, sourceType));
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Converts to our type from the passed object
            FulfillmentType ff = FulfillmentType.Undefined;

            // GetType() is compared exactly, so only a real string reaches the text branch, and
            // null skips both branches and goes to the base converter.
            if (value != null && value.GetType() == typeof(string))
            {
                string stringValue = value as string;
                if (stringValue != null)
                {
                    // "ShortCode" and "short code" both give ShortCode. Unmatched text falls
                    // through every branch and returns Undefined.
                    if (stringValue.Equals(FulfillmentType.ShortCode.ToString(), StringComparison.OrdinalIgnoreCase) ||
                        stringValue.Equals("Short Code", StringComparison.OrdinalIgnoreCase))
                    {
                        ff = FulfillmentType.ShortCode;
                    }
                    else if (stringValue.Equals(FulfillmentType.FreeTool.ToString(), StringComparison.OrdinalIgnoreCase) ||
                             stringValue.Equals("Free Tool", StringComparison.OrdinalIgnoreCase))
                    {
                        ff = FulfillmentType.FreeTool;
                    }
                    else if (stringValue.Equals(FulfillmentType.Trial.ToString(), StringComparison.OrdinalIgnoreCase) ||
                             stringValue.Equals("Trial", StringComparison.OrdinalIgnoreCase))
                    {
                        ff = FulfillmentType.Trial;
                    }
                    else if (stringValue.Equals(FulfillmentType.CorporateTrial.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        ff = FulfillmentType.CorporateTrial;
                    }
                    else if (stringValue.Equals(FulfillmentType.Server.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        ff = FulfillmentType.Server;
                    }
                    else if (stringValue.Equals(FulfillmentType.Any.ToString(), StringComparison.OrdinalIgnoreCase) ||
                             stringValue.Equals("Any", StringComparison.OrdinalIgnoreCase) ||
                             stringValue.Equals("Publisher Activation", StringComparison.OrdinalIgnoreCase))
                    {
                        ff = FulfillmentType.Any;
                    }

                    return (ff);
                }
            }
            if (value != null && value.GetType() == typeof(EnumFulfillmentType))
            {
                // Both FulfillmentTypeMin and FulfillmentTypeMax map to Undefined. An
                // EnumFulfillmentType value not listed here also leaves ff as Undefined.
                switch ((EnumFulfillmentType)value)
                {
                    // Evaluation fulfillment maps to Trial and token fulfillment maps to
                    // ShortCode. Nothing in this switch produces FreeTool or CorporateTrial.
                    case EnumFulfillmentType.FulfillmentEvaltion:
                        ff = FulfillmentType.Trial;
                        break;
                    case EnumFulfillmentType.FulfillmentPublisher:
                        ff = FulfillmentType.Any;
                        break;
                    case EnumFulfillmentType.FulfillmentTypeMax:
                        ff = FulfillmentType.Undefined;
                        break;
                    case EnumFulfillmentType.FulfillmentServer:
                        ff = FulfillmentType.Server;
                        break;
                    case EnumFulfillmentType.FulfillmentTypeMin:
                        ff = FulfillmentType.Undefined;
                        break;
                    case EnumFulfillmentType.FulfillmentToken:
                        ff = FulfillmentType.ShortCode;
                        break;
                }
                return (ff);
            }

            // if we couldn't convert, give the base class a whack at it
            return (base.ConvertFrom(context, culture, value));
        }

        /// <summary>
        /// Only string destinations are formatted here. Other targets go to the base class.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // determines if it is a legal convert of the type

            // if converting to a string, format it and send it back
            if (destinationType == typeof(string))
            {
                string stringValue = "";
                // The unboxing cast requires value to be a boxed FulfillmentType.
                switch ((FulfillmentType)value)
                {
                    case FulfillmentType.ShortCode:
                        // ShortCode and FreeTool get spaced labels, and ConvertFrom accepts both
                        // of these as aliases. CorporateTrial keeps its member name unspaced.
                        stringValue = "Short Code";
                        break;
                    case FulfillmentType.FreeTool:
                        stringValue = "Free Tool";
                        break;
                    case FulfillmentType.Trial:
                        stringValue = "Trial";
                        break;
                    case FulfillmentType.CorporateTrial:
                        stringValue = "CorporateTrial";
                        break;
                    case FulfillmentType.Server:
                        stringValue = "Server";
                        break;
                    case FulfillmentType.Any:
                        stringValue = "Any";
                        break;
                    default:
                        stringValue = "Undefined";
                        break;
                }
                return (stringValue);
            }
            return (base.ConvertTo(context, culture, value, destinationType));
        }
    }
}
