using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using MySql.Data.MySqlClient;

namespace MODGLUPDTJV
{
    public partial class GLUpdtJV : System.Windows.Forms.Form
    {
        private string mQuery;
        private int mtranno;
        private System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
        // 0 views the voucher; 1 or more lets lines be added and edited.
        private int AddMode;

        public GLUpdtJV(string mBrancode, string mVochtype, string mVochno, int mAddMode)
        {
            InitializeComponent();
            AddMode = mAddMode;
            Load += (sender, e) =>
            {
                brancode.Text = mBrancode;
                vochtype.Text = mVochtype;
                vochno.Text = mVochno;
                PopDataGridView();
                RefrTotal();
            };
        }

        // Enter in the voucher number opens that voucher in the same window.
        private void vochno_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                PopDataGridView();
                RefrTotal();
            }
        }

        // ===============================================================
        // Grid: DataGridView
        // ===============================================================
        private void SetupGridView()
        {
            //tranno,acctcode,acctdesc,h_acctcode,
            //refno,refdate,remarks,dramount,cramount,
            //projcode,projdesc,h_projcode
            var withBlock = default(DataGridViewTextBoxColumn);
            var withBlock1 = default(DataGridViewTextBoxColumn);
            // The two numeric columns are created here and built again below. Only the second
            // instances are ever added to the grid.
            var withBlock2 = new DataGridViewNumericTextBoxColumn();
            var withBlock3 = new DataGridViewNumericTextBoxColumn();
            var withBlock4 = default(DataGridViewButtonColumn);
            var withBlock6 = default(DataGridViewButtonColumn);
            var withBlock7 = default(DataGridViewButtonColumn);
            var withBlock8 = default(DataGridViewButtonColumn);
            var withBlock9 = default(DataGridViewButtonColumn);
            var withBlock10 = default(DataGridViewTextBoxColumn);
            var withBlock11 = new DataGridViewTextBoxColumn();
            var withBlock12 = new DataGridViewTextBoxColumn();
            var withBlock13 = new DataGridViewTextBoxColumn();
            var withBlock14 = new DataGridViewTextBoxColumn();
            var withBlock15 = new DataGridViewTextBoxColumn();
            // Rows can't be added or deleted by the grid itself, so every row comes from
            // PopDataGridView or from Datagridupdate1.
            DataGridView1.AllowUserToAddRows = false;
            DataGridView1.AllowUserToDeleteRows = false;
            DataGridView1.AllowUserToResizeColumns = true;
            
            DataGridView1.Columns.Clear();

            withBlock = new DataGridViewTextBoxColumn();
            withBlock.HeaderText = "#.";
            withBlock.Name = "tranno";
            withBlock.DataPropertyName = "tranno";
            withBlock.Width = 35;
            // The line number is typed as double to match the amount columns, and it is read-only
            // because PopDataGridView assigns it.
            withBlock.ValueType = typeof(double);
            withBlock.ReadOnly = true;
            withBlock.Frozen = false;
            withBlock.Resizable = DataGridViewTriState.True;
            withBlock.SortMode = DataGridViewColumnSortMode.NotSortable;
            withBlock.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            withBlock1 = new DataGridViewTextBoxColumn();
            withBlock1.HeaderText = "Code";
            withBlock1.Name = "acctcode";
            withBlock1.DataPropertyName = "acctcode";
            withBlock1.ValueType = typeof(string);
            withBlock1.Width = 75;
            withBlock1.ReadOnly = false;
            withBlock1.Frozen = false;
            withBlock1.Resizable = DataGridViewTriState.True;
            withBlock1.SortMode = DataGridViewColumnSortMode.NotSortable;
            withBlock1.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            withBlock4 = new DataGridViewButtonColumn();
            withBlock4.HeaderText = ">";
            withBlock4.Name = "h_acctcode";
            withBlock4.DataPropertyName = "h_acctcode";
            withBlock4.Text = ">";
            withBlock4.Width = 20;
            withBlock4.ReadOnly = true;
            withBlock4.Frozen = false;
            withBlock4.Resizable = DataGridViewTriState.True;
            withBlock4.ValueType = typeof(string);
            withBlock4.SortMode = DataGridViewColumnSortMode.NotSortable;
            withBlock4.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            withBlock10 = new DataGridViewTextBoxColumn();
            withBlock10.HeaderText = "Description";
            withBlock10.Name = "acctdesc";
            withBlock10.DataPropertyName = "acctdesc";
            withBlock10.ValueType = typeof(string);
            withBlock10.Width = 200;
            withBlock10.ReadOnly = true;
            withBlock10.Frozen = false;
            withBlock10.Resizable = DataGridViewTriState.True;
            withBlock10.SortMode = DataGridViewColumnSortMode.NotSortable;
            withBlock10.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            withBlock10.DefaultCellStyle.BackColor = Color.WhiteSmoke;

            withBlock14 = new DataGridViewTextBoxColumn();
            withBlock14.HeaderText = "RefNo";
            withBlock14.Name = "refno";
            withBlock14.DataPropertyName = "refno";
            withBlock14.Width = 75;
            withBlock14.ReadOnly = false;
            withBlock14.Frozen = false;
            withBlock14.Resizable = DataGridViewTriState.True;
            withBlock14.ValueType = typeof(string);
            withBlock14.MaxInputLength = 50;

            withBlock6 = new DataGridViewButtonColumn();
            withBlock6.HeaderText = ">";
            withBlock6.Name = "h_refno";
            withBlock6.DataPropertyName = "h_refno";
            withBlock6.Text = ">";
            withBlock6.Width = 20;
            withBlock6.ReadOnly = true;
            withBlock6.Frozen = false;
            withBlock6.Resizable = DataGridViewTriState.True;
            withBlock6.ValueType = typeof(string);
            withBlock6.SortMode = DataGridViewColumnSortMode.NotSortable;
            withBlock6.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            // The reference-number lookup button, the reference date and its button are hidden,
            // but they keep their places in the column order.
            withBlock6.Visible = false;

            withBlock13 = new DataGridViewTextBoxColumn();
            withBlock13.HeaderText = "RefDate";
            withBlock13.Name = "refdate";
            withBlock13.DataPropertyName = "refdate";
            withBlock13.Width = 80;
            withBlock13.ReadOnly = true;
            withBlock13.Frozen = false;
            withBlock13.Resizable = DataGridViewTriState.True;
            withBlock13.ValueType = typeof(string);
            withBlock13.MaxInputLength = 50;
            withBlock13.Visible = false;

            withBlock7 = new DataGridViewButtonColumn();
            withBlock7.HeaderText = ">";
            withBlock7.Name = "h_refdate";
            withBlock7.DataPropertyName = "h_refdate";
            withBlock7.Text = ">";
            withBlock7.Width = 20;
            withBlock7.ReadOnly = true;
            withBlock7.Frozen = false;
            withBlock7.Resizable = DataGridViewTriState.True;
            withBlock7.ValueType = typeof(string);
            withBlock7.SortMode = DataGridViewColumnSortMode.NotSortable;
            withBlock7.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            withBlock7.Visible = false;

            withBlock15 = new DataGridViewTextBoxColumn();
            withBlock15.HeaderText = "Narration";
            withBlock15.Name = "remarks";
            withBlock15.DataPropertyName = "remarks";
            withBlock15.Width = 200;
            withBlock15.ReadOnly = false;
            withBlock15.Frozen = false;
            withBlock15.Resizable = DataGridViewTriState.True;
            withBlock15.ValueType = typeof(string);
            withBlock15.MaxInputLength = 200;

            withBlock8 = new DataGridViewButtonColumn();
            withBlock8.HeaderText = ">";
            withBlock8.Name = "h_remarks";
            withBlock8.DataPropertyName = "h_remarks";
            withBlock8.Text = ">";
            withBlock8.Width = 20;
            withBlock8.ReadOnly = true;
            withBlock8.Frozen = false;
            withBlock8.Resizable = DataGridViewTriState.True;
            withBlock8.ValueType = typeof(string);
            withBlock8.SortMode = DataGridViewColumnSortMode.NotSortable;
            withBlock8.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            withBlock2 = new DataGridViewNumericTextBoxColumn();
            withBlock2.HeaderText = "Debit";
            withBlock2.Name = "dramount";
            withBlock2.DataPropertyName = "dramount";
            withBlock2.AllowDecimal = true;
            withBlock2.Width = 90;
            withBlock2.ReadOnly = false;
            withBlock2.Frozen = false;
            withBlock2.Resizable = DataGridViewTriState.True;
            withBlock2.ValueType = typeof(double);
            withBlock2.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            // Typing is limited to 15 characters, and that limit includes decimal separators.
            withBlock2.MaxInputLength = 15;
            withBlock2.DefaultCellStyle.FormatProvider = ci;
            withBlock2.DefaultCellStyle.Format = "N2";

            withBlock3 = new DataGridViewNumericTextBoxColumn();
            withBlock3.HeaderText = "Credit";
            withBlock3.Name = "cramount";
            withBlock3.DataPropertyName = "cramount";
            withBlock3.AllowDecimal = true;
            withBlock3.Width = 90;
            withBlock3.ReadOnly = false;
            withBlock3.Frozen = false;
            withBlock3.Resizable = DataGridViewTriState.True;
            withBlock3.ValueType = typeof(double);
            withBlock3.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            withBlock3.MaxInputLength = 15;
            withBlock3.DefaultCellStyle.FormatProvider = ci;
            withBlock3.DefaultCellStyle.Format = "N2";

            withBlock11 = new DataGridViewTextBoxColumn();
            withBlock11.HeaderText = "Project";
            withBlock11.Name = "projcode";
            withBlock11.DataPropertyName = "projcode";
            withBlock11.Width = 75;
            withBlock11.ReadOnly = false;
            withBlock11.Frozen = false;
            withBlock11.Resizable = DataGridViewTriState.True;
            withBlock11.ValueType = typeof(string);
            withBlock11.MaxInputLength = 15;
            withBlock11.SortMode = DataGridViewColumnSortMode.NotSortable;
            withBlock11.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            withBlock9 = new DataGridViewButtonColumn();
            withBlock9.HeaderText = ">";
            withBlock9.Name = "h_projcode";
            withBlock9.DataPropertyName = "h_projcode";
            withBlock9.Text = ">";
            withBlock9.Width = 20;
            withBlock9.ReadOnly = true;
            withBlock9.Frozen = false;
            withBlock9.Resizable = DataGridViewTriState.True;
            withBlock9.ValueType = typeof(string);
            withBlock9.SortMode = DataGridViewColumnSortMode.NotSortable;
            withBlock9.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            withBlock12 = new DataGridViewTextBoxColumn();
            withBlock12.HeaderText = "Project";
            withBlock12.Name = "projdesc";
            withBlock12.DataPropertyName = "projdesc";
            withBlock12.ValueType = typeof(string);
            withBlock12.Width = 150;
            withBlock12.ReadOnly = true;
            withBlock12.Frozen = false;
            withBlock12.Resizable = DataGridViewTriState.True;
            withBlock12.SortMode = DataGridViewColumnSortMode.NotSortable;
            withBlock12.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            withBlock12.DefaultCellStyle.BackColor = Color.WhiteSmoke;

            // Columns are added here in display order, and the position of each one is what
            // PopDataGridView's string arrays depend on. The order in which the objects were
            // created above does not matter.
            DataGridView1 .Columns.Add(withBlock);
            DataGridView1 .Columns.Add(withBlock1);
            DataGridView1 .Columns.Add(withBlock4);
            DataGridView1 .Columns.Add(withBlock10);
            DataGridView1 .Columns.Add(withBlock14);
            DataGridView1 .Columns.Add(withBlock6);
            DataGridView1 .Columns.Add(withBlock13);
            DataGridView1 .Columns.Add(withBlock7);
            DataGridView1 .Columns.Add(withBlock15);
            DataGridView1 .Columns.Add(withBlock8);
            DataGridView1 .Columns.Add(withBlock2);
            DataGridView1 .Columns.Add(withBlock3);
            DataGridView1 .Columns.Add(withBlock11);
            DataGridView1 .Columns.Add(withBlock9);
            DataGridView1 .Columns.Add(withBlock12);
            DataGridView1 .Refresh();
        }

        // Load DG using Query

        private void PopDataGridView()
        {
            // Rows are cleared before SetupGridView, because Columns.Clear in SetupGridView needs
            // the grid to be empty of rows.
            DataGridView1.Rows.Clear();
            
            SetupGridView();

            mQuery = "Select b.tranno,b.acctcode,c.acctdesc,b.refno,b.refdate,b.remarks,";
            mQuery = mQuery + "b.drcrtype,b.drcrsign,b.amount,b.dramount,b.cramount, ";
            mQuery = mQuery + "b.projcode,e.projdesc ";
            mQuery = mQuery + "From (((gltran b ";
            mQuery = mQuery + "left join glaccts c on c.brancode=b.brancode and c.acctcode=b.acctcode) ";
            // glmast is joined but no column from it is selected or filtered on, so it changes the
            // result only if it holds more than one row for the same voucher key.
            mQuery = mQuery + "left join glmast a on a.brancode=b.brancode and a.vochtype=b.vochtype and a.vochno=b.vochno) ";
            mQuery = mQuery + "left join glprojects e on e.brancode=b.brancode and e.projcode=b.projcode) ";
            // brancode goes through Val, so non-numeric text becomes 0 and builds no
            // quote-breaking SQL. vochtype and vochno are quoted with single quotes doubled.
            mQuery = mQuery + "where b.brancode=" + Conversions.ToString(Conversion.Val(brancode.Text)) + " and b.vochtype='" + vochtype.Text.Replace("'", "''") + "' and b.vochno='" + vochno.Text.Replace("'", "''") + "' ";
            mQuery = mQuery + "order by b.tranno ";
            DataTable dt = DBFunctions.getdata(DBFunctions.dsnCompType, DBFunctions.dsnCompStr, mQuery);

            // mtranno is a form field and ends up holding the count of loaded lines, so code that
            // appends lines can continue numbering from it.
            mtranno = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Lines with no account code are skipped entirely and take no number. The null
                // check inside the row array for acctcode can therefore never take its first
                // branch.
                if (!Information.IsDBNull(dt.Rows[i]["acctcode"]))
                {
                    // Line numbers are renumbered from 1 in query order instead of being copied
                    // from the stored tranno, so gaps left by deleted lines close up on reload.
                    mtranno = mtranno + 1;

                    // Cell order must match the column order built in SetupGridView: tranno,
                    // acctcode, h_acctcode, acctdesc, refno, h_refno, refdate, h_refdate, remarks,
                    // h_remarks, dramount, cramount, projcode, h_projcode, projdesc. The empty
                    // strings fill the button columns, so inserting a column in one place without
                    // the other shifts every later value.
                    string[] row = new string[] { Conversions.ToString(mtranno), Conversions.ToString(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["acctcode"]), " ", dt.Rows[i]["acctcode"])), "", Conversions.ToString(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["acctdesc"]), " ", dt.Rows[i]["acctdesc"])), Conversions.ToString(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["refno"]), " ", dt.Rows[i]["refno"])), "", Conversions.ToString(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["refdate"]), " ", dt.Rows[i]["refdate"])), "", Conversions.ToString(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["remarks"]), " ", dt.Rows[i]["remarks"])), "", Strings.Format(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["dramount"]), 0, dt.Rows[i]["dramount"]), "#,##0.00"), Strings.Format(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["cramount"]), 0, dt.Rows[i]["cramount"]), "#,##0.00"), Conversions.ToString(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["projcode"]), " ", dt.Rows[i]["projcode"])), "", Conversions.ToString(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["projdesc"]), " ", dt.Rows[i]["projdesc"])) };
                    DataGridView1.Rows.Add(row);
                }
            }
            // Rows were added as preformatted strings, so the debit column is set back to double
            // with "N2" through ci after loading; cells typed in later then format the same way as
            // the loaded ones.
            var withBlock = DataGridView1.Columns["dramount"];
            withBlock.ValueType = typeof(double);
            withBlock.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            withBlock.DefaultCellStyle.FormatProvider = ci;
            withBlock.DefaultCellStyle.Format = "N2";

            var withBlock1 = DataGridView1.Columns["cramount"];
            withBlock1.ValueType = typeof(double);
            withBlock1.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            withBlock1.DefaultCellStyle.FormatProvider = ci;
            withBlock1.DefaultCellStyle.Format = "N2";
        }
        /// <summary>
        /// Cancelling the event keeps the grid from showing its default error dialog, for example
        /// when typed text can't be converted to the column's double type. The bad value is not
        /// committed to the cell.
        /// </summary>
        private void DataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true;
        }
        private void DataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // The handler acts only when AddMode is 1 or higher, so in view mode clicks don't
            // change lines. The last argument is false here, while CellEndEdit passes true, which
            // keeps a plain click apart from a finished edit.
            if (AddMode >= 1)
                Datagridupdate1(e.RowIndex, false, false);
        }
        private void DataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (AddMode >= 1)
                Datagridupdate1(e.RowIndex, false, true);
        }

        private void DataGridView1_KeyDown(object sender, KeyEventArgs e)
        {
            if (AddMode >= 1)
            {
                switch (e.KeyCode)
                {
                    case Keys.F2:
                        {
                            // F2 passes row 0 and true for the second argument, unlike the click
                            // and edit handlers, which pass the row that was acted on with false.
                            Datagridupdate1(0, true, true);
                            break;
                        }
                }
            }
        }
        private void DataGridView1_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            // Totals are recalculated after the user removes a line, so the debit and credit sums
            // never include a row that is gone.
            RefrTotal();
        }

        // Loaded amounts are strings such as "1,234.50" and typed ones are doubles: both convert
        // at their full value.
        private void RefrTotal()
        {
            double mDrTotal = 0;
            double mCrTotal = 0;
            foreach (DataGridViewRow withBlock in DataGridView1.Rows)
            {
                mDrTotal = mDrTotal + Conversions.ToDouble(withBlock.Cells["dramount"].Value);
                mCrTotal = mCrTotal + Conversions.ToDouble(withBlock.Cells["cramount"].Value);
            }
            drtotal.Text = mDrTotal.ToString("N2", ci);
            crtotal.Text = mCrTotal.ToString("N2", ci);
        }

        // F2 (mNewLine) appends a line; otherwise a click (mEdited false) on a ">" button opens its
        // list, and a finished edit (mEdited true) of a code fills its description.
        private void Datagridupdate1(int mRow, bool mNewLine, bool mEdited)
        {
            if (mNewLine)
            {
                mtranno = mtranno + 1;
                DataGridView1.Rows.Add(new object[] { Conversions.ToString(mtranno), "", "", "", "", "", "", "", "", "", 0.0, 0.0, "", "", "" });
                DataGridView1.CurrentCell = DataGridView1.Rows[DataGridView1.Rows.Count - 1].Cells["acctcode"];
            }
            else if (mRow >= 0)
            {
                var withBlock = DataGridView1.Rows[mRow];
                string mColumn = DataGridView1.Columns[DataGridView1.CurrentCell.ColumnIndex].Name;
                if (!mEdited && mColumn == "h_acctcode")
                    PickList(withBlock, "select acctcode,acctdesc from glaccts where brancode=@brancode order by acctcode", "acctcode", "acctdesc");
                else if (!mEdited && mColumn == "h_projcode")
                    PickList(withBlock, "select projcode,projdesc from glprojects where brancode=@brancode order by projcode", "projcode", "projdesc");
                else if (!mEdited && mColumn == "h_remarks")
                    PickList(withBlock, "select distinct remarks from gltran where brancode=@brancode order by remarks", "remarks");
                else if (mEdited && mColumn == "acctcode")
                    withBlock.Cells["acctdesc"].Value = GetDesc("select acctdesc from glaccts where brancode=@brancode and acctcode=@code", withBlock.Cells["acctcode"].Value);
                else if (mEdited && mColumn == "projcode")
                    withBlock.Cells["projdesc"].Value = GetDesc("select projdesc from glprojects where brancode=@brancode and projcode=@code", withBlock.Cells["projcode"].Value);
            }
            if (mEdited)
                RefrTotal();
        }

        // The description of a code in the form's branch, blank when there is none.
        private string GetDesc(string mSql, object mCode)
        {
            DataTable dt = DBFunctions.getdata(DBFunctions.dsnCompType, DBFunctions.dsnCompStr, mSql, new MySqlParameter("@brancode", Conversion.Val(brancode.Text)), new MySqlParameter("@code", mCode));
            return dt.Rows.Count == 0 ? "" : Conversions.ToString(dt.Rows[0][0]);
        }

        // A modal list of the query's rows; the row picked by double-click or Enter fills mColumns
        // of mRow in the query's column order. Closing the list picks nothing.
        private void PickList(DataGridViewRow mRow, string mSql, params string[] mColumns)
        {
            var withBlock = new Form();
            var withBlock1 = new DataGridView();
            withBlock1.Dock = DockStyle.Fill;
            withBlock1.ReadOnly = true;
            withBlock1.AllowUserToAddRows = false;
            withBlock1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            withBlock1.DataSource = DBFunctions.getdata(DBFunctions.dsnCompType, DBFunctions.dsnCompStr, mSql, new MySqlParameter("@brancode", Conversion.Val(brancode.Text)));
            withBlock1.CellDoubleClick += (sender, e) => { if (e.RowIndex >= 0) withBlock.DialogResult = DialogResult.OK; };
            withBlock1.KeyDown += (sender, e) => { if (e.KeyCode == Keys.Enter) { e.Handled = true; withBlock.DialogResult = DialogResult.OK; } };
            withBlock.Text = "Select";
            withBlock.Size = new Size(420, 320);
            withBlock.StartPosition = FormStartPosition.CenterParent;
            withBlock.Controls.Add(withBlock1);
            if (withBlock.ShowDialog(this) == DialogResult.OK && withBlock1.CurrentRow != null)
                for (int i = 0; i < mColumns.Length; i++)
                    mRow.Cells[mColumns[i]].Value = withBlock1.CurrentRow.Cells[i].Value;
            withBlock.Dispose();
        }
    }
}
