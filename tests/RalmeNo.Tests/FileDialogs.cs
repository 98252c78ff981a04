using System.Linq;
using System.Windows.Forms;

namespace RalmeNo.Tests
{
    /// <summary>
    /// Answers the next open or save file dialog that the calling thread shows, as a user types
    /// the file name (several names each in quotes) and clicks Open or Save.
    /// </summary>
    internal static class FileDialogs
    {
        public static void Answer(string fileName)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm");
                if (dialog == null)
                    return;
                timer.Stop();
                timer.Dispose();
                dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown && c.GetType() == typeof(ComboBox)).Text = fileName;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            };
            timer.Start();
        }
    }
}
