#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;
#endif
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using System.Media;
using System.Net.NetworkInformation;
using JaldeMex.LicenseManager.Utility.Properties;

namespace JaldeMex.LicenseManager.Utility
{
    #region PanelActivationId class
#if CODE_ANALYSIS
    [SuppressMessage("Microsoft.NetCore.Analyzers", "CA2213:ChangeTheDisposeMethodToCallCloseOrDispose")]
#endif
    internal class PanelActivationId : BasePanel
    {
        private ToolTip checkTip = new ToolTip();
        private SessionData session;
        private bool init = true;

        #region Constructor & Private Properties
        public PanelActivationId()
        {
            InitializeComponent();
            checkActivateReason.Visible = false;
        }

        private string[] UserInput
        {
            get
            {
                string input = "";
                for (int i = 0; i < IdGrid.Rows.Count; i++)
                {
                    DataGridViewRow row = IdGrid.Rows[i];
                    if (row.Cells[cellIndex].Value != null)
                    {
                        string id = row.Cells[cellIndex].Value.ToString();
                        id = id.Trim();
                        id = id.Replace(" ", "");
                        id = id.Replace("\t", "");
                        id = id.Replace("\n", "");
                        id = id.Replace("\r", "");
                        input = string.Format(CultureInfo.InvariantCulture, "{0} {1}", input, id);
                    }
                }
                return input.Split(new string[] { "\r\n", " " }, StringSplitOptions.RemoveEmptyEntries);

            }
        }
        private void textInput_TextChanged(object sender, EventArgs e)
        {
            if (init == false)
            {
                RaiseEnableEvent(CanEnableNext(sender));
            }
        }

        private void textInput_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsLetterOrDigit(e.KeyChar))
            {
                if (e.KeyChar.Equals('I') || e.KeyChar.Equals('i') || (e.KeyChar.Equals('O')) || (e.KeyChar.Equals('o')) || (e.KeyChar.Equals('0')) || (e.KeyChar.Equals('1')))
                {
                e.Handled = true;
                }
            }
            else if (char.IsPunctuation(e.KeyChar))
            {
                if (e.KeyChar.Equals('-'))
                {                                                                                
                }
                else
                {
                e.Handled = true;
                }
            }
            else if (e.KeyChar.Equals('\r') || (e.KeyChar.Equals(' ')) || ((e.KeyChar.Equals('\b')) || (e.KeyChar.Equals('\t')) || (e.KeyChar.Equals('\n'))))
            {
                e.Handled = false;
            }
            else if (char.IsControl(e.KeyChar))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        private bool CanEnableNext(object sender)
        {
            bool canEnable = true;
            int idCount = 0;

            if (sender.GetType() == IdGrid.GetType())
            {
                for (int i = 0; i < IdGrid.Rows.Count; i++)
                {
                    DataGridViewRow row = IdGrid.Rows[i];

                    if (row.Cells[cellIndex].Value != null)
                    {
                        string id = row.Cells[cellIndex].Value.ToString();
                        id = id.Trim();
                        id = id.Replace(" ", "");
                        id = id.Replace("\t", "");
                        id = id.Replace("\n", "");
                        id = id.Replace("\r", "");

                        if (id.Length > 0)
                        {
                            idCount++;
                            if (id.Length < 16)
                            {
                                canEnable = false;
                            }

                        }
                        else
                        {
                            if (session.Task == UtilityTask.Update)
                            {
                                if (row.Cells[cellIndex - 1].Value != null)
                                {
                                    canEnable = false;
                                }
                            }

                        }

                        if (((session.Task == UtilityTask.Activate)) && (comboIndex >= 0))
                        {
                            if (row.Cells[comboIndex].Value != null)
                            {
                                string seatChoice = row.Cells[comboIndex].Value.ToString();

                                if (string.IsNullOrEmpty(seatChoice))
                                {
                                    canEnable = false;

                                }
                                if (seatChoice.Equals(Resources.ComboBoxSpecify, System.StringComparison.InvariantCulture))
                                {
                                    if (row.Cells[comboIndex + 1].Value == null)
                                    {
                                        canEnable = false;
                                    }
                                    else if (row.Cells[comboIndex + 1].Value.ToString().Length == 0)
                                    {
                                        canEnable = false;
                                    }
                                }

                            }

                        }

                    }
                    else
                    {
                        if (session.Task == UtilityTask.Update)
                        {
                            if (row.Cells[cellIndex - 1].Value != null)
                            {
                                canEnable = false;
                            }
                        }
                    }
                }

                checkActivateReason.Enabled = true;
            }
            else
            {
                canEnable = true;
                foreach (string s in UserInput)
                {
                    idCount++;
                    if (s.Length > 0 && s.Length < 16)
                    {
                        canEnable = false;
                    }
                }

            }
            if (idCount == 0)
            {
                if (session.Task == UtilityTask.Activate)
                {
                    canEnable = false;
                }
            }
            return canEnable;
        }
        #endregion // Constructor & Private Properties

