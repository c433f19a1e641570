// Starts the I/O view as the example does (through TpsViewIOFactory, on a temporary copy of the
// sample controller and fresh settings files) and drives it as a user does: command-bar buttons,
// list rows, keypad keys and message-box buttons.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Controls;
using Xunit;
using TpsListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IOView.Tests
{
    internal sealed class ViewHarness : IDisposable
    {
        public readonly string Dir;
        public readonly string ControllerFile;
        public Form Form;
        public TpsCtrlTbPgDlg View;

        /// <param name="editController">Changes the text of the controller file copy before the start.</param>
        public ViewHarness(Func<string, string> editController = null, bool start = true)
        {
            Dir = Path.Combine(Path.GetTempPath(), "ioview-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "controller"), Path.Combine(Dir, "controller"));
            ControllerFile = Path.Combine(Dir, "controller", "Controller.xml");
            if (editController != null)
                File.WriteAllText(ControllerFile, editController(File.ReadAllText(ControllerFile)));
            Environment.SetEnvironmentVariable("IO_CONTROLLER_FILE", ControllerFile);
            Environment.SetEnvironmentVariable("TPS_SYSTEM_SETTINGS", SettingsFile);
            Environment.SetEnvironmentVariable("TPS_CONFIGURATIONS", Path.Combine(Dir, "Configurations.xml"));
            SimulatedController.Load(ControllerFile);
            if (start)
                Start();
        }

        public string SettingsFile { get { return Path.Combine(Dir, "SystemSettings.xml"); } }

        /// <summary>The host's part: a pendant-sized window, the start, BackgroundLoad once shown.</summary>
        public void Start()
        {
            Form = new Form();
            Form.ClientSize = new System.Drawing.Size(640, 390);
            View = TpsViewIOFactory.CreateView(Form);
            Form.Show();
            Application.DoEvents();
            ((ITpsViewIoBackgroundLoading)View).BackgroundLoad();
            Application.DoEvents();
        }

        /// <summary>Closes the program and starts it again on the same files.</summary>
        public void RestartProgram()
        {
            Form.Dispose();
            Start();
        }

        public void Dispose()
        {
            foreach (Form box in Boxes().ToList())
                box.Dispose();
            if (Form != null)
                Form.Dispose();
            Directory.Delete(Dir, true);
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        public static IEnumerable<Control> All(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control d in All(c))
                    yield return d;
            }
        }

        /// <summary>The front-most dialog of the given type shown in the window.</summary>
        public T Dialog<T>() where T : Control
        {
            return All(Form).OfType<T>().First(d => d.Visible);
        }

        /// <summary>Command-bar button of a menu item of the dialog (the view when none is given).</summary>
        public Button Bar(int index, Control dialog = null)
        {
            return BarButton("MenuItem" + index, dialog);
        }

        public Button BarButton(string name, Control dialog = null)
        {
            Control bar = (dialog ?? View).Controls.Find("CommandBar", false).First();
            return (Button)bar.Controls.Find(name, true).First();
        }

        public void Press(Button button)
        {
            Assert.True(button.Enabled && button.Visible, "button " + button.Name + " '" + button.Text + "' cannot be pressed");
            button.PerformClick();
            Application.DoEvents();
        }

        /// <summary>Opens the pop-up list of a command-bar item and chooses an entry.</summary>
        public void Choose(int barIndex, string entry, Control dialog = null)
        {
            Press(Bar(barIndex, dialog));
            Press(All(dialog ?? View).OfType<Button>().First(b => b.Name.StartsWith("SubItem") && b.Visible && b.Text == entry));
        }

        /// <summary>Chooses a list from the View menu.</summary>
        public void ViewList(string entry)
        {
            Choose(5, entry);
        }

        public TpsListView List(Control dialog = null)
        {
            return All(dialog ?? View).OfType<TpsListView>().First();
        }

        public TpsCtrlTbPgDlgHeading Heading(Control dialog = null)
        {
            return All(dialog ?? View).OfType<TpsCtrlTbPgDlgHeading>().First();
        }

        public string[] Column(int column, Control dialog = null)
        {
            return List(dialog).Items.Cast<DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem>().Select(i => i.SubItems[column].Text).ToArray();
        }

        public string Cell(string row, int column, Control dialog = null)
        {
            return List(dialog).Items.Cast<DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem>().First(i => i.Text == row).SubItems[column].Text;
        }

        /// <summary>Taps a row of the list.</summary>
        public void Tap(string row, Control dialog = null)
        {
            TpsListView list = List(dialog);
            list.SelectedIndex = Array.IndexOf(Column(0, dialog), row);
            Application.DoEvents();
        }

        public static IEnumerable<Form> Boxes()
        {
            return Application.OpenForms.Cast<Form>().Where(f => f.Name == "GTPUMessageBox");
        }

        /// <summary>The text of the one open message box, answered with the given button.</summary>
        public string Answer(string button)
        {
            Form box = Boxes().Single();
            string text = box.Controls["Message"].Text;
            Press((Button)box.Controls[button]);
            Assert.DoesNotContain(box, Boxes());
            return text;
        }

        /// <summary>Types on the keypad that is shown; '&lt;' is the erase key and '-' the sign key.</summary>
        public void Type(string keys)
        {
            foreach (char key in keys)
            {
                string text = key == '<' ? "<-" : key == '-' ? "+/-" : key.ToString();
                Press(All(Form).OfType<Button>().First(b => b.Parent is DRAVEVIO.Robotics.Tps.Windows.Forms.NumPad && b.Visible && b.Text == text));
            }
        }
    }
}
