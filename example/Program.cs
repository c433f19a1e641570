// The host's part: a pendant-sized window that starts the I/O view and loads its first list once shown.
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Controls;

static class Program
{
    [STAThread]
    static void Main()
    {
        Form form = new Form();
        form.Text = "I/O";
        form.ClientSize = new Size(640, 390);
        TpsCtrlTbPgDlg view = TpsViewIOFactory.CreateView(form);
        form.Shown += delegate { ((ITpsViewIoBackgroundLoading)view).BackgroundLoad(); };
        Application.Run(form);
    }
}
