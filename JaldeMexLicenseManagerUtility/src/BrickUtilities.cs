using System;
using System.Collections.ObjectModel;

namespace JaldeMex.LicenseManager.Utility
{
    public static class BrickUtilities
    {
        /// <summary>
        /// A free tool activation id has "FREE" as its first group.
        /// </summary>
        public static bool IsFreeToolId(string activationId)
        {
            return !string.IsNullOrEmpty(activationId) && activationId.Split('-')[0].Equals("FREE", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Finds all product ASR files.
        /// </summary>
        public static Collection<string> FindAllAsrFiles()
        {
            return new Collection<string>(Settings.Tool.GetProductAsrFiles(string.Empty, string.Empty) ?? new string[0]);
        }

        /// <summary>
        /// Finds the ASR file of a fulfillment, else an empty string.
        /// </summary>
        public static string FindProductAsr(string fulfillmentId)
        {
            foreach (string asrFile in FindAllAsrFiles())
            {
                if (new LicenseData(asrFile).FulfillmentId == fulfillmentId)
                {
                    return asrFile;
                }
            }
            return string.Empty;
        }
    }
}