        private void IdGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (init == false)
            {
                int rowIndex = e.RowIndex;
                int columnIndex = e.ColumnIndex;

                if (columnIndex == cellIndex)
                {
                    for (int i = 0; i < IdGrid.Rows.Count; i++)
                    {
                        bool hasFullId = true;
                        DataGridViewRow row = IdGrid.Rows[i];
                        if (row.Cells[cellIndex].Value != null)
                        {
                            if (row.Cells[cellIndex].Value.ToString().Length < 16)
                            {
                                hasFullId = false;
                            }
                        }
                        else
                        {
                            hasFullId = false;
                        }
                        if ((this.session.Task == UtilityTask.Activate) && (this.comboIndex >= 0))
                        {
                            DataGridViewComboBoxCell comboBox = (DataGridViewComboBoxCell)row.Cells[comboIndex];
                            if (hasFullId == true)
                            {
                                if (comboBox.Items.Count == 0)
                                {
                                    comboBox.Items.Add(Resources.ComboBoxAll);
                                    comboBox.Items.Add(Resources.ComboBoxSpecify);
                                    if ((session.Method == ActivationMethod.ByPhone) || (session.Method == ActivationMethod.ByMobile))
                                    {
                                        comboBox.Value = Resources.ComboBoxSpecify;
                                        comboBox.ReadOnly = true;
                                    }
                                    else
                                    {
                                        comboBox.Value = "";
                                        comboBox.ReadOnly = false;
                                    }
                                }
                            }
                            else
                            {
                                if (session.Method != ActivationMethod.ByMobile && session.Method != ActivationMethod.ByPhone)
                                {
                                    //Seats is defined by user
                                    if (comboBox.Items.Count != 0)
                                    {
                                        comboBox.Items.Clear();
                                        comboBox.Value = null;
                                        comboBox.ReadOnly = true;
                                        DataGridViewTextBoxCell seatbox = (DataGridViewTextBoxCell)row.Cells[comboIndex + 1];
                                        seatbox.Value = "";
                                        seatbox.ReadOnly = true;
                                    }
                                }
                            }
                        }
                    }
                }

                if (columnIndex == comboIndex)
                {
                    DataGridViewRow selectedRow = IdGrid.Rows[rowIndex];
                    DataGridViewComboBoxCell comboBox = (DataGridViewComboBoxCell)selectedRow.Cells[comboIndex];

                    if (comboBox.Value != null)
                    {
                        
                        string value = comboBox.Value.ToString();
                        DataGridViewTextBoxCell source = (DataGridViewTextBoxCell)selectedRow.Cells[comboIndex + 1];
                        if (value.Equals(Resources.ComboBoxSpecify, System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            if ((session.Method == ActivationMethod.ByPhone) || (session.Method == ActivationMethod.ByMobile))
                            {
                                source.Value = 1;
                                source.ReadOnly = true;
                            }
                            else
                            {
                                source.ReadOnly = false;
                            }
                        }
                        else
                        {
                            source.Value = "";
                            source.ReadOnly = true;
                        }

                        if (comboBox.Value.Equals(Resources.ComboBoxAll))
                        {
                            UtilityMessage.ShowMessageBox(Resources.LabelActivateFloatingRestrictHybridLicense, MessageBoxIcon.Information);
                        }
                    }
                }

                bool enableFlag = CanEnableNext(sender);
                RaiseEnableEvent(enableFlag);
            }
        }

        private int cellIndex
        {
            get
            {
                switch (session.Task)
                {
                    case UtilityTask.Update:
                        return 3;
                    case UtilityTask.Activate:
                    default:
                        return 0;
                }
            }
        }

        private int comboIndex
        {
            get
            {
                return UpdateIndex(1);
            }
        }

