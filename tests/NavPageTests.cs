/*
 * Tests the nav page button on documents built from NC files. The stub ModelDoc makes one path and
 * one tool for each T<n>M06. Host.Press then answers the handler's file dialogs with an NC file,
 * and that file's tool comments decide the tools put back on each path. The tests check name, out
 * length, holder, tool-list membership, the geometry and machine that are set, the library
 * fallback, and the cases that change nothing. Two tests call handler methods directly.
 */
using System.IO;
using System.Linq;
using SurfMill9;
using Xunit;

namespace ToolRevise_Addin
{
    public class NavPageTests
    {
        static string[] PathTools(ModelDoc doc)
        {
            // Each path is shown as "OutID Name OutLength Holder". Invariant culture prints 18.5
            // with a dot, and a tool without a holder ends in a space, as in "2 [平底]JD-6.00 25 ".
            return doc.PathModel.Paths.Select(p => (Tool)p.Tool).Select(t => t.OutID + " " + t.Name + " " + t.OutLength.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + t.Holder?.Name).ToArray();
        }

        [Fact]
        public void TheButtonReAddsTheFilesToolsToEveryPath()
        {
            var doc = new ModelDoc(Host.Sample);
            Tool[] old = doc.PathModel.Tools.ToArray();
            Assert.Equal(1, Host.Press(Host.OpenNavPage(doc), Host.Sample));
            // Library names take the form "[type]JD-name". The file's type 平底 and name 6.00 give
            // "[平底]JD-6.00", with the out length and holder taken from the same tool block.
            Assert.Equal(new[] { "1 [平底]JD-6.00 25 BT30-ER16M-70S", "2 [球头]JD-3.00 18.5 BT30-ER11M-80S", "3 [牛鼻]JD-4.00-0.50 22 BT30-ER16M-70S" }, PathTools(doc));
            Assert.All(doc.PathModel.Paths, p => Assert.Contains(p.Tool, doc.PathModel.Tools));
            // The replaced tools are altered too: sample.nc's T1, T2 and T3 objects end with
            // OutIDs 11, 12 and 13 and the holder BT30-ER11M-80S.
            Assert.Equal(new[] { 11, 12, 13 }, old.Select(t => t.OutID));
            Assert.All(old, t => Assert.Equal("BT30-ER11M-80S", t.Holder.Name));
            Assert.Equal("空的几何体", Assert.Single(doc.PathModel.Geometries).Name);
            Assert.Equal("JDCarver600", doc.PathModel.Machine.Name);
        }

        [Fact]
        public void AFileThatIsNotNcBringsTheDialogBack()
        {
            var doc = new ModelDoc(Host.Sample);
            string text = Path.GetTempFileName();
            // The first answer is an empty temp file that is not NC, so the dialog comes back. The
            // second answer is sample.nc, which gives two dialogs in all.
            Assert.Equal(2, Host.Press(Host.OpenNavPage(doc), text, Host.Sample));
            Assert.Equal("1 [平底]JD-6.00 25 BT30-ER16M-70S", PathTools(doc)[0]);
        }

        [Fact]
        public void AToolNumberMissingFromTheFileAddsNoTool()
        {
            // Tool 9 is not in sample.nc, which holds only 1 to 3. The test expects no path to
            // change, including T1's path.
            var doc = new ModelDoc(Host.Nc("1 平底 6.00 25 BT30-ER16M-70S", "9 平底 6.00 25 BT30-ER16M-70S"));
            Tool[] old = doc.PathModel.Tools.ToArray();
            Host.Press(Host.OpenNavPage(doc), Host.Sample);
            Assert.Equal(old, doc.PathModel.Paths.Select(p => p.Tool));
            Assert.Equal(old, doc.PathModel.Tools);
        }

        [Fact]
        public void AToolTheLibraryLacksGivesTheFallbackAndAHolderItLacksKeepsTheToolOffTheToolList()
        {
            // 球头 with 9.99 is not in the library, so the expected tool is "[球头]JD-2.00". BT40-NONE
            // is not a library holder, so that tool stays on its path with no holder and is not
            // added to the tool list.
            string nc = Host.Nc("1 球头 9.99 30 BT30-ER16M-70S", "2 平底 6.00 25 BT40-NONE");
            var doc = new ModelDoc(nc);
            Host.Press(Host.OpenNavPage(doc), nc);
            Assert.Equal(new[] { "1 [球头]JD-2.00 30 BT30-ER16M-70S", "2 [平底]JD-6.00 25 " }, PathTools(doc));
            Assert.Contains(doc.PathModel.Paths[0].Tool, doc.PathModel.Tools);
            Assert.DoesNotContain(doc.PathModel.Paths[1].Tool, doc.PathModel.Tools);
        }

        [Fact]
        public void NoPathsNoDocumentOrACancelledDialogChangeNothing()
        {
            var doc = new ModelDoc();
            // A document with no paths opens no dialog.
            Assert.Equal(0, Host.Press(Host.OpenNavPage(doc)));
            Assert.Empty(doc.PathModel.Tools);
            Assert.Empty(doc.PathModel.Geometries);
            // A null document also opens no dialog.
            Assert.Equal(0, Host.Press(Host.OpenNavPage(null)));
            var sample = new ModelDoc(Host.Sample);
            // With no answers the single dialog is cancelled. The tools keep OutIDs 1 to 3 and no
            // geometry is added.
            Assert.Equal(1, Host.Press(Host.OpenNavPage(sample)));
            Assert.Equal(new[] { 1, 2, 3 }, sample.PathModel.Tools.Select(t => t.OutID));
            Assert.Empty(sample.PathModel.Geometries);
        }

        [Fact]
        public void AddFlatToolToFirstPathTakesItFromTheLibrary()
        {
            var doc = new ModelDoc(Host.Sample);
            var handler = new AddinNPageHandler();
            // The test calls the handler directly in this order: it gives the handler the app,
            // then fetches the current document, then sets the tool.
            handler.CreateNavPage(Host.Start(doc, new SmAddin()));
            handler.GetCurrentDoc();
            handler.AddFlatToolToFirstPath();
            // "[平底]JD-2.00" is the first flat tool in Host.Start's library list.
            Assert.Equal("[平底]JD-2.00", ((Tool)doc.PathModel.Paths[0].Tool).Name);
        }

        [Fact]
        public void ToolNameGetToolTypeKnowsFlatBullNoseAndBigHead()
        {
            var handler = new AddinNPageHandler();
            // 球头 gives -1, the value for a type this method does not know.
            Assert.Equal(new[] { 0, 2, 7, -1 }, new[] { "平底", "牛鼻", "大头", "球头" }.Select(handler.ToolNameGetToolType));
        }
    }
}
