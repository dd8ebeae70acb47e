/*
 * Declares the callback signatures for cell formatting, per-row icon index lookup and boolean
 * value changes.
 */
using System.Windows.Forms;

namespace MinoNix.Windows.CustomControls
{
    public delegate void FormatCellEventHandler(object sender, DataGridFormatCellEventArgs e);
    public delegate int DelegateGetIconIndexForRow(CurrencyManager source, int row);
    public delegate void BoolValueChangedEventHandler(object sender, BoolValueChangedEventArgs e);
}
