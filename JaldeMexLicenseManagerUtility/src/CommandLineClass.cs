/*
 * Parses the utility's arguments into typed settings in a single pass, then checks options that
 * only make sense together. Each argument is split at its first colon into a lower-cased switch
 * name and a value that keeps its case, and the switch name picks which property is set. Problems
 * are not thrown: SetError records only the first error and its message. Callers therefore read
 * Error and ErrorMessage after construction and decide whether to go on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// The command line of the utility:
    /// /task:&lt;Activate|Return|Repair|Update|Complete&gt; /id:&lt;id&gt;[,&lt;id&gt;...] /product:&lt;name&gt;
    /// /determinant:&lt;version determinant&gt; /seats:&lt;n&gt; /method:&lt;web|portal|phone|mobile&gt;[,...]
    /// /lang:&lt;LCID&gt; /expert /noreminder
    /// </summary>
    public class CommandLineClass
    {
        /// <summary>
        /// Leaves every property at its default: Task is Activate, Used is false and Error is None.
        /// </summary>
        public CommandLineClass()
        {
        }

        public CommandLineClass(string[] args)
        {
            // Set once any /method entry is seen, so a /method whose entries all turn out
            // Undefined can be told apart from no /method at all.
            bool anyMethod = false;
            foreach (string arg in args)
            {
                // Only the first colon splits. "/id:A:B" gives the name "/id" and the value "A:B",
                // and "/expert" with no colon is all name with an empty value.
                int colon = arg.IndexOf(':');
                string name = (colon < 0 ? arg : arg.Substring(0, colon)).ToLowerInvariant();
                string value = colon < 0 ? string.Empty : arg.Substring(colon + 1);
                // Language and expert mode alone leave the command line unused.
                Used |= name != "/lang" && name != "/expert";
                switch (name)
                {
                    case "/task":
                        // Parsing ignores case, so "/task:return" works. None and Detach are
                        // refused like unknown names, and Task keeps its default.
                        if (Enum.TryParse(value, true, out UtilityTask task) && task != UtilityTask.None && task != UtilityTask.Detach)
                        {
                            Task = task;
                        }
                        else
                        {
                            SetError(CommandLineError.UnknownOption, Properties.ErrorMessage.InvalidCommandLine + " " + arg);
                        }
                        break;
                    case "/id":
                        // Empty entries are dropped and each id is trimmed, so "/id:A, B,," adds
                        // "A" then "B". Every id goes both to ActivationIds and, as a new
                        // LicenseData, to Products in the same order; duplicates are kept.
                        foreach (string id in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            ActivationIds.Add(id.Trim());
                            Products.Add(new LicenseData { ActivationId = id.Trim() });
                        }
                        break;
                    case "/product":
                        ProductName = value;
                        break;
                    case "/determinant":
                        Determinant = value;
                        break;
                    case "/seats":
                        // Parsing as long separates non-numbers from out-of-range numbers. "abc"
                        // gives InvalidSeatFormat, "3000000000" or "-1" gives SeatOverflow, and
                        // "5" sets SeatCount to 5.
                        if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long seats))
                        {
                            SetError(CommandLineError.InvalidSeatFormat, string.Format(CultureInfo.InvariantCulture, Properties.ErrorMessage.NumberFormatInvalid, value));
                        }
                        else if (seats > int.MaxValue || seats < 0)
                        {
                            SetError(CommandLineError.SeatOverflow, string.Format(CultureInfo.InvariantCulture, Properties.ErrorMessage.NumberOverflow, value));
                        }
                        else
                        {
                            SeatCount = (int)seats;
                        }
                        break;
                    case "/method":
                        TypeConverter converter = TypeDescriptor.GetConverter(typeof(ActivationMethod));
                        foreach (string method in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            anyMethod = true;
                            ActivationMethod known = (ActivationMethod)converter.ConvertFromString(method.Trim());
                            // Undefined results and repeats are skipped, so Methods keeps each
                            // method once, in the order it first appears.
                            if (known != ActivationMethod.Undefined && !Methods.Contains(known))
                            {
                                Methods.Add(known);
                            }
                        }
                        break;
                    case "/lang":
                        // Starts as Undefined so a failed conversion reaches the error branch.
                        // FormatException and ArgumentException are swallowed, so a bad value
                        // becomes a command-line error instead of an exception.
                        ToolLanguage language = ToolLanguage.Undefined;
                        try
                        {
                            language = (ToolLanguage)TypeDescriptor.GetConverter(typeof(ToolLanguage)).ConvertFromString(value);
                        }
                        catch (Exception exception) when (exception is FormatException || exception is ArgumentException)
                        {
                        }
                        // Also rejects a number that converts but is no member of the enum.
                        if (language != ToolLanguage.Undefined && Enum.IsDefined(typeof(ToolLanguage), language))
                        {
                            Language = language;
                        }
                        else
                        {
                            SetError(CommandLineError.UnknownOption, Properties.ErrorMessage.InvalidCommandLine + " " + arg);
                        }
                        break;
                    case "/expert":
                        ExpertMode = true;
                        break;
                    case "/noreminder":
                        HideRegistrationReminder = true;
                        break;
                    default:
                        SetError(CommandLineError.UnknownOption, Properties.ErrorMessage.InvalidCommandLine + " " + arg);
                        break;
                }
            }

            // The name and the determinant must be given together. Either one alone is an error;
            // both empty is allowed.
            if (!string.IsNullOrEmpty(ProductName) && string.IsNullOrEmpty(Determinant))
            {
                SetError(CommandLineError.VersionMissing, Properties.ErrorMessage.CommandlineMissingVersion);
            }
            else if (string.IsNullOrEmpty(ProductName) && !string.IsNullOrEmpty(Determinant))
            {
                SetError(CommandLineError.NameMissing, Properties.ErrorMessage.CommandlineMissingName);
            }
            // Only errors when /method listed entries and none of them was kept.
            if (anyMethod && Methods.Count == 0)
            {
                SetError(CommandLineError.AllMethodsUnknown, Properties.ErrorMessage.CommandlineMissingMethod);
            }
        }

        /// <summary>
        /// Keeps the first error found.
        /// </summary>
        private void SetError(CommandLineError error, string message)
        {
            // The first error wins. For "/foo /seats:x", UnknownOption stays and the seat error is
            // ignored.
            if (Error == CommandLineError.None)
            {
                Error = error;
                ErrorMessage = message;
            }
        }

        /// <summary>
        /// True once any argument other than /lang or /expert appears. The name is lower-cased
        /// first, so "/LANG" counts as /lang.
        /// </summary>
        public bool Used { get; private set; }

        public CommandLineError Error { get; set; }

        public string ErrorMessage { get; set; } = string.Empty;

        public UtilityTask Task { get; private set; } = UtilityTask.Activate;

        public string ActivationId
        {
            // The first id given, or an empty string when /id was absent or empty.
            get { return ActivationIds.Count > 0 ? ActivationIds[0] : string.Empty; }
        }

        public List<string> ActivationIds { get; } = new List<string>();

        public LicenseCollection Products { get; } = new LicenseCollection();

        public string ProductName { get; private set; } = string.Empty;

        public string Determinant { get; private set; } = string.Empty;

        /// <summary>
        /// Stays 0 when /seats is absent or rejected.
        /// </summary>
        public int SeatCount { get; private set; }

        /// <summary>
        /// Empty unless /method named at least one known method.
        /// </summary>
        public Collection<ActivationMethod> Methods { get; } = new Collection<ActivationMethod>();

        public ToolLanguage Language { get; set; }

        public bool ExpertMode { get; set; }

        public bool HideRegistrationReminder { get; set; }
    }
}
