using System;
using System.Windows.Forms;

namespace iHelp
{
    public partial class frmAbout : Form
    {
        /// <summary>
        /// Shows the OEM program name, the program's version, the company and the support mail.
        /// </summary>
        public frmAbout()
        {
            InitializeComponent();
            this.Icon = Program.OEM.iHelpIcon;
            this.Text = "About " + Program.OEM.iHelpName;
            lblName.Text = Program.OEM.iHelpName;
            lblVersion.Text = "Version " + Application.ProductVersion;
            lblCompany.Text = Program.OEM.Company;
            lblSupport.Text = "Support: " + Program.OEM.SupportMail;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
