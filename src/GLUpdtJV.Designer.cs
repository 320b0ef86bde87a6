using System.Drawing;
using System.Windows.Forms;

namespace MODGLUPDTJV
{
    public partial class GLUpdtJV
    {
        internal Label Label1;
        internal Label Label2;
        internal Label Label3;
        internal Label Label4;
        internal TextBox brancode;
        internal TextBox vochtype;
        internal TextBox vochno;
        internal DataGridView DataGridView1;
        internal TextBox drtotal;
        internal TextBox crtotal;

        private void InitializeComponent()
        {
            Label1 = new Label();
            Label2 = new Label();
            Label3 = new Label();
            Label4 = new Label();
            brancode = new TextBox();
            vochtype = new TextBox();
            vochno = new TextBox();
            DataGridView1 = new DataGridView();
            drtotal = new TextBox();
            crtotal = new TextBox();
            SuspendLayout();

            Label1.Text = "Branch";
            Label1.SetBounds(12, 15, 50, 20);
            brancode.SetBounds(65, 12, 60, 20);
            Label2.Text = "Type";
            Label2.SetBounds(140, 15, 40, 20);
            vochtype.SetBounds(185, 12, 60, 20);
            Label3.Text = "Voucher No";
            Label3.SetBounds(260, 15, 75, 20);
            vochno.SetBounds(340, 12, 100, 20);

            DataGridView1.SetBounds(12, 45, 960, 360);
            DataGridView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            DataGridView1.DataError += DataGridView1_DataError;
            DataGridView1.CellClick += DataGridView1_CellClick;
            DataGridView1.CellEndEdit += DataGridView1_CellEndEdit;
            DataGridView1.KeyDown += DataGridView1_KeyDown;
            DataGridView1.UserDeletedRow += DataGridView1_UserDeletedRow;
            vochno.KeyDown += vochno_KeyDown;

            Label4.Text = "Total";
            Label4.SetBounds(560, 418, 40, 20);
            Label4.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            drtotal.SetBounds(605, 415, 110, 20);
            crtotal.SetBounds(720, 415, 110, 20);
            foreach (TextBox total in new[] { drtotal, crtotal })
            {
                total.ReadOnly = true;
                total.TextAlign = HorizontalAlignment.Right;
                total.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            }

            ClientSize = new Size(984, 450);
            Controls.AddRange(new Control[] { Label1, brancode, Label2, vochtype, Label3, vochno, DataGridView1, Label4, drtotal, crtotal });
            Text = "Journal Voucher";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
