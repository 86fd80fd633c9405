/*
 * Shows a fixed, centred dialog whose three buttons close it with Yes, No or Cancel; Enter picks
 * Yes and Escape picks Cancel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace sudoku.TelneRel.se
{
    /// <summary>
    /// Asked before the first grid from disk is printed: Yes goes on to choose files, No prints
    /// what is queued, Cancel abandons the page.
    /// </summary>
    public class MoreDlg : Form
    {
        private Label text;
        private Button button_yes;
        private Button button_no;
        private Button button_cancel;

        public MoreDlg(int places)
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates the label; the count goes in as given,
            // so zero reads "0 sudokus".
            text.Text = string.Format("The page holds {0} sudokus.\r\n\r\nDo you want choose more from disk?", places);
        }

        private void InitializeComponent()
        {
            this.text = new Label();
            this.button_yes = new Button();
            this.button_no = new Button();
            this.button_cancel = new Button();
            this.SuspendLayout();
            // 
            // text
            // 
            this.text.Location = new Point(12, 12);
            this.text.Name = "text";
            this.text.Size = new Size(300, 60);
            // 
            // button_yes
            // 
            this.button_yes.DialogResult = DialogResult.Yes;
            this.button_yes.Location = new Point(12, 80);
            this.button_yes.Name = "button_yes";
            this.button_yes.Size = new Size(90, 23);
            this.button_yes.Text = "Yes";
            // 
            // button_no
            // 
            this.button_no.DialogResult = DialogResult.No;
            this.button_no.Location = new Point(117, 80);
            this.button_no.Name = "button_no";
            this.button_no.Size = new Size(90, 23);
            this.button_no.Text = "No";
            // 
            // button_cancel
            // 
            this.button_cancel.DialogResult = DialogResult.Cancel;
            this.button_cancel.Location = new Point(222, 80);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new Size(90, 23);
            this.button_cancel.Text = "Cancel";
            // 
            // MoreDlg
            // 
            this.AcceptButton = this.button_yes;
            this.CancelButton = this.button_cancel;
            this.ClientSize = new Size(324, 115);
            this.Controls.Add(this.text);
            this.Controls.Add(this.button_yes);
            this.Controls.Add(this.button_no);
            this.Controls.Add(this.button_cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MoreDlg";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = MainForm.APP;
            this.ResumeLayout(false);
        }
    }
}