        private int UpdateIndex(int _index)
        {
            if (session.Task != UtilityTask.Activate)
            {
                return -1;
            }

            return _index;
        }

        private int seatIndex
        {
            get
            {
                return UpdateIndex(2);
            }
        }


        public override string DialogHeader
        {
            get
            {
                switch (session.Task)
                {
                    case UtilityTask.Update:
                        return Resources.DialogCaptionUpdate;
                    case UtilityTask.Activate:
                    default:
                        return Resources.DialogCaptionActivation;
                }
            }
        }

        

        public override string DialogSubCaption
        {
            get
            {
                if (session.IsConnected == false || Settings.User.ForceOfflineMethods)
                {
                    return string.Empty;
                }
                else
                {
                    return Resources.ConnectedToServer;
                }
            }
        }

        

        #region Public Methods
        public override ErrorState Show(SessionData data)
        {
            this.session = data;
            init = true;
            object clusterControl = null;
            this.BringToFront();
            this.Dock = DockStyle.Fill;
            this.Visible = true;
            checkActivateReason.Visible = false;

            {
                clusterControl = IdGrid;
                if (layoutInput.Controls.Contains(textInput))
                {
                    layoutInput.Controls.Remove(textInput);
                }
                if (!(layoutInput.Controls.Contains(IdGrid)))
                {
                    layoutInput.Controls.Add(IdGrid, 1, 2);
                    IdGrid.Dock = DockStyle.Fill;
                }
                if (session.Task == UtilityTask.Activate)
                {
                    if (layoutInput.GetRowSpan(labelText) == 1)
                    {
                        layoutInput.SetRowSpan(IdGrid, 1);
                        layoutInput.SetRow(IdGrid, 3);
                        layoutInput.SetRowSpan(labelText, 2);//index 2
                    }

                }
                else
                {
                    layoutInput.SetRowSpan(labelText, 1);
                    layoutInput.SetRow(IdGrid, 2);
                    layoutInput.SetRowSpan(IdGrid, 2);
                }
                textInput.Visible = false;
                IdGrid.Visible = true;
                IdGrid.Rows.Clear();
                IdGrid.Columns.Clear();
                if (session.Task == UtilityTask.Update)
                {
                    labelText.Text = Resources.LabelUpdateFloating;

                    if (IdGrid.Columns.Count == 0)
                    {
                        IdGrid.Columns.Add(new DataGridViewTextBoxColumn());
                        IdGrid.Columns.Add(new DataGridViewTextBoxColumn());
                        IdGrid.Columns.Add(new DataGridViewTextBoxColumn());
                        IdGrid.Columns.Add(new DataGridViewTextBoxColumn());
                        IdGrid.Columns.Add(new DataGridViewTextBoxColumn());
                        IdGrid.Columns[0].HeaderText = Resources.ColumnHeaderActiveLicense;
                        IdGrid.Columns[1].HeaderText = Resources.ColumnHeaderVersion;
                        IdGrid.Columns[2].HeaderText = Resources.ActivationId;
                        IdGrid.Columns[3].HeaderText = Resources.ColumnHeaderIdOfUpdate;
                        IdGrid.Columns[4].HeaderText = Resources.ColumnHeaderSeats;

                        IdGrid.Columns[0].ReadOnly = true;
                        IdGrid.Columns[1].ReadOnly = true;
                        IdGrid.Columns[2].ReadOnly = true;
                        IdGrid.Columns[3].ReadOnly = false;
                        IdGrid.Columns[4].ReadOnly = true;

                        //Color

                        IdGrid.Columns[0].DefaultCellStyle.SelectionBackColor = Color.Gray;
                        IdGrid.Columns[0].DefaultCellStyle.SelectionForeColor = Color.White;
                        IdGrid.Columns[1].DefaultCellStyle.SelectionBackColor = Color.Gray;
                        IdGrid.Columns[1].DefaultCellStyle.SelectionForeColor = Color.White;
                        IdGrid.Columns[2].DefaultCellStyle.SelectionBackColor = Color.Gray;
                        IdGrid.Columns[2].DefaultCellStyle.SelectionForeColor = Color.White;
                        IdGrid.Columns[4].DefaultCellStyle.SelectionBackColor = Color.Gray;
                        IdGrid.Columns[4].DefaultCellStyle.SelectionForeColor = Color.White;

                        IdGrid.Columns[0].Width = 150;
                        IdGrid.Columns[1].Width = 45;
                        IdGrid.Columns[2].Width = 120;
                        IdGrid.Columns[3].Width = 120;
                    }

                    IdGrid.Rows.Add(session.Products.Count);
                    int counter = 0;
                    foreach (LicenseData data1 in session.Products)
                    {
                        DataGridViewRow newRow = IdGrid.Rows[counter];
                        newRow.Cells[0].Tag = counter;
                        newRow.Cells[0].Value = data1.ProductName;
                        newRow.Cells[1].Value = data1.ProductVersion;
                        newRow.Cells[2].Value = data1.ActivationId;
                        newRow.Cells[3].Value = data1.UpdateId;
                        newRow.Cells[4].Value = data1.SeatCount.ToString(CultureInfo.InvariantCulture);
                        counter++;
                    }
                    IdGrid.ClearSelection();
                    IdGrid.Rows[0].Cells[cellIndex].Selected = true;
                }

                else
                {

                    if (session.Task == UtilityTask.Return)
                    {
                        labelText.Text = Resources.LabelReturnFloating;
                    }
                    else if (session.Task == UtilityTask.Repair)
                    {
                        labelText.Text = Resources.LabelRepairFloating;
                    }
                    else if (this.session.Task == UtilityTask.Activate)
                    {
                        labelText.Text = Resources.LabelActivateFloating;
                        this.checkActivateReason.Visible = true;
                        this.checkActivateReason.Checked = false;
                        //Update checkbox depending on session
                        if (this.session.ActivateReason == ActBrickDotNetWrapper.EnumActivationReasonType.ChargeableReinstallation)
                        {
                            this.checkActivateReason.Checked = true;
                        }
                        this.checkActivateReason.Enabled = true;
                    }
                    else
                    {
                        labelText.Text = "";
                    }

                    if (IdGrid.Columns.Count == 0)
                    {
                        if (session.Task == UtilityTask.Activate)
                        {
                            //For columns 0 and index 1 when task is activate
                            IdGrid.Columns.Add(new DataGridViewTextBoxColumn());
                            IdGrid.Columns.Add(new DataGridViewComboBoxColumn());
                            IdGrid.Columns.Add(new DataGridViewTextBoxColumn());
                            IdGrid.Columns[0].HeaderText = Resources.ActivationId;
                            IdGrid.Columns[1].HeaderText = Resources.ColumnHeaderSeats;
                            IdGrid.Columns[2].HeaderText = Resources.ColumnHeaderCount;

                            //Color
                            IdGrid.Columns[0].DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
                            IdGrid.Columns[0].DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
                            IdGrid.Columns[0].ReadOnly = false;
                        }
                        else
                        {
                            //For columns 0 and 1 when task is repair / return
                            IdGrid.Columns.Add(new DataGridViewTextBoxColumn());
                            IdGrid.Columns.Add(new DataGridViewTextBoxColumn());
                            IdGrid.Columns[0].HeaderText = Resources.ActivationId;
                            IdGrid.Columns[1].HeaderText = Resources.ColumnHeaderSeats;

                            IdGrid.Columns[0].DefaultCellStyle.SelectionBackColor = Color.Gray;
                            IdGrid.Columns[0].DefaultCellStyle.SelectionForeColor = Color.White;

                            IdGrid.Columns[0].ReadOnly = true;
                            IdGrid.Columns[1].ReadOnly = true;

                        }
                        IdGrid.Columns[0].Width = 320;
                    }

                    if (session.Products.Count == 0 ||session.Method == ActivationMethod.ByMobile || session.Method == ActivationMethod.ByPhone)
                    {
                        IdGrid.Rows.Add(1);
                    }
                    else
                    {
                        IdGrid.Rows.Add(session.Products.Count);
                        int counter = 0;
                        if (session.Task == UtilityTask.Activate)
                        {
                            foreach (LicenseData data2 in session.Products)
                            {

                                DataGridViewRow newRow = IdGrid.Rows[counter];
                                DataGridViewComboBoxCell comboBox = (DataGridViewComboBoxCell)newRow.Cells[comboIndex];

                                if (comboBox.Items.Count == 0)
                                {
                                    comboBox.Items.Add(Resources.ComboBoxAll);
                                    comboBox.Items.Add(Resources.ComboBoxSpecify);
                                    comboBox.Value = "";
                                }
                                comboBox.ReadOnly = false;

                                newRow.Cells[0].Tag = counter;
                                newRow.Cells[0].Value = data2.ActivationId;
                                if (data2.UseSeats == 0)
                                {
                                    comboBox.Value = "";
                                }
                                else
                                {
                                    comboBox.Value = Resources.ComboBoxSpecify;
                                    newRow.Cells[comboIndex + 1].Value = data2.UseSeats.ToString(CultureInfo.InvariantCulture);
                                }

                                counter++;
                            }
                        }
                        else
                        {
                            foreach (LicenseData data3 in session.Products)
                            {
                                DataGridViewRow newRow = IdGrid.Rows[counter];

                                newRow.Cells[0].Tag = counter;
                                newRow.Cells[0].Value = data3.ActivationId;

                                newRow.Cells[1].Value = data3.SeatCount.ToString(CultureInfo.InvariantCulture);

                                counter++;
                            }
                        }
                    }

                    IdGrid.ClearSelection();
                    if (session.Task == UtilityTask.Activate)
                    {
                        IdGrid.Rows[0].Cells[cellIndex].Selected = true;
                    }
                    else
                    {
                        IdGrid.Rows[0].Cells[cellIndex].Selected = true;
                    }

                    if (session.Task == UtilityTask.Activate)
                    {
                        if ((session.Method != ActivationMethod.ByPhone) && (session.Method != ActivationMethod.ByMobile))
                        {
                            IdGrid.AllowUserToAddRows = true;
                            IdGrid.AllowUserToDeleteRows = true;
                        }
                    }
                }
                // Set focus on the input field.
                this.IdGrid.Focus();
                // Inform the parent activation form that it can switch to 'Next' button.
                if (clusterControl != null)
                {
                    RaiseEnableEvent(CanEnableNext(clusterControl));
                }
            }
            init = false;
            return ErrorState.Success;
        }

