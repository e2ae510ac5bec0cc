// Example host: does SurfMill's part with the stand-in in stubs/ (loads the add-in, runs its command, presses its button).
using System;
using SfPlugOpen;
using SurfMill9;

namespace ToolRevise_Addin
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // These two lists are the stub host's tool and holder libraries. GetToolByName and
            // GetHolderByName throw ArgumentException for any name outside them.
            var app = new SurfMill(new[] { "[平底]JD-2.00", "[球头]JD-2.00", "[牛鼻]JD-2.00-0.20", "[平底]JD-6.00", "[球头]JD-3.00", "[牛鼻]JD-4.00-0.50" },
                                   new[] { "BT30-ER11M-80S", "BT30-ER16M-70S" });
            // args[0] must name an NC file. Opening it before LoadAddin raises NewDocumentNotify
            // while no add-in is subscribed yet.
            app.OpenDocument(new ModelDoc(args[0]));
            var addin = new SmAddin();
            // The first add-in loaded gets cookie 1. ConnectToSM runs inside this call, so the
            // ribbon lists printed below are already filled.
            AddinCmdMngr cmdMngr = app.LoadAddin(addin);
            foreach (AddinCmdTab tab in cmdMngr.Tabs)
                foreach (AddinCmdTabBox box in tab.Boxes)
                    foreach (int id in box.CommandIds)
                        Console.WriteLine("Ribbon " + tab.Title + ": command " + id + " " + cmdMngr.Item(id).Name + " -> " + cmdMngr.Item(id).Callback);

            // This runs the only ribbon command. The tests show its callback is CreateNavPageCS,
            // which sets app.NavPage; the nav page loop after this line needs that.
            cmdMngr.RunCommand(cmdMngr.Tabs[0].Boxes[0].CommandIds[0]);
            foreach (AddinNavPageGroup group in app.NavPage.Groups)
                foreach (AddinNavPageButton button in group.Controls)
                    Console.WriteLine("Nav page " + app.NavPage.Title + ", " + group.Caption + ": button " + button.Id + " " + button.Caption);

            // This presses the first nav page button, which opens the add-in's dialogs for the
            // user to answer.
            app.NavPage.PressButton(app.NavPage.Groups[0].Controls[0].Id);
            PathModel model = app.ActiveDocument.PathModel;
            Console.WriteLine("Machine: " + model.Machine.Name);
            foreach (PathComb path in model.Paths)
            {
                var tool = (Tool)path.Tool;
                Console.WriteLine(path.Name + ": T" + tool.OutID + " " + tool.Name + ", out length " + tool.OutLength + ", holder " + tool.Holder?.Name);
            }
            foreach (Tool tool in model.Tools)
                Console.WriteLine("Tool T" + tool.OutID + " " + tool.Name + ", holder " + tool.Holder?.Name);
            foreach (Geometry geometry in model.Geometries)
                Console.WriteLine("Geometry: " + geometry.Name);

            // Close raises DestroyNotify before it clears ActiveDocument, so the destroy handler
            // still sees the document.
            app.Close();
            try
            {
                // Only ArgumentException is caught and printed; any other exception still ends the
                // program.
                addin.DisconnectFrmSM();
            }
            catch (ArgumentException e)
            {
                Console.WriteLine("DisconnectFrmSM: " + e.Message);
            }
        }
    }
}
