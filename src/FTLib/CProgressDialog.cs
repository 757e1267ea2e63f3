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
    }
}
