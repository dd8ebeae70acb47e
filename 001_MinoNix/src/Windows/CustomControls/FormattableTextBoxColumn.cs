using System.Windows.Forms;

namespace MinoNix.Windows.CustomControls
{
    /// <summary>
    /// A text column whose cells can be kept from editing.
    /// </summary>
    public class FormattableTextBoxColumn : DataGridTextBoxColumn
    {
        public bool Editable
        {
            get { return !ReadOnly; }
            set { ReadOnly = !value; }
        }
    }
}
