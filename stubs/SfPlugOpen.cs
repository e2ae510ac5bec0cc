// Stand-in for SurfMill's SfPlugOpen interop: not SurfMill, it records the add-in's commands, ribbon and nav page.
using System.Collections.Generic;
using System.Linq;

namespace SfPlugOpen
{
    public enum swCommandItemType_e
    {
        swMenuItem = 1,
        swToggreenBtn = 2
    }

    public enum AddinNavPageGroupStyle
    {
        addinNavPageGroupDefaultStyle = 0
    }

    public enum AddinNavPageControlType
    {
        addinNavPageControlButton = 1
    }

    public enum AddinNavPageControlEnabledOptions
    {
        addinNavPageControlEnabledOnInActiveDoc = 1
    }

    public interface ISmAddIn
    {
        void ConnectToSM(object ThisSM, int cookie);
        void DisconnectFrmSM();
    }

    public interface IAddinCmdMngr
    {
        IAddinCmdGroup CreateCommandGroup(int id, string title, string tooltip, string hint, int position);
        IAddinCmdTab AddCommandTab(int type, string title);
    }

    public interface IAddinCmdGroup
    {
        int AddCommandItem(string name, int position, string hint, string tooltip, int imageIndex, string callback, string enableMethod, int userId, int itemType, int width);
        string LargeIconList { get; set; }
        int CommandID(int index);
    }

    public interface IAddinCmdTab
    {
        IAddinCmdTabBox AddCommandTabBox();
    }

    public interface IAddinCmdTabBox
    {
        void AddCommands(int[] commandIds, int[] textDisplayStyles);
    }

    public interface IAddinNavPageHandler
    {
        void OnButtonPress(int Id);
    }

    public interface IAddinNavPage
    {
        object AddGroupBox(int id, string caption, int style);
    }

    public interface IAddinNavPageGroup
    {
        object AddControl(int id, int type, string caption, int leftAlign, int options, string tip);
    }

    public interface IAddinNavPageButton { }

    public class AddinCmdMngr : IAddinCmdMngr
    {
        public List<AddinCmdGroup> Groups = new List<AddinCmdGroup>();
        public List<AddinCmdTab> Tabs = new List<AddinCmdTab>();
        private ISmAddIn addin;

        public AddinCmdMngr(ISmAddIn addin)
        {
            this.addin = addin;
        }

        public IAddinCmdGroup CreateCommandGroup(int id, string title, string tooltip, string hint, int position)
        {
            var group = new AddinCmdGroup { Id = id, Title = title };
            Groups.Add(group);
            return group;
        }

        public IAddinCmdTab AddCommandTab(int type, string title)
        {
            var tab = new AddinCmdTab { Type = type, Title = title };
            Tabs.Add(tab);
            return tab;
        }

        public AddinCmdItem Item(int commandId)
        {
            return Groups.SelectMany(g => g.Items).First(i => i.CommandId == commandId);
        }

        // A ribbon click: calls the add-in's public method named by the item's callback.
        public void RunCommand(int commandId)
        {
            addin.GetType().GetMethod(Item(commandId).Callback).Invoke(addin, null);
        }
    }

    public class AddinCmdGroup : IAddinCmdGroup
    {
        public int Id;
        public string Title;
        public List<AddinCmdItem> Items = new List<AddinCmdItem>();
        public string LargeIconList { get; set; }

        public int AddCommandItem(string name, int position, string hint, string tooltip, int imageIndex, string callback, string enableMethod, int userId, int itemType, int width)
        {
            Items.Add(new AddinCmdItem { Name = name, Callback = callback, CommandId = Id * 1000 + Items.Count });
            return Items.Count - 1;
        }

        public int CommandID(int index)
        {
            return Items[index].CommandId;
        }
    }

    public class AddinCmdItem
    {
        public string Name;
        public string Callback;
        public int CommandId;
    }

    public class AddinCmdTab : IAddinCmdTab
    {
        public int Type;
        public string Title;
        public List<AddinCmdTabBox> Boxes = new List<AddinCmdTabBox>();

        public IAddinCmdTabBox AddCommandTabBox()
        {
            var box = new AddinCmdTabBox();
            Boxes.Add(box);
            return box;
        }
    }

    public class AddinCmdTabBox : IAddinCmdTabBox
    {
        public List<int> CommandIds = new List<int>();

        public void AddCommands(int[] commandIds, int[] textDisplayStyles)
        {
            CommandIds.AddRange(commandIds);
        }
    }

    public class AddinNavPage : IAddinNavPage
    {
        public string Title;
        public IAddinNavPageHandler Handler;
        public List<AddinNavPageGroup> Groups = new List<AddinNavPageGroup>();

        public object AddGroupBox(int id, string caption, int style)
        {
            var group = new AddinNavPageGroup { Id = id, Caption = caption };
            Groups.Add(group);
            return group;
        }

        public void PressButton(int id)
        {
            Handler.OnButtonPress(id);
        }
    }

    public class AddinNavPageGroup : IAddinNavPageGroup
    {
        public int Id;
        public string Caption;
        public List<AddinNavPageButton> Controls = new List<AddinNavPageButton>();

        public object AddControl(int id, int type, string caption, int leftAlign, int options, string tip)
        {
            var control = new AddinNavPageButton { Id = id, Caption = caption };
            Controls.Add(control);
            return control;
        }
    }

    public class AddinNavPageButton : IAddinNavPageButton
    {
        public int Id;
        public string Caption;
    }
}
