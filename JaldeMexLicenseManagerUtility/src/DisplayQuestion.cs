using System.Drawing;
using System.Windows.Forms;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Represents an OK/Cancel/Question window.
    /// </summary>
    public partial class DisplayQuestion : Form
    {
        /// <summary>
        /// Initializes a new <see cref="DisplayQuestion"/> instance.
        /// </summary>
        /// <param name="title">The title for the widow ("Deactivation" or "Transfer").</param>
        /// <param name="text">The text for the window.</param>
        /// <param name="items">The contents, usually of type <see cref="string"/>.</param>
        /// <param name="index">The index of the selected item.</param>
        public DisplayQuestion(string title, string text, ComboBox.ObjectCollection items, int index)
        {
            InitializeComponent();

            Text = title;
            label1.Text = text;
            // The window height follows the label's height so longer text is not cut off.
            Height = label1.Height + 120;

            // The items are copied into this dialog's own list because the collection belongs to
            // another ComboBox. The item objects themselves are added as they are.
            foreach (object value in items)
            {
                comboOrigin.Items.Add(value);
            }

            if (comboOrigin.Items.Count > 0)
            {
                // The index must be -1 or a valid position, or ComboBox throws. It is applied only
                // when there are items.
                comboOrigin.SelectedIndex = index;
            }

            Icon = Properties.Resources.FloatingLicenseManagerIcon;
        }

        /// <summary>
        /// Gets the index of the selected item.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                // Returns -1 when nothing is selected.
                return comboOrigin.SelectedIndex;
            }
        }
    }
}
