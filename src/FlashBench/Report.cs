/*
 * Shows a given link in a read-only box in a small fixed dialog, filled in after the designer
 * setup.
 */
using System;
using System.Windows.Forms;

namespace FlashBench
{
    public partial class Report : Form
    {
        public Report(string link)
        {
            InitializeComponent();
            tLink.Text = link;
        }

        private void Report_Load(object sender, EventArgs e)
        {

        }
    }
}
