using System.Globalization;
using System.Windows.Forms;

namespace MODGLUPDTJV
{
    // A text box column whose cells, while edited, take only digits, control keys and, where
    // AllowDecimal is true, one decimal separator.
    public class DataGridViewNumericTextBoxColumn : DataGridViewTextBoxColumn
    {
        public bool AllowDecimal { get; set; }

        public DataGridViewNumericTextBoxColumn()
        {
            CellTemplate = new DataGridViewNumericTextBoxCell();
        }

        public override object Clone()
        {
            var column = (DataGridViewNumericTextBoxColumn)base.Clone();
            column.AllowDecimal = AllowDecimal;
            return column;
        }
    }

    public class DataGridViewNumericTextBoxCell : DataGridViewTextBoxCell
    {
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            DataGridView.EditingControl.KeyPress -= EditingControl_KeyPress;
            DataGridView.EditingControl.KeyPress += EditingControl_KeyPress;
        }

        // The grid hands the same editing control to every text cell, so the filter leaves with the edit.
        public override void DetachEditingControl()
        {
            DataGridView.EditingControl.KeyPress -= EditingControl_KeyPress;
            base.DetachEditingControl();
        }

        private void EditingControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            var textBox = (TextBox)sender;
            string mSep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar))
                return;
            // A separator may replace the selected text, so only the unselected text is checked.
            if (((DataGridViewNumericTextBoxColumn)OwningColumn).AllowDecimal && e.KeyChar.ToString() == mSep && !textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Contains(mSep))
                return;
            e.Handled = true;
        }
    }
}
