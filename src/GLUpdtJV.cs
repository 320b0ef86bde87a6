/*
 * Shows the lines of one journal voucher in a grid, with debit and credit totals beneath it. The
 * voucher is chosen by branch, voucher type and voucher number. On load, and again when Enter is
 * pressed in the voucher number box, PopDataGridView rebuilds the grid's columns, fills them from
 * gltran joined to account and project names, and then RefrTotal sums the amounts. When AddMode is
 * 1 or more, grid events go through Datagridupdate1: F2 appends a numbered line, a click on a ">"
 * column opens a modal PickList, and a finished code edit looks up its description through
 * GetDesc. The mtranno field is shared by loading and F2, so new lines carry on the numbering of
 * the loaded ones.
 */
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
        /// <summary>
        /// PopDataGridView builds the SQL text here piece by piece before running it.
        /// </summary>
        private string mQuery;
        /// <summary>
        /// Number of the last grid line. PopDataGridView resets it to 0 and adds one per loaded
        /// line, and each F2 adds one more, so after three lines load the next F2 line is numbered
        /// 4.
        /// </summary>
        private int mtranno;
        /// <summary>
        /// Culture used to format the debit and credit columns and both totals, read once when the
        /// form is created.
        /// </summary>
        private System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
        // 0 views the voucher; 1 or more lets lines be added and edited.
        private int AddMode;

        /// <summary>
        /// AddMode is stored at once because the grid events test it. The three keys go into their
        /// text boxes only when Load fires, so the first query and total run after the form's
        /// controls are set up.
        /// </summary>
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
                // Reloads using whatever branch and type are currently in their boxes. The totals
                // come after the load because RefrTotal reads the rebuilt rows.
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
            var trannoColumn = default(DataGridViewTextBoxColumn);
            var acctcodeColumn = default(DataGridViewTextBoxColumn);
            var dramountColumn = default(DataGridViewNumericTextBoxColumn);
            var cramountColumn = default(DataGridViewNumericTextBoxColumn);
            var acctcodeButton = default(DataGridViewButtonColumn);
            var refnoButton = default(DataGridViewButtonColumn);
            var refdateButton = default(DataGridViewButtonColumn);
            var remarksButton = default(DataGridViewButtonColumn);
            var projcodeButton = default(DataGridViewButtonColumn);
            var acctdescColumn = default(DataGridViewTextBoxColumn);
            var projcodeColumn = default(DataGridViewTextBoxColumn);
            var projdescColumn = default(DataGridViewTextBoxColumn);
            var refdateColumn = default(DataGridViewTextBoxColumn);
            var refnoColumn = default(DataGridViewTextBoxColumn);
            var remarksColumn = default(DataGridViewTextBoxColumn);
            // Rows come only from loading and from F2; the grid itself can neither add nor remove
            // them.
            DataGridView1.AllowUserToAddRows = false;
            DataGridView1.AllowUserToDeleteRows = false;
            DataGridView1.AllowUserToResizeColumns = true;
            
            // Clearing the columns first means each reload rebuilds them without duplicates, since
            // PopDataGridView calls this on every load.
            DataGridView1.Columns.Clear();

            // Shows mtranno's sequential number rather than the stored tranno, and is read-only so
            // it cannot be renumbered by hand.
            trannoColumn = new DataGridViewTextBoxColumn();
            trannoColumn.HeaderText = "#.";
            trannoColumn.Name = "tranno";
            trannoColumn.DataPropertyName = "tranno";
            trannoColumn.Width = 35;
            trannoColumn.ValueType = typeof(double);
            trannoColumn.ReadOnly = true;
            trannoColumn.Frozen = false;
            trannoColumn.Resizable = DataGridViewTriState.True;
            trannoColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            trannoColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            acctcodeColumn = new DataGridViewTextBoxColumn();
            acctcodeColumn.HeaderText = "Code";
            acctcodeColumn.Name = "acctcode";
            acctcodeColumn.DataPropertyName = "acctcode";
            acctcodeColumn.ValueType = typeof(string);
            acctcodeColumn.Width = 75;
            acctcodeColumn.ReadOnly = false;
            acctcodeColumn.Frozen = false;
            acctcodeColumn.Resizable = DataGridViewTriState.True;
            acctcodeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            acctcodeColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            // Each ">" button column sits right after the column it fills. Datagridupdate1
            // recognises a click by these h_ names.
            acctcodeButton = new DataGridViewButtonColumn();
            acctcodeButton.HeaderText = ">";
            acctcodeButton.Name = "h_acctcode";
            acctcodeButton.DataPropertyName = "h_acctcode";
            acctcodeButton.Text = ">";
            acctcodeButton.Width = 20;
            acctcodeButton.ReadOnly = true;
            acctcodeButton.Frozen = false;
            acctcodeButton.Resizable = DataGridViewTriState.True;
            acctcodeButton.ValueType = typeof(string);
            acctcodeButton.SortMode = DataGridViewColumnSortMode.NotSortable;
            acctcodeButton.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            // Description columns are read-only and shaded because GetDesc or PickList fills them;
            // they are never typed.
            acctdescColumn = new DataGridViewTextBoxColumn();
            acctdescColumn.HeaderText = "Description";
            acctdescColumn.Name = "acctdesc";
            acctdescColumn.DataPropertyName = "acctdesc";
            acctdescColumn.ValueType = typeof(string);
            acctdescColumn.Width = 200;
            acctdescColumn.ReadOnly = true;
            acctdescColumn.Frozen = false;
            acctdescColumn.Resizable = DataGridViewTriState.True;
            acctdescColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            acctdescColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            acctdescColumn.DefaultCellStyle.BackColor = Color.WhiteSmoke;

            refnoColumn = new DataGridViewTextBoxColumn();
            refnoColumn.HeaderText = "RefNo";
            refnoColumn.Name = "refno";
            refnoColumn.DataPropertyName = "refno";
            refnoColumn.Width = 75;
            refnoColumn.ReadOnly = false;
            refnoColumn.Frozen = false;
            refnoColumn.Resizable = DataGridViewTriState.True;
            refnoColumn.ValueType = typeof(string);
            refnoColumn.MaxInputLength = 50;

            refnoButton = new DataGridViewButtonColumn();
            refnoButton.HeaderText = ">";
            refnoButton.Name = "h_refno";
            refnoButton.DataPropertyName = "h_refno";
            refnoButton.Text = ">";
            refnoButton.Width = 20;
            refnoButton.ReadOnly = true;
            refnoButton.Frozen = false;
            refnoButton.Resizable = DataGridViewTriState.True;
            refnoButton.ValueType = typeof(string);
            refnoButton.SortMode = DataGridViewColumnSortMode.NotSortable;
            refnoButton.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            // This button and both refdate columns are hidden, and Datagridupdate1 has no branch
            // for them, but each still takes a place in the row arrays.
            refnoButton.Visible = false;

            refdateColumn = new DataGridViewTextBoxColumn();
            refdateColumn.HeaderText = "RefDate";
            refdateColumn.Name = "refdate";
            refdateColumn.DataPropertyName = "refdate";
            refdateColumn.Width = 80;
            refdateColumn.ReadOnly = true;
            refdateColumn.Frozen = false;
            refdateColumn.Resizable = DataGridViewTriState.True;
            refdateColumn.ValueType = typeof(string);
            refdateColumn.MaxInputLength = 50;
            refdateColumn.Visible = false;

            refdateButton = new DataGridViewButtonColumn();
            refdateButton.HeaderText = ">";
            refdateButton.Name = "h_refdate";
            refdateButton.DataPropertyName = "h_refdate";
            refdateButton.Text = ">";
            refdateButton.Width = 20;
            refdateButton.ReadOnly = true;
            refdateButton.Frozen = false;
            refdateButton.Resizable = DataGridViewTriState.True;
            refdateButton.ValueType = typeof(string);
            refdateButton.SortMode = DataGridViewColumnSortMode.NotSortable;
            refdateButton.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            refdateButton.Visible = false;

            remarksColumn = new DataGridViewTextBoxColumn();
            remarksColumn.HeaderText = "Narration";
            remarksColumn.Name = "remarks";
            remarksColumn.DataPropertyName = "remarks";
            remarksColumn.Width = 200;
            remarksColumn.ReadOnly = false;
            remarksColumn.Frozen = false;
            remarksColumn.Resizable = DataGridViewTriState.True;
            remarksColumn.ValueType = typeof(string);
            // Narration is typed, up to 200 characters, or picked from the branch's earlier
            // narrations through its ">" button.
            remarksColumn.MaxInputLength = 200;

            remarksButton = new DataGridViewButtonColumn();
            remarksButton.HeaderText = ">";
            remarksButton.Name = "h_remarks";
            remarksButton.DataPropertyName = "h_remarks";
            remarksButton.Text = ">";
            remarksButton.Width = 20;
            remarksButton.ReadOnly = true;
            remarksButton.Frozen = false;
            remarksButton.Resizable = DataGridViewTriState.True;
            remarksButton.ValueType = typeof(string);
            remarksButton.SortMode = DataGridViewColumnSortMode.NotSortable;
            remarksButton.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            // Debit and credit are double columns shown with two decimals in ci; for example,
            // 1234.5 displays as 1,234.50 in an English culture.
            dramountColumn = new DataGridViewNumericTextBoxColumn();
            dramountColumn.HeaderText = "Debit";
            dramountColumn.Name = "dramount";
            dramountColumn.DataPropertyName = "dramount";
            dramountColumn.AllowDecimal = true;
            dramountColumn.Width = 90;
            dramountColumn.ReadOnly = false;
            dramountColumn.Frozen = false;
            dramountColumn.Resizable = DataGridViewTriState.True;
            dramountColumn.ValueType = typeof(double);
            dramountColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            dramountColumn.MaxInputLength = 15;
            dramountColumn.DefaultCellStyle.FormatProvider = ci;
            dramountColumn.DefaultCellStyle.Format = "N2";

            cramountColumn = new DataGridViewNumericTextBoxColumn();
            cramountColumn.HeaderText = "Credit";
            cramountColumn.Name = "cramount";
            cramountColumn.DataPropertyName = "cramount";
            cramountColumn.AllowDecimal = true;
            cramountColumn.Width = 90;
            cramountColumn.ReadOnly = false;
            cramountColumn.Frozen = false;
            cramountColumn.Resizable = DataGridViewTriState.True;
            cramountColumn.ValueType = typeof(double);
            cramountColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            cramountColumn.MaxInputLength = 15;
            cramountColumn.DefaultCellStyle.FormatProvider = ci;
            cramountColumn.DefaultCellStyle.Format = "N2";

            // A project code is typed, up to 15 characters, or picked from the list; either way
            // projdesc is filled from it.
            projcodeColumn = new DataGridViewTextBoxColumn();
            projcodeColumn.HeaderText = "Project";
            projcodeColumn.Name = "projcode";
            projcodeColumn.DataPropertyName = "projcode";
            projcodeColumn.Width = 75;
            projcodeColumn.ReadOnly = false;
            projcodeColumn.Frozen = false;
            projcodeColumn.Resizable = DataGridViewTriState.True;
            projcodeColumn.ValueType = typeof(string);
            projcodeColumn.MaxInputLength = 15;
            projcodeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            projcodeColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            projcodeButton = new DataGridViewButtonColumn();
            projcodeButton.HeaderText = ">";
            projcodeButton.Name = "h_projcode";
            projcodeButton.DataPropertyName = "h_projcode";
            projcodeButton.Text = ">";
            projcodeButton.Width = 20;
            projcodeButton.ReadOnly = true;
            projcodeButton.Frozen = false;
            projcodeButton.Resizable = DataGridViewTriState.True;
            projcodeButton.ValueType = typeof(string);
            projcodeButton.SortMode = DataGridViewColumnSortMode.NotSortable;
            projcodeButton.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            projdescColumn = new DataGridViewTextBoxColumn();
            projdescColumn.HeaderText = "Project";
            projdescColumn.Name = "projdesc";
            projdescColumn.DataPropertyName = "projdesc";
            projdescColumn.ValueType = typeof(string);
            projdescColumn.Width = 150;
            projdescColumn.ReadOnly = true;
            projdescColumn.Frozen = false;
            projdescColumn.Resizable = DataGridViewTriState.True;
            projdescColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            projdescColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            projdescColumn.DefaultCellStyle.BackColor = Color.WhiteSmoke;

            // The add order fixes the column positions. The rows added in PopDataGridView and
            // Datagridupdate1 give 15 values in this same order, so adding or moving a column
            // means changing both of those arrays as well.
            DataGridView1 .Columns.Add(trannoColumn);
            DataGridView1 .Columns.Add(acctcodeColumn);
            DataGridView1 .Columns.Add(acctcodeButton);
            DataGridView1 .Columns.Add(acctdescColumn);
            DataGridView1 .Columns.Add(refnoColumn);
            DataGridView1 .Columns.Add(refnoButton);
            DataGridView1 .Columns.Add(refdateColumn);
            DataGridView1 .Columns.Add(refdateButton);
            DataGridView1 .Columns.Add(remarksColumn);
            DataGridView1 .Columns.Add(remarksButton);
            DataGridView1 .Columns.Add(dramountColumn);
            DataGridView1 .Columns.Add(cramountColumn);
            DataGridView1 .Columns.Add(projcodeColumn);
            DataGridView1 .Columns.Add(projcodeButton);
            DataGridView1 .Columns.Add(projdescColumn);
            DataGridView1 .Refresh();
        }

        // Load DG using Query

        private void PopDataGridView()
        {
            // Rows are cleared before the columns are rebuilt, so no line of the previous voucher
            // can remain.
            DataGridView1.Rows.Clear();
            
            SetupGridView();

            // Reads every gltran line of the voucher, taking the account and project descriptions
            // through left joins, so a line whose code has no match still appears with a null
            // description.
            mQuery = "Select b.tranno,b.acctcode,c.acctdesc,b.refno,b.refdate,b.remarks,";
            mQuery = mQuery + "b.drcrtype,b.drcrsign,b.amount,b.dramount,b.cramount, ";
            mQuery = mQuery + "b.projcode,e.projdesc ";
            mQuery = mQuery + "From (((gltran b ";
            mQuery = mQuery + "left join glaccts c on c.brancode=b.brancode and c.acctcode=b.acctcode) ";
            mQuery = mQuery + "left join glmast a on a.brancode=b.brancode and a.vochtype=b.vochtype and a.vochno=b.vochno) ";
            mQuery = mQuery + "left join glprojects e on e.brancode=b.brancode and e.projcode=b.projcode) ";
            // The branch goes in as a number through Val, so "12A" gives 12 and an empty box gives
            // 0. The type and number are quoted with single quotes doubled, so O'K becomes 'O''K'.
            mQuery = mQuery + "where b.brancode=" + Conversions.ToString(Conversion.Val(brancode.Text)) + " and b.vochtype='" + vochtype.Text.Replace("'", "''") + "' and b.vochno='" + vochno.Text.Replace("'", "''") + "' ";
            mQuery = mQuery + "order by b.tranno ";
            DataTable dt = DBFunctions.getdata(DBFunctions.dsnCompType, DBFunctions.dsnCompStr, mQuery);

            // Numbering restarts at 1 on every load, whatever tranno values are stored.
            mtranno = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // A line with a null account code is skipped without using a number, so the shown
                // lines stay numbered 1, 2, 3 with no gaps.
                if (!Information.IsDBNull(dt.Rows[i]["acctcode"]))
                {
                    mtranno = mtranno + 1;

                    // One string per column, in SetupGridView's order: button columns get "", null
                    // text becomes a single space, and null amounts become 0. Amounts are
                    // formatted so that 1234.5 becomes "1,234.50", which RefrTotal later converts
                    // back to a number.
                    string[] row = new string[] { Conversions.ToString(mtranno), Conversions.ToString(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["acctcode"]), " ", dt.Rows[i]["acctcode"])), "", Conversions.ToString(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["acctdesc"]), " ", dt.Rows[i]["acctdesc"])), Conversions.ToString(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["refno"]), " ", dt.Rows[i]["refno"])), "", Conversions.ToString(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["refdate"]), " ", dt.Rows[i]["refdate"])), "", Conversions.ToString(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["remarks"]), " ", dt.Rows[i]["remarks"])), "", Strings.Format(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["dramount"]), 0, dt.Rows[i]["dramount"]), "#,##0.00"), Strings.Format(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["cramount"]), 0, dt.Rows[i]["cramount"]), "#,##0.00"), Conversions.ToString(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["projcode"]), " ", dt.Rows[i]["projcode"])), "", Conversions.ToString(Interaction.IIf(Information.IsDBNull(dt.Rows[i]["projdesc"]), " ", dt.Rows[i]["projdesc"])) };
                    DataGridView1.Rows.Add(row);
                }
            }
            // Sets the debit and credit columns' type, alignment and N2 format again once the rows
            // are in, using the same values SetupGridView gave them.
            var dramountColumn = DataGridView1.Columns["dramount"];
            dramountColumn.ValueType = typeof(double);
            dramountColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            dramountColumn.DefaultCellStyle.FormatProvider = ci;
            dramountColumn.DefaultCellStyle.Format = "N2";

            var cramountColumn = DataGridView1.Columns["cramount"];
            cramountColumn.ValueType = typeof(double);
            cramountColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            cramountColumn.DefaultCellStyle.FormatProvider = ci;
            cramountColumn.DefaultCellStyle.Format = "N2";
        }
        /// <summary>
        /// Handling this event keeps the grid from showing its default error dialog when a cell
        /// value does not fit its column.
        /// </summary>
        private void DataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true;
        }
        /// <summary>
        /// In edit mode a click passes its row on. A header click gives row -1, which
        /// Datagridupdate1 ignores, and a click on a cell that is not a "&gt;" column leads to no
        /// action there.
        /// </summary>
        private void DataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (AddMode >= 1)
                Datagridupdate1(e.RowIndex, false, false);
        }
        /// <summary>
        /// In edit mode a finished edit fills the description of an edited code and recomputes the
        /// totals, which covers typed debit and credit amounts.
        /// </summary>
        private void DataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (AddMode >= 1)
                Datagridupdate1(e.RowIndex, false, true);
        }

        /// <summary>
        /// F2 adds a line only in edit mode. Because mNewLine is true, the new-line path is taken
        /// whatever row is passed.
        /// </summary>
        private void DataGridView1_KeyDown(object sender, KeyEventArgs e)
        {
            if (AddMode >= 1)
            {
                switch (e.KeyCode)
                {
                    case Keys.F2:
                        {
                            Datagridupdate1(0, true, true);
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Keeps the totals in step after a row is removed.
        /// </summary>
        private void DataGridView1_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            RefrTotal();
        }

        // Loaded amounts are strings such as "1,234.50" and typed ones are doubles: both convert
        // at their full value.
        private void RefrTotal()
        {
            // Both totals are summed afresh from every grid row on each call, so they never drift
            // from the cells.
            double mDrTotal = 0;
            double mCrTotal = 0;
            foreach (DataGridViewRow row in DataGridView1.Rows)
            {
                // A null cell adds 0. For example, debits of "1,234.50" and 100.0 sum to 1334.5.
                mDrTotal = mDrTotal + Conversions.ToDouble(row.Cells["dramount"].Value);
                mCrTotal = mCrTotal + Conversions.ToDouble(row.Cells["cramount"].Value);
            }
            // Totals use the same N2 format and culture as the amount columns, so 1334.5 displays
            // as 1,334.50.
            drtotal.Text = mDrTotal.ToString("N2", ci);
            crtotal.Text = mCrTotal.ToString("N2", ci);
        }

        // F2 (mNewLine) appends a line; otherwise a click (mEdited false) on a ">" button opens its
        // list, and a finished edit (mEdited true) of a code fills its description.
        private void Datagridupdate1(int mRow, bool mNewLine, bool mEdited)
        {
            if (mNewLine)
            {
                // Continues from the last loaded or added line number.
                mtranno = mtranno + 1;
                // Fifteen values, one per column. Text cells are blank, and debit and credit are
                // 0.0 so RefrTotal can sum the new line straight away.
                DataGridView1.Rows.Add(new object[] { Conversions.ToString(mtranno), "", "", "", "", "", "", "", "", "", 0.0, 0.0, "", "", "" });
                // Moves to the new line's code cell so typing can start there.
                DataGridView1.CurrentCell = DataGridView1.Rows[DataGridView1.Rows.Count - 1].Cells["acctcode"];
            }
            else if (mRow >= 0)
            {
                var row = DataGridView1.Rows[mRow];
                // The column comes from the grid's current cell, not from the event, so the
                // branches below follow whichever cell is current.
                string mColumn = DataGridView1.Columns[DataGridView1.CurrentCell.ColumnIndex].Name;
                // A click on a ">" column opens that column's list, and a finished edit of
                // acctcode or projcode looks up its description in the form's branch; any other
                // pairing changes nothing.
                if (!mEdited && mColumn == "h_acctcode")
                    PickList(row, "select acctcode,acctdesc from glaccts where brancode=@brancode order by acctcode", "acctcode", "acctdesc");
                else if (!mEdited && mColumn == "h_projcode")
                    PickList(row, "select projcode,projdesc from glprojects where brancode=@brancode order by projcode", "projcode", "projdesc");
                else if (!mEdited && mColumn == "h_remarks")
                    PickList(row, "select distinct remarks from gltran where brancode=@brancode order by remarks", "remarks");
                else if (mEdited && mColumn == "acctcode")
                    row.Cells["acctdesc"].Value = GetDesc("select acctdesc from glaccts where brancode=@brancode and acctcode=@code", row.Cells["acctcode"].Value);
                else if (mEdited && mColumn == "projcode")
                    row.Cells["projdesc"].Value = GetDesc("select projdesc from glprojects where brancode=@brancode and projcode=@code", row.Cells["projcode"].Value);
            }
            // Totals are recomputed only after an edit or a new line. A click that fills a row
            // from a list leaves them as they were.
            if (mEdited)
                RefrTotal();
        }

        // The description of a code in the form's branch, blank when there is none.
        private string GetDesc(string mSql, object mCode)
        {
            // The branch, as a number from Val, and the code are both passed as parameters, so
            // quotes in a code need no escaping.
            DataTable dt = DBFunctions.getdata(DBFunctions.dsnCompType, DBFunctions.dsnCompStr, mSql, new MySqlParameter("@brancode", Conversion.Val(brancode.Text)), new MySqlParameter("@code", mCode));
            // Only the first column of the first row is used. No match gives "", which blanks the
            // description cell, for example after a mistyped code.
            return dt.Rows.Count == 0 ? "" : Conversions.ToString(dt.Rows[0][0]);
        }

        // A modal list of the query's rows; the row picked by double-click or Enter fills mColumns
        // of mRow in the query's column order. Closing the list picks nothing.
        private void PickList(DataGridViewRow mRow, string mSql, params string[] mColumns)
        {
            // A fresh list window and grid are built on each call and disposed at the end.
            var listForm = new Form();
            var listGrid = new DataGridView();
            listGrid.Dock = DockStyle.Fill;
            listGrid.ReadOnly = true;
            listGrid.AllowUserToAddRows = false;
            listGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // The grid shows every column the query returns, in the query's order, and only rows
            // from the form's branch.
            listGrid.DataSource = DBFunctions.getdata(DBFunctions.dsnCompType, DBFunctions.dsnCompStr, mSql, new MySqlParameter("@brancode", Conversion.Val(brancode.Text)));
            // Setting DialogResult on a modal form closes it. The row check ignores double-clicks
            // on the header.
            listGrid.CellDoubleClick += (sender, e) => { if (e.RowIndex >= 0) listForm.DialogResult = DialogResult.OK; };
            // Enter also accepts the current row and closes the list.
            listGrid.KeyDown += (sender, e) => { if (e.KeyCode == Keys.Enter) { e.Handled = true; listForm.DialogResult = DialogResult.OK; } };
            listForm.Text = "Select";
            listForm.Size = new Size(420, 320);
            // Centred on this form, which ShowDialog(this) makes the list's owner.
            listForm.StartPosition = FormStartPosition.CenterParent;
            listForm.Controls.Add(listGrid);
            // Nothing is copied if the list is closed another way or has no current row. Otherwise
            // cell i of the chosen row goes to mColumns[i]: for the account list, cell 0 fills
            // acctcode and cell 1 fills acctdesc, while the narration list fills only remarks.
            if (listForm.ShowDialog(this) == DialogResult.OK && listGrid.CurrentRow != null)
                for (int i = 0; i < mColumns.Length; i++)
                    mRow.Cells[mColumns[i]].Value = listGrid.CurrentRow.Cells[i].Value;
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here,
            // and with it the grid it holds.
            listForm.Dispose();
        }
    }
}
