// Stand-in for SurfMill's SurfMill9 interop: not SurfMill, a plain in-memory host holding only what the add-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SfPlugOpen;
using SurfMillOpen;

namespace SurfMill9
{
    public delegate int SurfMillNotifyHandler();

    public interface ISurfMill
    {
        IModelDoc GetActiveDocument();
        IAddinNavPage CreateAddinNavPage(string title, int orientation, IAddinNavPageHandler handler, ref int options);
        void UpdatePathTree();
        ICamObjectMangr GetCamObjectMangr();
        IToolLib GetSysToolLib();
        IHolderLib GetSysHolderLib();
        IAddinCmdMngr GetAddinCmdMngr(int cookie);
        ISurfMillOpenFactory GetSurfMillOpenFactory();
    }

    public interface IModelDoc
    {
        ISelectionMgr GetISelectionManager();
        IPathModel GetPathModel();
        object GetISurfEnv();
    }

    public interface ISelectionMgr { }
    public interface IMachine { }
    public interface IGeometry { }
    public interface IHolder { }

    public interface IPathModel
    {
        object[] EnumAllTool();
        object[] EnumAllToolPath();
        IGeometry GetGeometryByName(string name);
        IPathComb GetPathByName(string name);
        void AddTool(ITool tool);
        IMachine SetMachineMdl(string name);
        bool BeginUndo(string name);
        bool AddGeometry(IGeometry geometry);
        void EndUndo();
    }

    public interface IPathComb
    {
        string Name { get; }
        ITool Tool { get; set; }
    }

    public interface ITool
    {
        int OutID { get; set; }
        double OutLength { get; set; }
        bool AppendHolder(IHolder holder);
    }

    public interface IToolLib
    {
        ITool GetToolByName(string name);
    }

    public interface IHolderLib
    {
        IHolder GetHolderByName(string name);
    }

    public interface ICamObjectMangr
    {
        IGeometry CreateGeometry(string name);
    }

    public class SurfMill : ISurfMill, IToolLib, IHolderLib, ICamObjectMangr
    {
        public event SurfMillNotifyHandler DestroyNotify;
        public event SurfMillNotifyHandler NewDocumentNotify;
        public ModelDoc ActiveDocument;
        public AddinNavPage NavPage;
        public Dictionary<int, AddinCmdMngr> CmdMngrs = new Dictionary<int, AddinCmdMngr>();
        private List<string> toolNames;
        private List<string> holderNames;

        public SurfMill(IEnumerable<string> toolNames, IEnumerable<string> holderNames)
        {
            this.toolNames = toolNames.ToList();
            this.holderNames = holderNames.ToList();
        }

        public void OpenDocument(ModelDoc doc)
        {
            ActiveDocument = doc;
            NewDocumentNotify?.Invoke();
        }

        public void Close()
        {
            DestroyNotify?.Invoke();
            ActiveDocument = null;
        }

        public AddinCmdMngr LoadAddin(ISmAddIn addin)
        {
            int cookie = CmdMngrs.Count + 1;
            CmdMngrs[cookie] = new AddinCmdMngr(addin);
            addin.ConnectToSM(this, cookie);
            return CmdMngrs[cookie];
        }

        public IModelDoc GetActiveDocument()
        {
            return ActiveDocument;
        }

        public IAddinNavPage CreateAddinNavPage(string title, int orientation, IAddinNavPageHandler handler, ref int options)
        {
            NavPage = new AddinNavPage { Title = title, Handler = handler };
            options = 0;
            return NavPage;
        }

        public void UpdatePathTree()
        {
        }

        public ICamObjectMangr GetCamObjectMangr()
        {
            return this;
        }

        public IToolLib GetSysToolLib()
        {
            return this;
        }

        public IHolderLib GetSysHolderLib()
        {
            return this;
        }

        public IAddinCmdMngr GetAddinCmdMngr(int cookie)
        {
            return CmdMngrs[cookie];
        }

        public ISurfMillOpenFactory GetSurfMillOpenFactory()
        {
            return new CurveCreate();
        }

        public ITool GetToolByName(string name)
        {
            if (!toolNames.Contains(name))
                throw new ArgumentException("No tool " + name);
            return new Tool { Name = name };
        }

        public IHolder GetHolderByName(string name)
        {
            if (!holderNames.Contains(name))
                throw new ArgumentException("No holder " + name);
            return new Holder { Name = name };
        }

        public IGeometry CreateGeometry(string name)
        {
            return new Geometry { Name = name };
        }
    }

    public class ModelDoc : IModelDoc, ISelectionMgr, ISurfMngr
    {
        public PathModel PathModel = new PathModel();
        public List<object> Entities = new List<object>();

        public ModelDoc()
        {
        }

        // As SurfMill's NC import: one path per T<n>M06, its tool numbered n.
        public ModelDoc(string ncFile)
        {
            foreach (Match m in Regex.Matches(File.ReadAllText(ncFile), @"T(\d+)M06"))
            {
                var tool = new Tool { Name = "T" + m.Groups[1].Value, OutID = int.Parse(m.Groups[1].Value) };
                PathModel.Tools.Add(tool);
                PathModel.Paths.Add(new PathComb { Name = "路径" + (PathModel.Paths.Count + 1), Tool = tool });
            }
        }

        public ISelectionMgr GetISelectionManager()
        {
            return this;
        }

        public IPathModel GetPathModel()
        {
            return PathModel;
        }

        public object GetISurfEnv()
        {
            return this;
        }

        public void AddEntToModel(ref object ent)
        {
            Entities.Add(ent);
        }
    }

    public class PathModel : IPathModel
    {
        public List<Tool> Tools = new List<Tool>();
        public List<PathComb> Paths = new List<PathComb>();
        public List<Geometry> Geometries = new List<Geometry>();
        public Machine Machine;

        public object[] EnumAllTool()
        {
            return Tools.ToArray<object>();
        }

        public object[] EnumAllToolPath()
        {
            return Paths.ToArray<object>();
        }

        public IGeometry GetGeometryByName(string name)
        {
            return Geometries.First(g => g.Name == name);
        }

        public IPathComb GetPathByName(string name)
        {
            return Paths.First(p => p.Name == name);
        }

        public void AddTool(ITool tool)
        {
            var t = (Tool)tool;
            Tools.Add(new Tool { Name = t.Name, Holder = t.Holder, OutID = t.OutID, OutLength = t.OutLength });
        }

        public IMachine SetMachineMdl(string name)
        {
            Machine = new Machine { Name = name };
            return Machine;
        }

        public bool BeginUndo(string name)
        {
            return true;
        }

        public bool AddGeometry(IGeometry geometry)
        {
            Geometries.Add((Geometry)geometry);
            return true;
        }

        public void EndUndo()
        {
        }
    }

    public class PathComb : IPathComb
    {
        public string Name { get; set; }
        public ITool Tool { get; set; }
    }

    public class Tool : ITool
    {
        public string Name;
        public Holder Holder;
        public int OutID { get; set; }
        public double OutLength { get; set; }

        public bool AppendHolder(IHolder holder)
        {
            if (holder == null)
                return false;
            Holder = (Holder)holder;
            return true;
        }
    }

    public class Holder : IHolder
    {
        public string Name;
    }

    public class Machine : IMachine
    {
        public string Name;
    }

    public class Geometry : IGeometry
    {
        public string Name;
    }
}
