/*
 * Checks SmAddin against the stub host: registry entries written by the static register functions,
 * the single ribbon group, tab and box created while loading, the nav page that the ribbon command
 * creates, and the line that CreateLineCS puts in the document.
 */
using System.IO;
using Microsoft.Win32;
using SfPlugOpen;
using SurfMill9;
using SurfMillOpen;
using Xunit;

namespace ToolRevise_Addin
{
    public class AddinTests
    {
        [Fact]
        public void RegisterWritesTheAddinKeyAndUnregisterDeletesIt()
        {
            // The key sits under HKEY_LOCAL_MACHINE, so this test reads and writes the machine's
            // real registry.
            string key = @"SOFTWARE\SurfMill\AddIns\{6a118c13-887c-4502-9fec-0fb66288e76c}";
            SmAddin.RegisterFunction(typeof(SmAddin));
            using (RegistryKey addin = Registry.LocalMachine.OpenSubKey(key))
            {
                Assert.Equal("ToolRevise_Addin", addin.GetValue("ProTitle"));
                // A DWORD value comes back boxed as int, so this passes only if LoadStartup was
                // stored as the DWORD 1.
                Assert.Equal(1, addin.GetValue("LoadStartup"));
            }
            SmAddin.UnregisterFunction(typeof(SmAddin));
            Assert.Null(Registry.LocalMachine.OpenSubKey(key));
        }

        [Fact]
        public void LoadingAddsTheRibbonCommandWithItsIcon()
        {
            // Cookie 1 belongs to the first add-in loaded, because LoadAddin takes the count of
            // managers plus one.
            AddinCmdMngr cmdMngr = Host.Start(new ModelDoc(), new SmAddin()).CmdMngrs[1];
            AddinCmdGroup group = Assert.Single(cmdMngr.Groups);
            Assert.Equal("ToolReviseMulti", group.Title);
            AddinCmdItem item = Assert.Single(group.Items);
            Assert.Equal("CreateNavPageCS", item.Callback);
            Assert.True(File.Exists(group.LargeIconList));
            AddinCmdTab tab = Assert.Single(cmdMngr.Tabs);
            Assert.Equal(512, tab.Type);
            Assert.Equal(new[] { item.CommandId }, Assert.Single(tab.Boxes).CommandIds);
        }

        [Fact]
        public void TheRibbonCommandOpensTheNavPage()
        {
            AddinNavPage page = Host.OpenNavPage(new ModelDoc()).NavPage;
            AddinNavPageGroup group = Assert.Single(page.Groups);
            Assert.Equal("Group1", group.Caption);
            // Id 2 is the button id that Host.Press passes to PressButton.
            Assert.Equal(2, Assert.Single(group.Controls).Id);
        }

        [Fact]
        public void CreateLineAddsTheLineToTheDocument()
        {
            var doc = new ModelDoc();
            var addin = new SmAddin();
            Host.Start(doc, addin);
            addin.CreateLineCS();
            // Only ModelDoc.AddEntToModel fills Entities, so exactly one entity means the add-in
            // added one object through the document's surface environment.
            var line = (Line)Assert.Single(doc.Entities);
            Assert.Equal(new double[] { 0, 0, 0 }, line.Start);
            Assert.Equal(new double[] { 100, 100, 100 }, line.End);
        }
    }
}
