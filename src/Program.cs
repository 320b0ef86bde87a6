using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace MODGLUPDTJV
{
    static class Program
    {
        // GLUpdtJV.exe BRANCODE VOCHTYPE VOCHNO MODE (MODE 0 view, 1 add or edit lines)
        [STAThread]
        static void Main(string[] args)
        {
            string[] mArgs = new string[4];
            Array.Copy(args, mArgs, Math.Min(args.Length, mArgs.Length));
            Application.EnableVisualStyles();
            Application.Run(new GLUpdtJV(mArgs[0] ?? "", mArgs[1] ?? "", mArgs[2] ?? "", (int)Conversion.Val(mArgs[3] ?? "0")));
        }
    }
}
