using System.Drawing;
using System.Windows.Forms;

namespace MinoNix.Windows.CustomControls
{
    /// <summary>
    /// The check box column of the rule grids.
    /// </summary>
    public class FormattableBooleanColumn : DataGridBoolColumn
    {
        /// <summary>
        /// Draws each cell's own value: Mono's DataGridBoolColumn draws row 0 from an edit state
        /// that it has not set until the grid's first edit.
        /// </summary>
        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum,
            Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            g.FillRectangle(backBrush, bounds);
            Rectangle box = new Rectangle(bounds.X + (bounds.Width - 13) / 2, bounds.Y + (bounds.Height - 13) / 2, 13, 13);
            bool value = true.Equals(GetColumnValueAtRow(source, rowNum));
            ControlPaint.DrawCheckBox(g, box, (value ? ButtonState.Checked : ButtonState.Normal) | ButtonState.Flat);
        }
    }
}
