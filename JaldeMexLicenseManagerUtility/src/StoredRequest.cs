using System.Collections.ObjectModel;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// A request stored by the activation brick, split from its reference "TASK: ids".
    /// </summary>
    public class StoredRequest
    {
        public UtilityTask Task { get; set; }

        public string Reference { get; set; }

        public Collection<string> FulfillmentIds { get; } = new Collection<string>();

        public Collection<string> UpdateIds { get; } = new Collection<string>();
    }
}