        public override ErrorState ValidateInput()
        {
            string str = string.Empty;
            textInput.Lines = UserInput;
            foreach (string input in UserInput)
            {
                {
                    ErrorState state = session.IsValidActivationId(input);
                    if (state != ErrorState.Success)
                    {
                        str = str + input;
                        str = "\"" + str + "\"";
                        UtilityMessage.Show(this, string.Format(CultureInfo.InvariantCulture, SessionData.GetErrorText(state), new object[] { str }), MessageBoxIcon.Hand);
                        return ErrorState.InvalidId;
                    }
                    if (BrickUtilities.IsFreeToolId( input ))
                    {
                        UtilityMessage.Show( this, ErrorMessage.NoFreeInFloating, MessageBoxIcon.Hand );
                        return ErrorState.InvalidInput;
                    }
                }
            }
            ErrorState none = ErrorState.Success;
            DataGridViewRow markRow = null;
            foreach (DataGridViewRow row in IdGrid.Rows)
            {
                if (row.Cells[cellIndex].Value != null)
                {
                    String seat = "0";

                    int useSeats = 0;

                    string cellId = row.Cells[cellIndex].Value.ToString();
                    if (session.Task == UtilityTask.Activate)
                    {
                        if (comboIndex >= 0)
                        {
                            if (row.Cells[comboIndex].Value != null)
                            {
                                if (row.Cells[comboIndex].Value.ToString().Equals(Resources.ComboBoxSpecify, StringComparison.OrdinalIgnoreCase))
                                {

                                    seat = row.Cells[comboIndex + 1].Value.ToString();
                                }
                                else
                                {
                                    seat = "0";
                                }
                            }
                        }
                    }
                    else
                    {
                        seat = row.Cells[cellIndex + 1].Value.ToString();

                    }

                    if (none == ErrorState.Success)
                    {
                        try
                        {
                            useSeats = Convert.ToInt32(seat, CultureInfo.InvariantCulture);
                        }
                        catch (OverflowException e)
                        {
                            if (e != null)
                            {
                                if (markRow == null)
                                {
                                    markRow = row;
                                }

                                UtilityMessage.Show(this, string.Format(CultureInfo.InvariantCulture, ErrorMessage.NumberOverflow, cellId), MessageBoxIcon.Hand);
                                none = ErrorState.InvalidInput;
                            }
                        }
                        catch (FormatException e)
                        {
                            if (e != null)
                            {
                                if (markRow == null)
                                {
                                    markRow = row;
                                }

                                UtilityMessage.Show(this, string.Format(CultureInfo.InvariantCulture, ErrorMessage.NumberFormatInvalid, cellId), MessageBoxIcon.Hand);
                                none = ErrorState.InvalidInput;
                            }
                        }

                    }
                    if (none == ErrorState.Success)
                    {
                        if ((session.Task != UtilityTask.Activate))
                        {
                            if (row.Cells[0].Tag != null)
                            {
                                int instance = (int)row.Cells[0].Tag;
                                if ((session.Products[instance].SeatCount < useSeats) || (useSeats < 1))
                                {
                                    if (markRow == null)
                                    {
                                        markRow = row;
                                    }
                                    if (session.Task == UtilityTask.Repair)
                                    {
                                        UtilityMessage.Show(this, string.Format(CultureInfo.InvariantCulture, ErrorMessage.RepairSeatsExceed, session.Products[instance].ActivationId, session.Products[instance].SeatCount), MessageBoxIcon.Hand);
                                    }
                                    else if (session.Task == UtilityTask.Return)
                                    {
                                        UtilityMessage.Show(this, string.Format(CultureInfo.InvariantCulture, ErrorMessage.ReturnSeatsExceed, session.Products[instance].ActivationId, session.Products[instance].SeatCount), MessageBoxIcon.Hand);
                                    }
                                    else
                                    {
                                        UtilityMessage.Show(this, string.Format(CultureInfo.InvariantCulture, ErrorMessage.UpdateSeatsExceed, session.Products[instance].ActivationId, session.Products[instance].SeatCount), MessageBoxIcon.Hand);
                                    }
                                    none = ErrorState.InvalidInput;
                                }
                            }
                        }
                    }
                }
            }
            if (none != ErrorState.Success)
            {
                if (markRow != null)
                {
                    markRow.Selected = true;
                }


            }
            return none;
        }


