/*
 * Hooks a C# add-in into the SurfMill host through COM: the registration functions write or remove
 * its add-in key under HKLM, and the host then calls ConnectToSM with its application object and a
 * cookie. ConnectToSM stores both and gets the command manager from them. It builds a command
 * group and a ribbon tab with one button, then attaches events. DisconnectFrmSM runs these steps
 * in reverse. The command methods use the stored iSmApp, so ConnectToSM must run before them.
 * DisconnectFrmSM also disposes ibmp, which AddCommandMgr creates, so it expects a completed
 * connect.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using SfPlugOpen;
using SurfMillOpen;
using SurfMill9;

using SMTools;



namespace ToolRevise_Addin
{
    [ComVisible(true), Guid("6a118c13-887c-4502-9fec-0fb66288e76c")]
    public partial class SmAddin : ISmAddIn    
    {
        /// <summary>
        /// Static because RegisterFunction is static and writes this value as LoadStartup.
        /// </summary>
        static int loadStartup = 1;

        //Command Manager Define    
        public const int mainCmdGroupID = 5;//工具UI的编号

        /// <summary>
        /// Item IDs identify a command within its group; mainItemID1 is the one passed to
        /// AddCommandItem below.
        /// </summary>
        public const int mainItemID1 = 0;    
        public const int mainItemID2 = 1;

        public const int mainItemID3 = 2;
        public const int mainItemID4 = 3;
        public const int flyoutGroupID = 91;


        #region Member Variables
        private ISurfMill iSmApp = null;   
        private IAddinCmdMngr iCmdMgr = null;
        private AddinNPageHandler handler = null;//NavPage   
        private int addinID = 0;
        private BitmapHandler ibmp = null;

        private SurfMill smEvent = null;
        #endregion 

        public ISurfMill SmApp
        {
            get { return (iSmApp); }
        }

        public IAddinCmdMngr CmdMgr
        {
            get {  return(iCmdMgr); }
        }

        #region COM Registration

        [ComRegisterFunction]
        public static void RegisterFunction(Type t)
        {
            try
            {
                RegistryKey hklm = Registry.LocalMachine;
                // Built from the class's Guid attribute in braces; UnregisterFunction builds the
                // same string, so the two must stay identical.
                string keyname = "SOFTWARE\\SurfMill\\AddIns\\{" + t.GUID.ToString() + "}";
                RegistryKey addinkey = hklm.CreateSubKey(keyname);
                addinkey.SetValue("ProTitle", "ToolRevise_Addin");
                addinkey.SetValue("LoadStartup", loadStartup);
            }
            catch (Exception e)
            {
                // Registry errors, such as lacking rights to HKLM, are only printed, so
                // registration does not throw.
                Console.WriteLine(e.Message);
            }
        }

        [ComUnregisterFunction]
        public static void UnregisterFunction(Type t)
        {
            try
            {
                RegistryKey hklm = Registry.LocalMachine;
                string keyname = "SOFTWARE\\SurfMill\\AddIns\\{" + t.GUID.ToString() + "}";
                // DeleteSubKey throws if the key is missing or has subkeys; the catch below
                // reports that instead.
                hklm.DeleteSubKey(keyname);
            }
            catch (Exception e)
            {
                Console.WriteLine("There was a problem unregistering this dll: " + e.Message);
            }
        }

        #endregion

        #region ISmAddIn Members

        public void ConnectToSM(object ThisSM, int cookie)
        {
            iSmApp = (ISurfMill)ThisSM;
            addinID = cookie;   
            // The same host object is also held as the SurfMill class type in smEvent, alongside
            // the ISurfMill interface.
            smEvent = (SurfMill)iSmApp;


            // The command manager is fetched here because AddCommandMgr uses iCmdMgr right after.
            iCmdMgr = iSmApp.GetAddinCmdMngr(cookie); //Gets the Command Manager object from the Surfmill or Configurate session. 
            AddCommandMgr();             

            AttachEvents();
        }

        public void DisconnectFrmSM()
        {
            // Events are detached first, while iSmApp and iCmdMgr are still set.
            DetachEvents();
            handler = null;

            Marshal.ReleaseComObject(iCmdMgr);
            iCmdMgr = null;

            Marshal.ReleaseComObject(iSmApp);
            iSmApp = null;
            
            ibmp.Dispose();

            // The second collect reclaims objects whose finalizers ran in the first pass, so
            // leftover COM wrappers release their references before the host unloads the add-in.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
        #endregion

        public void AddCommandMgr()
        {
            IAddinCmdGroup cmdGroup = iCmdMgr.CreateCommandGroup(mainCmdGroupID,
                                                "ToolReviseMulti",//工具组范围名字
                                                "C#命令tooltip",
                                                "",
                                                0);

            // The returned index is turned into a command ID below for the tab box.
            int cmdIndex = cmdGroup.AddCommandItem("CreateNavPageCS", mainItemID1, "Create a NavPage", "Create NavPage", 0, "CreateNavPageCS",
                   "", 1, (int)swCommandItemType_e.swToggreenBtn | (int)swCommandItemType_e.swMenuItem,1024);//icon, width, control type

            // The handler is created once and reused if the command group is built again.
            if (ibmp == null)
                ibmp = new BitmapHandler();

            // Passing this class's assembly makes the resource lookup search this DLL.
            var assy = System.Reflection.Assembly.GetAssembly(GetType());//避免找不到ToolRevise_Addin.My.Properties.Resources 这个tooltipLargeIcon
            cmdGroup.LargeIconList = ibmp.CreateFileFromResourceBitmap("My.Properties.Resources._3D_Ribbon_Analysis", assy);//显示为Ribbon上的图一

            //Ribbon上的工具的TAB
            IAddinCmdTab newCmdTab;
            newCmdTab = iCmdMgr.AddCommandTab(512, "C#命令Tab");//ToolRevise_AddinComMgr 512是在Add in Tab

            IAddinCmdTabBox cmdBox = newCmdTab.AddCommandTabBox();//Add a command tab box to tab
            var cmdIDs = new int[] { cmdGroup.CommandID(cmdIndex)};
            // One display style per command ID, so the two arrays must have the same length.
            var TextDisplayStyles = new int[] { 2 };
            cmdBox.AddCommands(cmdIDs, TextDisplayStyles);
        }

        public void CreateLineCS()
        {
            ISurfMillOpenFactory factory = iSmApp.GetSurfMillOpenFactory();
            ICurveCreate curveCreate = factory.CreateEntCurveCreate();
            // Line from (0,0,0) to (100,100,100), added to the active document's surface manager
            // by reference.
            object line = curveCreate.CreateLine(0, 0, 0, 100, 100, 100);

            IModelDoc modelDoc = iSmApp.GetActiveDocument();
            ISurfMngr surfMngr = modelDoc.GetISurfEnv() as ISurfMngr;
            surfMngr.AddEntToModel(ref line);
        }

        public void CreateNavPageCS()
        {
            // Each call replaces the previous handler with a new one.
            handler = new AddinNPageHandler();
            handler.CreateNavPage(iSmApp);
        }

        #region Event Methods

        public bool AttachEvents()
        {
            AttachSurfMillEvents();
            return true;
        }

        public bool DetachEvents()
        {
            DetachSurfMillEvents();
            return true;
        }

        /// <summary>
        /// Static host hooks that only return 0.
        /// </summary>
        public static int OnSurfMillDestroy()
        {
            return 0;
        }

        public static int OnNewDocument()
        {
            return 0;
        }

        #endregion
    }
}
