/*
 * Wizard step that lists the session's products by name, version and seat count in a single-select
 * details view. Each row carries its LicenseData in Tag, so a selection maps straight back to the
 * product. Show rebuilds the rows and preselects the session's selected product. Next follows
 * whether a row is selected.
 */
using System.Globalization;
using System.Windows.Forms;
using JaldeMex.LicenseManager.Utility.Properties;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Lists the products of the session; the chosen row becomes the selected product.
    /// </summary>
    internal class PanelProductList : BasePanel
    {
        private SessionData session;
        private ListView productList;

        public PanelProductList()
        {
            InitializeComponent();
        }

        public override string DialogHeader
        {
            get { return Resources.DialogCaptionProduct; }
        }

        public override ErrorState Show(SessionData data)
        {
            session = data;
            Dock = DockStyle.Fill;
            BringToFront();
            Visible = true;
            productList.Items.Clear();
            foreach (LicenseData product in data.Products)
            {
                ListViewItem item = new ListViewItem(new[] { product.ProductName, product.ProductVersion, product.SeatCount.ToString(CultureInfo.CurrentCulture) }) { Tag = product };
                // A reference comparison, so only the very same LicenseData object is preselected.
                item.Selected = product == data.SelectedProduct;
                productList.Items.Add(item);
            }
            // With no preselected row, Next starts disabled.
            RaiseEnableEvent(productList.SelectedItems.Count > 0);
            return ErrorState.Success;
        }

        public override ErrorState ValidateInput()
        {
            // NoMatchEntry keeps the wizard on this step while no row is chosen.
            return productList.SelectedItems.Count > 0 ? ErrorState.Success : ErrorState.NoMatchEntry;
        }

        public override ErrorState UpdateSession(SessionData data)
        {
            // Needs a selected row, which ValidateInput checks first.
            data.SelectedProduct = (LicenseData)productList.SelectedItems[0].Tag;
            return ErrorState.Success;
        }

        private void InitializeComponent()
        {
            this.productList = new ListView();
            this.SuspendLayout();
            this.productList.Dock = DockStyle.Fill;
            this.productList.FullRowSelect = true;
            this.productList.HideSelection = false;
            this.productList.MultiSelect = false;
            this.productList.Name = "productList";
            this.productList.View = View.Details;
            this.productList.Columns.Add(Resources.DialogCaptionProduct, 300);
            this.productList.Columns.Add(Resources.ColumnHeaderVersion, 100);
            this.productList.Columns.Add(Resources.ColumnHeaderSeats, 80);
            this.productList.SelectedIndexChanged += (sender, e) => RaiseEnableEvent(productList.SelectedItems.Count > 0);
            this.Controls.Add(this.productList);
            this.Name = "PanelProductList";
            this.Padding = new Padding(20);
            this.ResumeLayout(false);
        }
    }
}
