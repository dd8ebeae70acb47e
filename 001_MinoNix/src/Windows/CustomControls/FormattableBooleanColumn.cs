using System.Windows.Forms;

namespace MinoNix.Windows.CustomControls
{
    /// <summary>
    /// The check box column of the rule grids.
    /// </summary>
    public class FormattableBooleanColumn : DataGridBoolColumn
    {
    }
}
