namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Result of reading the option file of an ELS
    /// </summary>
    public class OptionFileReaderResult
    {
        /// <summary>
        /// True if the option file content could be read
        /// </summary>
        public bool IsOptionFileReadSuccessful { get; set; }

        /// <summary>
        /// Content of the option file
        /// </summary>
        public string OptionFileContent { get; set; }
    }
}
