using System;
using System.Windows.Forms;

namespace FTLib
{
    public partial class CProgressDialog : Form
    {
        public CProgressDialog(string title, bool topmost)
        {
            InitializeComponent();
            this.Text = title;
            TopMost = topmost;
        }

        /// <summary>
        /// The button's DialogResult is Cancel, so clicking it closes a modal dialog without code
        /// here.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>The per-cent callback that the readers, writers and image tools report through.</summary>
        public delegate void SetProgressBarValueDelegate(int value);

        /// <summary>
        /// Shows the reported per cent (0..100) on the bar, from any thread; the bar leaves its
        /// marquee style at the first value, since a marquee bar shows none.
        /// </summary>
        public void SetProgressBarValue(int value)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new SetProgressBarValueDelegate(SetProgressBarValue), value);
                return;
            }
            progressBar1.Style = ProgressBarStyle.Continuous;
            progressBar1.Value = value;
        }
    }
}
