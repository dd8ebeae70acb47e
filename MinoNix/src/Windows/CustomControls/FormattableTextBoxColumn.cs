using System.Drawing;
using System.Windows.Forms;

namespace MinoNix.Windows.CustomControls
{
    /// <summary>
    /// A text column whose cells can be kept from editing.
    /// </summary>
    public class FormattableTextBoxColumn : DataGridTextBoxColumn
    {
        private bool m_bEditable = true;

        public bool Editable
        {
            get { return m_bEditable; }
            set { m_bEditable = value; }
        }

        /// <summary>
        /// A cell that is not editable gets no edit box.
        /// </summary>
        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly,
            string displayText, bool cellIsVisible)
        {
            if (m_bEditable)
            {
                base.Edit(source, rowNum, bounds, readOnly, displayText, cellIsVisible);
            }
        }
    }
}
