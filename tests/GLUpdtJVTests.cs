/*
 * Drives the GLUpdtJV form against a live database. xUnit builds a new instance for each test, so
 * the constructor resets branch 9's accounts, projects and lines before every test. It then seeds
 * voucher T1. Tests open forms through Open, which tracks them for Dispose. Raise feeds them keys
 * and clicks.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using MODGLUPDTJV;
using MySql.Data.MySqlClient;
using Xunit;

// Runs against the MariaDB database of src/App.config; branch 9 is the tests' own.
public class GLUpdtJVTests : IDisposable
{
    /// <summary>
    /// Each form a test opened, so Dispose can close it even when an assertion fails.
    /// </summary>
    private readonly List<Form> mForms = new List<Form>();

    public GLUpdtJVTests()
    {
        using (var conn = new MySqlConnection(DBFunctions.dsnCompStr))
        {
            conn.Open();
            // T1's lines go in out of order (trannos 5, 2, 1), and one line has no account, to
            // test the form's ordering and filtering.
            foreach (string mSql in new[] {
                "delete from gltran where brancode=9", "delete from glaccts where brancode=9", "delete from glprojects where brancode=9",
                "insert into glaccts values (9,'A1','Cash'),(9,'B2','Bank')",
                "insert into glprojects values (9,'P1','Head office')",
                "insert into gltran (brancode,vochtype,vochno,tranno,acctcode,dramount,cramount,projcode) values " +
                "(9,'JV','T1',5,'B2',0,1234.5,null),(9,'JV','T1',2,null,7,0,null),(9,'JV','T1',1,'A1',1234.5,0,'P1')" })
                new MySqlCommand(mSql, conn).ExecuteNonQuery();
        }
    }

    public void Dispose()
    {
        foreach (Form f in mForms)
            f.Dispose();
    }

    private GLUpdtJV Open(string mVochno, int mAddMode)
    {
        var f = new GLUpdtJV("9", "JV", mVochno, mAddMode);
        mForms.Add(f);
        f.Show();
        return f;
    }

    // Calls a control's protected On... method, which raises the event as user input would.
    private static void Raise(Control mControl, string mMethod, EventArgs e)
    {
        // The lookup matches the argument's exact runtime type, so e must be the type the On...
        // method declares, such as KeyEventArgs for OnKeyDown.
        mControl.GetType().GetMethod(mMethod, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(mControl, new object[] { e });
    }

    private static object[] Line(DataGridView g, int mRow)
    {
        // The seven cell values in the fixed order the assertions list them.
        return new[] { g["tranno", mRow].Value, g["acctcode", mRow].Value, g["acctdesc", mRow].Value, g["dramount", mRow].Value, g["cramount", mRow].Value, g["projcode", mRow].Value, g["projdesc", mRow].Value };
    }

    [Fact]
    public void LoadShowsLinesInOrderWithTotals()
    {
        var f = Open("T1", 0);
        // Only two rows are expected: the line with no account stays out, and its 7 is left out of
        // the debit total.
        Assert.Equal(2, f.DataGridView1.Rows.Count);
        Assert.Equal(new object[] { "1", "A1", "Cash", "1,234.50", "0.00", "P1", "Head office" }, Line(f.DataGridView1, 0));
        // The line stored as tranno 5 is expected to show as 2, with a single space where it has
        // no project.
        Assert.Equal(new object[] { "2", "B2", "Bank", "0.00", "1,234.50", " ", " " }, Line(f.DataGridView1, 1));
        Assert.Equal("1,234.50", f.drtotal.Text);
        Assert.Equal("1,234.50", f.crtotal.Text);
    }

    [Fact]
    public void EnterInVoucherNumberWithQuoteLoadsNothing()
    {
        var f = Open("T1", 0);
        // Spliced into SQL, this text would match every row; the test expects an empty grid and
        // zero totals.
        f.vochno.Text = "T1' or '1'='1";
        Raise(f.vochno, "OnKeyDown", new KeyEventArgs(Keys.Enter));
        Assert.Equal(0, f.DataGridView1.Rows.Count);
        Assert.Equal("0.00", f.drtotal.Text);
    }

    [Fact]
    public void NumericColumnRefusesLetterAndSecondSeparator()
    {
        var g = Open("T1", 0).DataGridView1;
        g.CurrentCell = g["dramount", 0];
        g.BeginEdit(false);
        var tb = (TextBox)g.EditingControl;
        Func<char, bool> refused = mKey => { var e = new KeyPressEventArgs(mKey); Raise(tb, "OnKeyPress", e); return e.Handled; };
        tb.Text = "12";
        tb.Select(2, 0);
        // With the caret after "12", a letter is refused but a digit and "." pass. This assumes
        // the current culture's separator is "." and that dramount allows decimals.
        Assert.Equal(new[] { true, false, false }, new[] { refused('a'), refused('7'), refused('.') });
        tb.Text = "12.5";
        tb.Select(4, 0);
        // The text already holds a separator, so a second one is refused.
        Assert.True(refused('.'));
    }

    [Fact]
    public void F2AddsNumberedLineOnlyInAddMode()
    {
        var g = Open("T1", 1).DataGridView1;
        Raise(g, "OnKeyDown", new KeyEventArgs(Keys.F2));
        Assert.Equal(3, g.Rows.Count);
        // The new line takes the next number, 3, with empty text and zero amounts, and the caret
        // moves to its account cell.
        Assert.Equal(new object[] { "3", "", "", 0.0, 0.0, "", "" }, Line(g, 2));
        Assert.Same(g["acctcode", 2], g.CurrentCell);

        var v = Open("T1", 0).DataGridView1;
        Raise(v, "OnKeyDown", new KeyEventArgs(Keys.F2));
        Assert.Equal(2, v.Rows.Count);
    }

    [Fact]
    public void FinishedEditsFillDescriptionAndTotal()
    {
        var f = Open("T1", 1);
        var g = f.DataGridView1;
        // EndEdit commits the text and raises CellEndEdit, which fills the description and totals.
        Action<string, string> type = (mColumn, mText) => { g.CurrentCell = g[mColumn, 0]; g.BeginEdit(true); g.EditingControl.Text = mText; g.EndEdit(); };
        type("acctcode", "B2");
        Assert.Equal("Bank", g["acctdesc", 0].Value);
        type("acctcode", "ZZ");
        // An unknown code leaves the description empty.
        Assert.Equal("", g["acctdesc", 0].Value);
        type("dramount", "100");
        Assert.Equal("100.00", f.drtotal.Text);
    }

    [Fact]
    public void AccountLookupFillsCodeAndDescription()
    {
        var g = Open("T1", 1).DataGridView1;
        EventHandler pick = null;
        // The lookup runs modally, so the test can only reach it from Application.Idle. The
        // dialog's message loop raises that event while it waits.
        pick = (sender, e) =>
        {
            foreach (Form l in Application.OpenForms)
                if (l.Controls.Count == 1 && l.Controls[0] is DataGridView)
                {
                    // The handler removes itself first so it acts only once. It picks the lookup's
                    // second row, B2 after A1.
                    Application.Idle -= pick;
                    var lg = (DataGridView)l.Controls[0];
                    lg.CurrentCell = lg[0, 1];
                    Raise(lg, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                    // If Enter did not set a result, the dialog is closed so ShowDialog returns
                    // and the test does not hang.
                    if (l.DialogResult == DialogResult.None)
                        l.Close();
                    return;
                }
        };
        Application.Idle += pick;
        g.CurrentCell = g["h_acctcode", 0];
        Raise(g, "OnCellClick", new DataGridViewCellEventArgs(g.Columns["h_acctcode"].Index, 0));
        Assert.Equal(new object[] { "B2", "Bank" }, new[] { g["acctcode", 0].Value, g["acctdesc", 0].Value });
    }
}
