/*
 * Paints a text cell with a leading icon: Paint asks the delegate for an image index for the row,
 * draws that image at the cell's left edge, then narrows the bounds so the base column draws the
 * text to its right.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MinoNix.Windows.CustomControls
{
    /// <summary>
    /// A text column that draws, before each cell's text, the image that the delegate picks for
    /// the row; a negative index draws no image.
    /// </summary>
    public class DataGridIconTextColumn : FormattableTextBoxColumn
    {
        private ImageList m_ImageList;
        private DelegateGetIconIndexForRow m_GetIconIndexForRow;

        public DataGridIconTextColumn(ImageList imageList, DelegateGetIconIndexForRow getIconIndexForRow)
        {
            m_ImageList = imageList;
            m_GetIconIndexForRow = getIconIndexForRow;
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum,
            Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            // The delegate gets the currency manager and row number, so it can pick by the row's
            // bound object.
            int iconIndex = m_GetIconIndexForRow(source, rowNum);
            if (iconIndex >= 0)
            {
                Size iconSize = m_ImageList.ImageSize;
                g.FillRectangle(backBrush, bounds.X, bounds.Y, iconSize.Width, bounds.Height);
                // The image is centred vertically; for example, a 16-pixel image in a 22-pixel row
                // sits 3 pixels below the top.
                m_ImageList.Draw(g, bounds.X, bounds.Y + (bounds.Height - iconSize.Height) / 2, iconIndex);
                // For example, a 100-pixel-wide cell with 16-pixel icons leaves the text 84
                // pixels, starting 16 pixels in.
                bounds = new Rectangle(bounds.X + iconSize.Width, bounds.Y, bounds.Width - iconSize.Width, bounds.Height);
            }
            base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
        }
    }
}
