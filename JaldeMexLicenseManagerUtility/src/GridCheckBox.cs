/*
 * A DataGridView checkbox cell that draws its own checkbox and can be shown as disabled through an
 * Enabled flag. It keeps that flag in a field, copies it in Clone, and reads it in Paint to choose
 * which checkbox state to draw.
 */
using System.Drawing;
using System.Windows.Forms;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Custom control for handling checkbox in the DataGridView. Name of custom cell template is
    /// "GridCheckBox".
    /// </summary>
    public class GridCheckBox : DataGridViewCheckBoxCell
    {
        // Field
        private bool enabledValue;

        // Property
        public bool Enabled
        {
            get { return enabledValue; }
            set { enabledValue = value; }
        }

        public override object Clone()
        {
            // The base clone has the same runtime type, so the cast holds; Enabled is copied
            // explicitly so the clone keeps this cell's enabled state.
            GridCheckBox gridCheckBox = (GridCheckBox)base.Clone();
            gridCheckBox.Enabled = this.Enabled;
            return gridCheckBox;
        }

        #region Method
        protected override void Paint(Graphics graphics,
                                      Rectangle clipBounds,
                                      Rectangle cellBounds,
                                      int rowIndex,
                                      DataGridViewElementStates elementState,
                                      object value, object formattedValue,
                                      string errorText,
                                      DataGridViewCellStyle cellStyle,
                                      DataGridViewAdvancedBorderStyle advancedBorderStyle,
                                      DataGridViewPaintParts paintParts)
        {
            // Draw the cell background.
            SolidBrush cellBackground = new SolidBrush(cellStyle.BackColor);
            graphics.FillRectangle(cellBackground, cellBounds);
            // The brush is disposed straight after use because each repaint creates a new one.
            cellBackground.Dispose();

            // Draw the cell borders.
            PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            Rectangle borderRectangle = cellBounds;
            // The border widths returned here shrink the cell rectangle into the area passed to
            // the renderer as its text bounds.
            Rectangle borderWidths = BorderWidths(advancedBorderStyle);

            borderRectangle.X += borderWidths.X;
            borderRectangle.Y += borderWidths.Y;
            borderRectangle.Height -= borderWidths.Height;
            borderRectangle.Width -= borderWidths.Width;

            Point checkBoxLocation = new Point();
            // The centre of the cell is moved back by 7 pixels on each axis; for example, a cell
            // at X=100 with width 40 gives 100 + 20 - 7 = 113.
            checkBoxLocation.X = cellBounds.Location.X + cellBounds.Width / 2 - 7;
            checkBoxLocation.Y = cellBounds.Location.Y + cellBounds.Height / 2 - 7;

            // The cell's selected state is passed to the renderer as its focused flag.
            bool s = this.Selected;

            using (Font font = new Font("Arial",8))
            {
                if (this.enabledValue)
                {
                    // A null value is drawn as unchecked; any other value must be a bool, or the
                    // cast throws.
                    if (this.Value != null && (bool)this.Value)
                    {
                        CheckBoxRenderer.DrawCheckBox(graphics, checkBoxLocation, borderRectangle, "", font, s, System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal);
                    }
                    else
                    {
                        CheckBoxRenderer.DrawCheckBox(graphics, checkBoxLocation, borderRectangle, "", font, s, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
                    }
                }
                else
                {
                    // A disabled cell is always drawn unchecked, whatever its value.
                    CheckBoxRenderer.DrawCheckBox(graphics, checkBoxLocation, borderRectangle, "", font, s, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled);
                }
            }
        }
        #endregion
    }
}
