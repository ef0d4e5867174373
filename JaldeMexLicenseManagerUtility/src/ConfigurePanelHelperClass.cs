using System.Windows.Forms;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Helper class for ConfigurePanel 
    /// </summary>
    public class ConfigurePanelHelperClass
    {
        /// <summary>
        /// The ComboBox of ELS to choose
        /// </summary>
        public ComboBox ComboServer { get; set; }


        /// <summary>
        /// Filtering for license items
        /// </summary>
        public bool ShowInvalid { get; set; }

        /// <summary>
        /// Filtering for trial license items
        /// </summary>
        public bool ShowTrial { get; set; }

        /// <summary>
        /// Column count of the File license DataGridView
        /// </summary>
        public int ColumnCount { get; set; }

        /// <summary>
        /// Right Click menu to hide on tool/local license file container
        /// </summary>
        public ContextMenuStrip GridMenu { get; set; }

        /// <summary>
        /// Delete menu on right click to DataGridView on the File license container
        /// </summary>
        public ToolStripMenuItem GridMenuDelete { get; set; }

        /// <summary>
        /// Current selected license
        /// </summary>
        public LicenseCollection SelectedLicenseItems { get; private set; }


        /// <summary>
        /// Availabe ELS servers
        /// </summary>
        public LicenseServerCollection LicenseServers { get; private set; }


        /// <summary>
        /// Datasession to maintain multi procedure states when messages are sent back and forth
        /// </summary>
        public SessionData DataSession { get; set; }

        /// <summary>
        /// The DataGridView for the File license container
        /// </summary>
        public DataGridView View { get; set; }

        /// <summary>
        ///  Property to get the instance of the ConfigurePanelHelperClass
        /// </summary>
        public static ConfigurePanelHelperClass Instance
        {
            // Created on first access and kept for the process lifetime. Every caller shares the
            // same combo box, grid, menu and session references.
            get
            {
                if (_instance == null)
                {
                    _instance = new ConfigurePanelHelperClass();
                }
                return _instance;
            }
        }

        #region Private Members
        /// <summary>
        /// Singleton instance of this class
        /// </summary>
        private static ConfigurePanelHelperClass _instance;

        #endregion

        #region Constructors
        /// <summary>
        /// The constructor to a new instance of the ConfigurePanelHelperClass
        /// </summary>
        private ConfigurePanelHelperClass()
        {
            // These two collections are created only here and have private setters. Callers can
            // change their contents but never replace them, so references held elsewhere stay
            // current.
            LicenseServers = new LicenseServerCollection();
            SelectedLicenseItems = new LicenseCollection();
        }
        #endregion
    }
}
