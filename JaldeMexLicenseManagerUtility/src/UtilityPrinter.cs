using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// UtilityPrinter class
    /// </summary>
    public class UtilityPrinter : IDisposable
    {
        private PrintDialog printDialog1 = new PrintDialog();
        private PrintDocument printDocument = new PrintDocument();
        private int linesPrinted;
        private string[] lines;
        private Bitmap bitmap;
        private bool isqrcontrol;
        private RichTextBox _rtb;
        /// <summary>
        /// Index of the first character of the next rich-text page; it carries from one page to the
        /// next.
        /// </summary>
        private int _firstCharOnPage = 0;
        private const int WM_USER = 0x0400;
        /// <summary>
        /// EM_FORMATRANGE is WM_USER + 57, that is, 0x0439.
        /// </summary>
        private const int EM_FORMATRANGE = WM_USER + 57;

        /// <summary>
        /// Initializes a new instance of the <see cref="UtilityPrinter"/> class
        /// </summary>
        /// <param name="data">The string data</param>
        public UtilityPrinter(string[] data)
        {
            this.lines = data;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="UtilityPrinter"/> class
        /// </summary>
        /// <param name="richTextBox">The richtextbox control</param>
        public UtilityPrinter(RichTextBox richTextBox)
        {
            this._rtb = richTextBox;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="UtilityPrinter"/> class
        /// </summary>
        /// <param name="data">The string array data</param>
        /// <param name="sourceBitmap">The source bitmap</param>
        /// <param name="isBarcode">If we have to print barcode additionally</param>
        public UtilityPrinter(string[] data, Bitmap sourceBitmap, bool isBarcode)
        {
            this.lines = data;
            this.bitmap = sourceBitmap;
            this.isqrcontrol = isBarcode;
        }

        /// <summary>
        /// To start the printing.
        /// </summary>
        public void StartPrint()
        {
            this.printDialog1.Document = this.printDocument;

            if (this.printDialog1.ShowDialog() == DialogResult.OK)
            {
                // Attach the print event handler, once however often StartPrint runs
                this.printDocument.PrintPage -= new PrintPageEventHandler(this.OnPrintPage);
                this.printDocument.BeginPrint -= new PrintEventHandler(this.OnBeginPrint);
                this.printDocument.EndPrint -= new PrintEventHandler(this.OnEndPrint);
                this.printDocument.PrintPage += new PrintPageEventHandler(this.OnPrintPage);
                this.printDocument.BeginPrint += new PrintEventHandler(this.OnBeginPrint);
                this.printDocument.EndPrint += new PrintEventHandler(this.OnEndPrint);
                this.printDocument.Print();
            }
        }

        /// <summary>
        /// Will be called when the PrintDocument starts printing.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">Parameters for the event.</param>
        private void OnBeginPrint(object sender, PrintEventArgs e)
        {
            if (this._rtb != null)
            {
                // Resets the rich-text position so each print job starts at the first character.
                this._firstCharOnPage = 0;
            }
            else
            {
                if (this.lines != null)
                {
                    int i = 0;

                    foreach (var line in this.lines)
                    {
                        // Lines are trimmed in place, which changes the caller's array.
                        this.lines[i++] = line.TrimEnd(new[] { '\r' });
                    }
                }
            }
        }

        /// <summary>
        /// Event handler called by the PrintDocument to actually print the output.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">Parameters for the event.</param>
        private void OnPrintPage(object sender, PrintPageEventArgs e)
        {
            if (this._rtb != null)
            {
                // Renders one page and gets back the index of the first character that did not
                // fit.
                this._firstCharOnPage = FormatRange(false, e, this._firstCharOnPage, this._rtb.TextLength, this._rtb);

                if (this._firstCharOnPage < this._rtb.TextLength)
                {
                    e.HasMorePages = true;
                }
                else
                {
                    e.HasMorePages = false;
                }
            }
            else
            {
                if (this.lines != null && this.isqrcontrol)
                {
                    int x;
                    int y;

                    Brush brush;
                    Font font;
                    UpdateFont(e, out x, out y, out brush, out font);

                    // The bitmap is drawn at the top left of every page; the text starts 10 pixels
                    // to its right.
                    e.Graphics.DrawImage(this.bitmap, x, y);
                    y += 5;

                    x += bitmap.Width + 10;
                    // Resumes from linesPrinted, so later pages carry on where the previous page
                    // stopped.
                    y = this.CheckHasMorePageOrNot(e, x, y, brush, font);

                    if (e.HasMorePages)
                    {
                        return;
                    }
                }
                else if (this.lines != null)
                {
                    int x;
                    int y;
                    Brush brush;
                    Font font;

                    UpdateFont(e, out x, out y, out brush, out font);

                    y = this.CheckHasMorePageOrNot(e, x, y, brush, font);
                    if (e.HasMorePages)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// To check if has more pages.
        /// </summary>
        /// <param name="e">Parameters for the event.</param>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="brush">Brush.</param>
        /// <param name="font">Font.</param>
        /// <returns>Returns Y int</returns>
        private int CheckHasMorePageOrNot(PrintPageEventArgs e, int x, int y, Brush brush, Font font)
        {
            // Print each line of the file.
            while (this.linesPrinted < this.lines.Length)
            {
                // Lines are 15 units apart; page units default to hundredths of an inch.
                e.Graphics.DrawString(this.lines[this.linesPrinted++], font, brush, x, y);
                y += 15;

                // If more lines exist, print another page.
                if (y >= e.MarginBounds.Bottom)
                {
                    e.HasMorePages = true;
                    // The returned y is 0 when the page is full; callers only check HasMorePages.
                    return 0;
                }
            }

            // The line counter is reset so the next print job starts from the first line.
            this.linesPrinted = 0;
            e.HasMorePages = false;
            return y;
        }

        /// <summary>
        /// To update the font.
        /// </summary>
        /// <param name="e">Parameters for the event.</param>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="brush">Brush.</param>
        /// <param name="font">Font.</param>
        private static void UpdateFont(PrintPageEventArgs e, out int x, out int y, out Brush brush, out Font font)
        {
            x = e.MarginBounds.Left;
            y = e.MarginBounds.Top;

            brush = SystemBrushes.WindowText;
            font = SystemFonts.DefaultFont;
        }
        /// <summary>
        /// Will be called when the PrintDocument end printing.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">Parameters for the event.</param>
        private void OnEndPrint(object sender, PrintEventArgs e)
        {
            if (this._rtb != null)
            {
                // Frees the cached formatting data the rich edit control keeps after
                // EM_FORMATRANGE.
                FormatRangeDone(this._rtb);
            }
        }

        /// <summary>
        /// Converts hundredths of an inch to twips
        /// </summary>
        /// <param name="n">value in hundredths of an inch</param>
        /// <returns>value in twips</returns>
        private static int HundredthInchToTwips(int n)
        {
            // 1440 twips per inch divided by 100 gives 14.4, so 100 hundredths of an inch gives
            // 1440 twips.
            return (int)(n * 14.4);
        }

        /// <summary>
        /// Format text for rich text printing
        /// </summary>
        /// <param name="measureOnly">true to measure only</param>
        /// <param name="e">Graphic object info</param>
        /// <param name="charFrom">start char position</param>
        /// <param name="charTo">end char position</param>
        /// <param name="richTextBox">RichTextBox object</param>
        /// <returns>character to start next session</returns>
        [SecurityCritical]
        private static int FormatRange(bool measureOnly, PrintPageEventArgs e, int charFrom, int charTo, Control richTextBox)
        {
            if (richTextBox == null)
            {
                throw new ArgumentNullException("richTextBox");
            }

            // Specify which characters to print
            STRUCT_CHARRANGE charRange;
            charRange.cpMin = charFrom;
            charRange.cpMax = charTo;

            // Specify the area inside page margins
            STRUCT_RECT rectangle;
            // MarginBounds and PageBounds are in hundredths of an inch, and EM_FORMATRANGE expects
            // twips.
            rectangle.top = HundredthInchToTwips(e.MarginBounds.Top);
            rectangle.bottom = HundredthInchToTwips(e.MarginBounds.Bottom);
            rectangle.left = HundredthInchToTwips(e.MarginBounds.Left);
            rectangle.right = HundredthInchToTwips(e.MarginBounds.Right);

            // Specify the area for the whole page
            STRUCT_RECT pageRectangle;
            pageRectangle.top = HundredthInchToTwips(e.PageBounds.Top);
            pageRectangle.bottom = HundredthInchToTwips(e.PageBounds.Bottom);
            pageRectangle.left = HundredthInchToTwips(e.PageBounds.Left);
            pageRectangle.right = HundredthInchToTwips(e.PageBounds.Right);

            // Get device context of output device
            IntPtr hdc = e.Graphics.GetHdc();

            // Fill in the FORMATRANGE structure
            STRUCT_FORMATRANGE formatRange;
            formatRange.chrg = charRange;
            formatRange.hdc = hdc;
            // The same DC is used for rendering and for measuring, so the layout matches the
            // printer.
            formatRange.hdcTarget = hdc;
            formatRange.rc = rectangle;
            formatRange.rcPage = pageRectangle;

            // Non-Zero wParam means render, Zero means measure
            IntPtr wParam = (measureOnly ? IntPtr.Zero : (IntPtr)1);

            // Allocate the FORMATRANGE structure object in rtf windows memory
            IntPtr formatRangePointerInRtfBoxMemory = Marshal.AllocCoTaskMem(Marshal.SizeOf(formatRange));

            // Copy the managed FORMATRANGE structure object to the object
            // in memory created for the rich text box

            Marshal.StructureToPtr(formatRange, formatRangePointerInRtfBoxMemory, false);

            // Send a rendering message to rich text box.
            // The EM_FORMATRANGE message will cause the rich text box copy content to the printer DC
            IntPtr res = NativeMethods.SendMessage(richTextBox.Handle, EM_FORMATRANGE, wParam, formatRangePointerInRtfBoxMemory);

            // Free the memory,
            Marshal.FreeCoTaskMem(formatRangePointerInRtfBoxMemory);

            // Release the device context
            e.Graphics.ReleaseHdc(hdc);

            // The message returns the index of the first character that did not fit on the page.
            return res.ToInt32();
        }

        /// <summary>
        /// Release cached information related to rich text box
        /// </summary>
        /// <param name="richTextBox">RichTextBox containing information to free</param>
        private static void FormatRangeDone(Control richTextBox)
        {
            if (richTextBox == null)
            {
                throw new ArgumentNullException("richTextBox");
            }

            // A zero lParam with EM_FORMATRANGE tells the control to release its cached formatting
            // data.
            IntPtr formatRangePointerInRtfBoxMemory = new IntPtr(0);

            // Send message to destroy internal information related to the EM_FORMATRANGE message for the rich text box.
            NativeMethods.SendMessage(richTextBox.Handle, EM_FORMATRANGE, IntPtr.Zero, formatRangePointerInRtfBoxMemory);
        }

        /// <summary>
        /// Dispose Function.
        /// </summary>
        /// <param name="disposing">Dispose or not.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.printDialog1 != null)
                {
                    this.printDialog1.Dispose();
                }

                if (this.printDocument != null)
                {
                    this.printDocument.Dispose();
                }
            }
        }

        /// <summary>
        /// Disposing the printing object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Structure for CHARFORMAT structure
        /// </summary>
        private struct CHARFORMATSTRUCT
        {
            // Specifies size of structure
            public int cbSize;

            // Characteristics to be set
            public uint dwMask;

            // Special effects
            public uint dwEffects;

            // Character height
            public int yHeight;

            // Baseline offset
            public int yOffset;

            // Text color.
            public int crTextColor;

            // character set value
            public byte bCharSet;

            // pitch and family values
            public byte bPitchAndFamily;

            // Font name.
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] szFaceName;
        };

        /// <summary>
        /// get handle for the dll user32 importing the dll method SendMessage
        /// </summary>
        internal static class NativeMethods
        {
            /// <summary>
            /// Pointer to a function that processes messages for the window class.
            /// </summary>
            /// <param name="hWnd">A handle to the window whose window procedure is to receive the message.</param>
            /// <param name="wMsg">The message.</param>
            /// <param name="wParam">Additional message-specific information.</param>
            /// <param name="lParam">Additional message-specific information.</param>
            /// <returns>The return value specifies the result of the message processing and depends on the message sent.</returns>
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            internal static extern IntPtr SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);
        }

     

        /// <summary>
        /// Contains information about a range of characters in a rich edit control.
        /// </summary>
        private struct STRUCT_CHARRANGE
        {
            /// <summary>
            /// Character position of the first character within the range.
            /// </summary>
            public int cpMin;

            /// <summary>
            /// Character position of the first character following the range.
            /// </summary>
            public int cpMax;
        }

        /// <summary>
        /// Contains information that a rich edit control uses to format its output for a particular device.
        /// </summary>
        private struct STRUCT_FORMATRANGE
        {
            /// <summary>
            /// Field order must match the native FORMATRANGE layout: hdc, hdcTarget, rc, rcPage,
            /// chrg.
            /// </summary>
            public IntPtr hdc;

            public IntPtr hdcTarget;

            public STRUCT_RECT rc;

            public STRUCT_RECT rcPage;

            public STRUCT_CHARRANGE chrg;
        }

        /// <summary>
        /// Contains information about the size and position of a rectangle.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct STRUCT_RECT
        {
            /// <summary>
            /// Specifies x minimum value.
            /// </summary>
            public int left;

            /// <summary>
            /// Specifies the y minimum value.
            /// </summary>
            public int top;

            /// <summary>
            /// Specifies the x maximum value.
            /// </summary>
            public int right;

            /// <summary>
            /// Specifies the y maximum value.
            /// </summary>
            public int bottom;
        }
    }
}
