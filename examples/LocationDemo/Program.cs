using System;
using System.Windows.Forms;
using MyControlLibrary;

namespace LocationDemo
{
    /// <summary>
    /// The object the grid edits: its Location property is shown through LocationTypeConverter
    /// and edited through LocationEditor.
    /// </summary>
    public class Office
    {
        public string Name { get; set; } = "Head office";
        public Location Location { get; set; } = new Location("Spain", "Madrid");
    }

    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form form = new Form { Text = "Location property", Width = 420, Height = 260 };
            form.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = new Office() });
            Application.Run(form);
        }
    }
}
