/*
 * Drives the stub SurfMill the way the example host does. Start builds an app with fixed tool and
 * holder libraries, opens the document and loads the add-in. OpenNavPage also runs the ribbon
 * command, so app.NavPage exists; Press needs that, so it must come after OpenNavPage. Nc writes
 * NC files for the tests. Press clicks the nav page button while a WinForms timer answers the
 * forms the handler opens.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SfPlugOpen;
using SurfMill9;

namespace ToolRevise_Addin
{
    // Does SurfMill's part for the tests, as the example host does.
    public static class Host
    {
        /// <summary>
        /// sample.nc must be copied next to the test assembly.
        /// </summary>
        public static readonly string Sample = Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "sample.nc");

        public static SurfMill Start(ModelDoc doc, SmAddin addin)
        {
            // Tool lookups outside these names throw ArgumentException. The fallback and
            // missing-holder tests rely on "[球头]JD-9.99" and "BT40-NONE" being absent from these
            // lists.
            var app = new SurfMill(new[] { "[平底]JD-2.00", "[球头]JD-2.00", "[牛鼻]JD-2.00-0.20", "[平底]JD-6.00", "[球头]JD-3.00", "[牛鼻]JD-4.00-0.50" },
                                   new[] { "BT30-ER11M-80S", "BT30-ER16M-70S" });
            app.OpenDocument(doc);
            app.LoadAddin(addin);
            return app;
        }

        public static SurfMill OpenNavPage(ModelDoc doc)
        {
            SurfMill app = Start(doc, new SmAddin());
            AddinCmdMngr cmdMngr = app.CmdMngrs[1];
            // The load test shows this is the only command, with the callback CreateNavPageCS.
            cmdMngr.RunCommand(cmdMngr.Tabs[0].Boxes[0].CommandIds[0]);
            return app;
        }

        // An NC file with one tool change a tool, "number type name outlength holder".
        public static string Nc(params string[] tools)
        {
            var nc = new StringBuilder("%\r\n");
            // Each string needs five space-separated fields, or t[4] throws. For example, "1 平底
            // 6.00 25 BT30-ER16M-70S" gives T1M06, then the comments (TOOLTYPE:平底),
            // (TOOLNAME:6.00), (TOOLOUTLENGTH:25) and (HOLDER:BT30-ER16M-70S), then a spindle
            // line.
            foreach (string[] t in tools.Select(t => t.Split(' ')))
                nc.Append("T" + t[0] + "M06\r\n(TOOLTYPE:" + t[1] + ")\r\n(TOOLNAME:" + t[2] + ")\r\n(TOOLOUTLENGTH:" + t[3] + ")\r\n(HOLDER:" + t[4] + ")\r\nM03S12000\r\n");
            string path = Path.GetTempFileName() + ".nc";
            File.WriteAllText(path, nc + "M30\r\n");
            return path;
        }

        // Presses the nav page's button, choosing these files in its file dialogs and closing its messages; gives the number of file dialogs.
        public static int Press(SurfMill app, params string[] files)
        {
            var answers = new Queue<string>(files);
            int dialogs = 0;
            Form last = null;
            // A WinForms timer ticks through the UI message loop, so it fires only while a modal
            // form pumps messages inside PressButton.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Count > 0 ? Application.OpenForms[Application.OpenForms.Count - 1] : null;
                // The last form handled is remembered so that later ticks don't answer it again.
                if (form == null || form == last)
                    return;
                last = form;
                List<Control> controls = All(form).ToList();
                // A form with an editable ComboBox counts as a file dialog. Any other form is
                // treated as a message and closed with its first button.
                ComboBox name = controls.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle != ComboBoxStyle.DropDownList);
                if (name == null)
                {
                    controls.OfType<Button>().First().PerformClick();
                    return;
                }
                dialogs++;
                // Answers are used in order, and once they run out the name is emptied and Cancel
                // is clicked. For example, Press(app, text, Sample) answers the first dialog with
                // text, the second with Sample, and cancels a third.
                name.Text = answers.Count > 0 ? answers.Dequeue() : "";
                controls.OfType<Button>().First(b => b.Text == (name.Text != "" ? "Open" : "Cancel")).PerformClick();
            };
            timer.Start();
            try
            {
                app.NavPage.PressButton(2);
            }
            finally
            {
                // Stopping the timer in finally keeps it from clicking forms after the press ends,
                // even if the handler throws.
                timer.Stop();
            }
            return dialogs;
        }

        static IEnumerable<Control> All(Control control)
        {
            // Each control comes before its children, depth first, so First() above takes the
            // first button in that order.
            return control.Controls.Cast<Control>().SelectMany(c => All(c).Prepend(c));
        }
    }
}
