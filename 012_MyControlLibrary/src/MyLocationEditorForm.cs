/*
 * Builds a fixed-size dialog with two labelled text boxes, prefilled from the constructor's
 * arguments, and OK and Cancel buttons whose DialogResult closes the form when it is shown
 * modally. The caller reads the edited text back through Country and City after the dialog
 * returns. AcceptButton and CancelButton make Enter and Esc act as those two buttons.
 */
using System.Windows.Forms;

namespace MyControlLibrary
{
    /// <summary>
    /// LocationEditor 的对话框：编辑国家和城市
    /// </summary>
    public class MyLocationEditorForm : Form
    {
        private TextBox countryBox = new TextBox();
        private TextBox cityBox = new TextBox();

        public string Country
        {
            get { return countryBox.Text; }
        }

        public string City
        {
            get { return cityBox.Text; }
        }

        public MyLocationEditorForm(string country, string city)
        {
            Text = "Location";
            ClientSize = new System.Drawing.Size(260, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            countryBox.Text = country;
            cityBox.Text = city;
            AddRow("Country", countryBox, 10);
            AddRow("City", cityBox, 40);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(90, 75) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(175, 75) };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Sets the label three pixels below its box so the text lines up with the box's text, at a
        /// fixed left column; the box spans x 80 to 250, inside the 260-wide client area, and rows
        /// are placed 30 pixels apart (10 and 40).
        /// </summary>
        private void AddRow(string label, TextBox box, int top)
        {
            Controls.Add(new Label { Text = label, Location = new System.Drawing.Point(10, top + 3), AutoSize = true });
            box.SetBounds(80, top, 170, 20);
            Controls.Add(box);
        }
    }
}
