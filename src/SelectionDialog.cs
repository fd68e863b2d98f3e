/*
 * Shows a fixed-size dialog that asks how a duplicate filter should pick events: all of them, only
 * originals, or only duplicates. The three radio buttons share one group box, so checking one
 * clears the others. Pressing OK runs btnOk_Click, which copies the checked choice into the public
 * SelectedMode field. A caller reads that field after the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
 
namespace VEGASMinitools
{
    public class SelectionDialog : Form
    {
        /// <summary>
        /// Only btnOk_Click writes this field. Cancel, Escape or closing the window leave it at
        /// None, so None means no choice was made.
        /// </summary>
        public SelectionOption SelectedMode = SelectionOption.None;

        private RadioButton rdoAll;
        private RadioButton rdoOriginal;
        private RadioButton rdoDuplicate;
        private Button btnOk;
        private Button btnCancel;
        private GroupBox grpOptions;

        public SelectionDialog()
        {
            this.Text = "Filter Duplicates in Selection";
            this.Size = new Size(320, 220);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            grpOptions = new GroupBox();
            grpOptions.Text = "Selection Mode";
            grpOptions.Location = new Point(10, 10);
            grpOptions.Size = new Size(285, 120);

            rdoAll = new RadioButton();
            rdoAll.Text = "Select All (Original + Duplicates)";
            rdoAll.Location = new Point(15, 25);
            rdoAll.Size = new Size(260, 20);
            // This is the default choice, so pressing OK right away yields SelectionOption.All.
            rdoAll.Checked = true;

            rdoOriginal = new RadioButton();
            rdoOriginal.Text = "Select Only Original (Earliest)";
            rdoOriginal.Location = new Point(15, 55);
            rdoOriginal.Size = new Size(260, 20);

            rdoDuplicate = new RadioButton();
            rdoDuplicate.Text = "Select Only Duplicates";
            rdoDuplicate.Location = new Point(15, 85);
            rdoDuplicate.Size = new Size(260, 20);

            btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.Location = new Point(120, 145);
            // Because DialogResult is set, the click closes the form after btnOk_Click has run.
            // SelectedMode is therefore already set when the result is OK.
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Click += new EventHandler(btnOk_Click);

            btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.Location = new Point(200, 145);
            btnCancel.DialogResult = DialogResult.Cancel;

            grpOptions.Controls.Add(rdoAll);
            grpOptions.Controls.Add(rdoOriginal);
            grpOptions.Controls.Add(rdoDuplicate);

            this.Controls.Add(grpOptions);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);

            // Enter presses OK through the accept button, so the Click handler still sets
            // SelectedMode. Escape maps to Cancel, which has no handler.
            this.AcceptButton = btnOk;
            this.CancelButton = btnCancel;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Only one button in the group can be checked, so the order of these tests does not
            // change the result.
            if (rdoAll.Checked)
                SelectedMode = SelectionOption.All;
            else if (rdoOriginal.Checked)
                SelectedMode = SelectionOption.OriginalsOnly;
            else if (rdoDuplicate.Checked)
                SelectedMode = SelectionOption.DuplicatesOnly;
        }
    }
}