        public override ErrorState UpdateSession(SessionData data)
        {

            if (session.Task == UtilityTask.Update)
            {
                if ((session.Method == ActivationMethod.ByPhone) || (session.Method == ActivationMethod.ByMobile))
                {
                    if (session.SelectedUpdate != null)
                    {
                        session.SelectedUpdate.ActivationId = this.UserInput[0];
                    }
                }

                for (int i = 0; i < IdGrid.Rows.Count; i++)
                {
                    int instance = (int)IdGrid.Rows[i].Cells[0].Tag;
                    session.Products[instance].UpdateId = IdGrid.Rows[i].Cells[cellIndex].Value.ToString();
                    session.Products[instance].UseSeats = Convert.ToInt32(IdGrid.Rows[i].Cells[cellIndex + 1].Value.ToString(), CultureInfo.InvariantCulture);
                }
            }
            else if (session.Task == UtilityTask.Activate)
            {
                if ((session.Method == ActivationMethod.ByPhone) || (session.Method == ActivationMethod.ByMobile))
                {
                    if (session.SelectedProduct != null)
                    {
                        session.SelectedProduct.ActivationId = UserInput[0];
                        if ( BrickUtilities.IsFreeToolId( session.SelectedProduct.ActivationId ) )
                            return ErrorState.WrongActivationId;
                    }
                    else
                    {
                        foreach (LicenseData product in session.Products)
                        {
                           if( !product.IsFreeTool )
                            product.ActivationId = UserInput[0];
                        }
                    }

                }
                else
                {
                    session.Products.Clear();
                    for (int i = 0; i < IdGrid.Rows.Count; i++)
                    {
                        LicenseData newData = new LicenseData();
                        if (IdGrid.Rows[i].Cells[cellIndex].Value != null)
                        {
                            newData.ActivationId = IdGrid.Rows[i].Cells[cellIndex].Value.ToString();

                            //Added a temporary variable to obtain the seat count
                            int seatCount = 0;

                            if (comboIndex >= 0)
                            {
                                if (IdGrid.Rows[i].Cells[comboIndex].Value.ToString().Equals(Resources.ComboBoxSpecify, StringComparison.OrdinalIgnoreCase))
                                {
                                    //Define on Client depending on user
                                    seatCount = Convert.ToInt32(IdGrid.Rows[i].Cells[comboIndex + 1].Value.ToString(), CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    seatCount = 0;
                                }

                            }
                            else
                            {
                                seatCount = Convert.ToInt32(IdGrid.Rows[i].Cells[cellIndex + 1].Value.ToString(), CultureInfo.InvariantCulture);
                            }
                            newData.UseSeats = seatCount;
                            session.Products.Add(newData);
                        }
                    }

                    // Detect the checkbox and put correct value in session.ActivateReason
                    if (this.checkActivateReason.Checked)
                    {
                        this.session.ActivateReason = ActBrickDotNetWrapper.EnumActivationReasonType.ChargeableReinstallation;
                    }
                    else
                    {
                        this.session.ActivateReason = ActBrickDotNetWrapper.EnumActivationReasonType.Undefined;
                    }

                    // A license activated before on a disabled product may not be activated again
                    foreach (LicenseData product in session.Products)
                    {
                        if (session.IsThisLicenseActivatedBefore(product.ActivationId))
                        {
                            string act = product.ActivationId;
                            return ( !BrickUtilities.IsFreeToolId( act ) && session.IsThisDisabledLicense( act ) ) ? ErrorState.DuplicateActivationIdOnDisabledProduct
                                                                                                                  : ErrorState.Success;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < IdGrid.Rows.Count; i++)
                {
                    int instance = (int)IdGrid.Rows[i].Cells[0].Tag;
                    session.Products[instance].UseSeats = Convert.ToInt32(IdGrid.Rows[i].Cells[cellIndex + 1].Value.ToString(), CultureInfo.InvariantCulture);
                }
            }
            return ErrorState.Success;
        }
        #endregion // Public Methods

        #region Grid events
        private void IdGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (IdGrid.IsCurrentCellDirty)
            {
                // This triggers the validation event handler on the text box column
                IdGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void IdGrid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (IdGrid != null && IdGrid.CurrentCell != null)
            {
                if (IdGrid.CurrentCell.ColumnIndex == seatIndex)
                {
                    if (e.Control is TextBox)
                    {
                        TextBox tb = e.Control as TextBox;
                        if (tb != null)
                        {
                            tb.KeyPress -= new KeyPressEventHandler(box_KeyPress);
                            tb.KeyPress += new KeyPressEventHandler(box_KeyPress);
                            tb.TextChanged -= new EventHandler(box_TextChanged);
                            tb.TextChanged += new EventHandler(box_TextChanged);
                            tb.KeyUp -= new KeyEventHandler(box_KeyUp);
                        }
                    }
                }
                else
                {
                    if (e.Control is TextBox)
                    {
                        TextBox tb = e.Control as TextBox;
                        if (tb != null)
                        {
                            tb.CharacterCasing = CharacterCasing.Upper;
                            tb.KeyPress -= new KeyPressEventHandler(box_KeyPress);
                            tb.TextChanged -= new EventHandler(box_TextChanged);
                            tb.KeyUp -= new KeyEventHandler(box_KeyUp);
                            tb.KeyUp += new KeyEventHandler(box_KeyUp);
                        }
                    }
                }
            }
        }

        private void box_KeyUp(object sender, KeyEventArgs e)
        {
            if (IdGrid.CurrentCell != null)
            {
                if (session.Task == UtilityTask.Activate && IdGrid.CurrentCell.ColumnIndex == cellIndex)
                {
                    if (e.Control && e.KeyCode == Keys.V)
                    {
                        string pastedText = Clipboard.GetText();
                        if (!string.IsNullOrEmpty(pastedText))
                        {
                            string[] result = pastedText.Split(new string[] { "\r\n", " ", "\t", Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                            if (result.Length > 1 && IdGrid.CurrentCell.RowIndex < IdGrid.Rows.Count)
                            {
                                IdGrid.Rows.Insert(IdGrid.CurrentCell.RowIndex + 1, result.Length - 1);
                            }
                            for (int i = 1; i < result.Length; ++i)
                            {
                                int index = IdGrid.CurrentCell.RowIndex + i;
                                IdGrid.Rows[index].Cells[cellIndex].Value = result[i].ToUpper(CultureInfo.InvariantCulture);
                            }
                        }
                    }
                }
            }
        }

        private void box_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (IdGrid.CurrentCell != null)
            {
                if (IdGrid.CurrentCell.ColumnIndex == seatIndex)
                {
                    e.Handled = KeyPressHelperClass.ActionKeyPress(e);
                }
            }
        }

        private void box_TextChanged(object sender, EventArgs e)
        {
            if (IdGrid.CurrentCell != null)
            {
                if (IdGrid.CurrentCell.ColumnIndex == seatIndex)
                {
                    TextBox text = sender as TextBox;

                    if (text != null)
                    {
                        for (int i = 0; i < text.Text.Length; ++i)
                        {
                            int val = text.Text[i];
                            if ((val < 48 || val > 57))
                            {
                                text.Text = text.Text.Remove(i, 1);
                            }
                        }
                    }
                }
            }
        }
        private void checkActivateReason_MouseEnter(object sender, EventArgs e)
        {
            IWin32Window parent = sender as IWin32Window;
            if (parent != null)
            {
                string tooltip = UtilityLiterals.Plaintext(Resources.TooltipReinstallCheck);
                checkTip.Show(tooltip, parent, 0, checkActivateReason.Height + 1, 10000);
            }
        }
        private void checkActivateReason_MouseLeave(object sender, EventArgs e)
        {
            IWin32Window parent = sender as IWin32Window;
            if (parent != null)
            {
                checkTip.Hide(parent);
            }
        }
        #endregion // Grid events

        #region Windows Form Designer generated code
        private IContainer components;
        private TableLayoutPanel layoutInput;
        private Label labelText;
        private TextBox textInput;
        private DataGridView IdGrid;
        private CheckBox checkActivateReason;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resourceManager = new ComponentResourceManager(typeof(PanelActivationId));
            this.layoutInput = new TableLayoutPanel();
            this.labelText = new Label();
            this.textInput = new TextBox();
            this.checkActivateReason = new CheckBox();
            this.IdGrid = new DataGridView();
            this.layoutInput.SuspendLayout();
            ((ISupportInitialize)(this.IdGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutInput
            // 
            resourceManager.ApplyResources(this.layoutInput, "layoutInput");
            this.layoutInput.Controls.Add(this.labelText, 1, 1);
            this.layoutInput.Controls.Add(this.textInput, 1, 2);
            this.layoutInput.Controls.Add(this.checkActivateReason, 1, 4);
            this.layoutInput.Name = "layoutInput";
            // 
            // labelText
            // 
            resourceManager.ApplyResources(this.labelText, "labelText");
            this.labelText.Name = "labelText";
            // 
            // textInput
            // 
            this.textInput.CharacterCasing = CharacterCasing.Upper;
            resourceManager.ApplyResources(this.textInput, "textInput");
            this.textInput.Name = "textInput";
            this.layoutInput.SetRowSpan(this.textInput, 2);
            this.textInput.TextChanged += new EventHandler(this.textInput_TextChanged);
            this.textInput.KeyPress += new KeyPressEventHandler(this.textInput_KeyPress);
            // 
            // checkActivateReason
            // 
            resourceManager.ApplyResources(this.checkActivateReason, "checkActivateReason");
            this.checkActivateReason.Name = "checkActivateReason";
            this.checkActivateReason.UseVisualStyleBackColor = true;
            this.checkActivateReason.MouseEnter += new EventHandler(this.checkActivateReason_MouseEnter);
            this.checkActivateReason.MouseLeave += new EventHandler(this.checkActivateReason_MouseLeave);
            // 
            // IdGrid
            // 
            this.IdGrid.AllowUserToAddRows = false;
            this.IdGrid.AllowUserToDeleteRows = false;
            this.IdGrid.AllowUserToResizeRows = false;
            this.IdGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.IdGrid.BackgroundColor = SystemColors.Window;
            this.IdGrid.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.IdGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resourceManager.ApplyResources(this.IdGrid, "IdGrid");
            this.IdGrid.MultiSelect = false;
            this.IdGrid.Name = "IdGrid";
            this.IdGrid.RowHeadersVisible = false;
            this.IdGrid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.IdGrid.CellValueChanged += new DataGridViewCellEventHandler(this.IdGrid_CellValueChanged);
            this.IdGrid.CurrentCellDirtyStateChanged += new EventHandler(this.IdGrid_CurrentCellDirtyStateChanged);
            this.IdGrid.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.IdGrid_EditingControlShowing);
            // 
            // PanelActivationId
            // 
            resourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.IdGrid);
            this.Controls.Add(this.layoutInput);
            this.Name = "PanelActivationId";
            this.layoutInput.ResumeLayout(false);
            this.layoutInput.PerformLayout();
            ((ISupportInitialize)(this.IdGrid)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
    #endregion
}
