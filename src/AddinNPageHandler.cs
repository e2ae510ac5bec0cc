/*
 * Adds a navigation page with one button to the host CAM application; pressing it re-equips the
 * document's toolpaths with tools and holders rebuilt from tool comments in a chosen NC file.
 * OnButtonPress drives the flow: GetCurrentDoc refreshes the shared application, document and
 * path-model fields, GetToolMessage reads per-path tool data from the file, and GetToolByName and
 * GetHolderByName fetch library items that are then added to the path model and assigned to paths
 * by name. GetToolMessage must run before existing tool output numbers are shifted, because it
 * searches the file using those numbers. Failures are mostly reported through message boxes.
 */
using SfPlugOpen;
using SurfMill9;
using SurfMillOpen;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace ToolRevise_Addin
{
    public class AddinNPageHandler : IAddinNavPageHandler
    {
        /// <summary>
        /// Shared state filled by CreateNavPage and refreshed by GetCurrentDoc; iPathMdl is
        /// assigned only in GetCurrentDoc, so every method that uses it needs that call first.
        /// </summary>
        ISurfMill iSmApp = null;
        IModelDoc iModelDoc = null;
        ISelectionMgr iSelectionMgr = null;
        private IPathModel iPathMdl = null;
        private const int GROUP1 = 1;

        /// <summary>
        /// Control ID passed to AddControl and matched in OnButtonPress's switch; the two must stay
        /// equal.
        /// </summary>
        private const int BUTTON1 = 2;
        private IAddinNavPageGroup group1;
        private IAddinNavPageButton button1;
        /// <summary>
        /// Builds the page, then one group, then one button inside it; the group must exist before
        /// AddControl is called on it.
        /// </summary>
        public void CreateNavPage(ISurfMill smApp)
        {
            iSmApp = smApp;
            iModelDoc = iSmApp.GetActiveDocument();
            iSelectionMgr = iModelDoc?.GetISelectionManager();
            string title = null;
            string tooltip = null;
            title = "title";
            int optionFlags = -1;
            int panelOrientation = 3;
            IAddinNavPage NavPage1 = iSmApp.CreateAddinNavPage(title, panelOrientation, this, ref optionFlags);
            tooltip = "Group1";
            // The same variable is reused here as the button's own layout value, not the page's.
            panelOrientation = 12;
            group1 = (IAddinNavPageGroup)NavPage1.AddGroupBox(GROUP1, tooltip, (int)AddinNavPageGroupStyle.addinNavPageGroupDefaultStyle);
            tooltip = "重新添加刀具并添加刀路径";
            optionFlags = (int)AddinNavPageControlEnabledOptions.addinNavPageControlEnabledOnInActiveDoc;
            button1 = (IAddinNavPageButton)group1.AddControl(BUTTON1, (int)AddinNavPageControlType.addinNavPageControlButton, tooltip, 1, panelOrientation, "This is a sample Button");

        }
        /// <summary>
        /// Only BUTTON1 is handled; any other ID does nothing and shows no message.
        /// </summary>
        public void OnButtonPress(int Id)
        {


            switch (Id)
            {
                case BUTTON1:
                    GetCurrentDoc();
                    if (iModelDoc != null)
                    {
                        // Captured before GetToolMessage so the shift below applies to the tools
                        // that existed before any new tool is added.
                        object[] alltools = iPathMdl.EnumAllTool();

                        // An empty result, from a cancelled dialog, skips all editing but still
                        // reaches the final "Done" message.
                        object[] toolMessage = GetToolMessage();


                        if (toolMessage.Length > 0)
                        {
                            for (int i = 0; i < alltools.Length; i++)
                            {
                                ITool tool = alltools[i] as ITool;
                                // Every existing tool gets 10 added to its output number and the
                                // fixed holder attached; the file was already searched with the
                                // old numbers at this point.
                                tool.OutID = tool.OutID + 10;
                                IHolder holder = GetHolderByName("BT30-ER11M-80S");
                                tool.AppendHolder(holder);
                            }

                            try
                            {
                                
                                // A lookup that throws is taken to mean the geometry is absent, so
                                // it is created and the tree refreshed; a lookup that returns
                                // normally leaves things unchanged.
                                iPathMdl.GetGeometryByName("空的几何体");

                            }
                            catch
                            {
                                CreateGeo();
                                iSmApp.UpdatePathTree();
                                
                            }

                            object[] pathcombs = iPathMdl.EnumAllToolPath();

                            // GetToolMessage stops filling entries at the first path it cannot
                            // find, so a null last entry means the parse was incomplete and
                            // nothing is reassigned.
                            if (toolMessage[toolMessage.Length - 1] != null && toolMessage[toolMessage.Length - 1].GetType() == typeof(string[]))
                            {
                                for (int i = 0; i < pathcombs.Length; i++)
                                {
                                    ITool tool1 = null;

                                    // Entries are paired with paths by index, which relies on
                                    // EnumAllToolPath returning the same order here as inside
                                    // GetToolMessage.
                                    string[] pathToolMessage = toolMessage[i] as string[];

                                    IPathComb pathcomb = pathcombs[i] as IPathComb;

                                    object[] tools = iPathMdl.EnumAllTool();
                                    // Keeps the last tool whose output number equals the file's
                                    // number (slot 4); a match means the existing tool is reused
                                    // and no new tool is added.
                                    foreach (var item in tools)
                                    {
                                        ITool tool = item as ITool;
                                        if (tool.OutID == Convert.ToInt32(pathToolMessage[4]))
                                        {
                                            tool1 = tool;


                                        }
                                    }

                                    if (tool1 == null)//如果没有此编号的刀具
                                    {

                                        //获得下拉列表的格式字符串，用于指定下拉列表中的刀具
                                        string comboToolName = GetComboToolName(pathToolMessage);
                                        //获得刀具
                                        tool1 = GetToolByName(comboToolName);
                                        // Falls back to a 2.00 tool of the same type; any other
                                        // type string leaves tool1 null.
                                        if (tool1 == null)
                                        {
                                            //没有获得刀具
                                            switch (pathToolMessage[0])
                                            {
                                                case "平底":
                                                    tool1 = GetToolByName("[平底]JD-2.00");
                                                    break;
                                                case "球头":
                                                    tool1 = GetToolByName("[球头]JD-2.00");
                                                    break;
                                                case "牛鼻":
                                                    tool1 = GetToolByName("[牛鼻]JD-2.00-0.20");
                                                    break;
                                            }
                                        }

                                        //安装刀柄
                                        IHolder holder = GetHolderByName(pathToolMessage[3]);
                                        // Short-circuits so a null tool never has AppendHolder
                                        // called; a false result shows the mismatch message.
                                        bool result = tool1 != null && tool1.AppendHolder(holder);
                                        if (result)
                                        {
                                            
                                            
                                            iPathMdl.AddTool(tool1);
                                            alltools = iPathMdl.EnumAllTool();
                                            // Takes the last enumerated tool as the one just
                                            // added, so the number and length below are set on the
                                            // model's copy rather than the library tool.
                                            tool1 = alltools[alltools.Length-1] as ITool;
                                        }
                                        else
                                        {
                                            System.Windows.Forms.MessageBox.Show("刀具安装失败，请查看刀具和刀柄是否匹配");
                                            
                                        }
                                        // Reached even when mounting failed, so a library tool
                                        // that did not take its holder still gets its number and
                                        // length set and is assigned to the path.
                                        if (tool1 != null)
                                        {
                                            tool1.OutID = Convert.ToInt32(pathToolMessage[4]);
                                            
                                            tool1.OutLength = Convert.ToDouble(pathToolMessage[2]);
                                        }
                                        else
                                        {
                                            System.Windows.Forms.MessageBox.Show("无法获得第" + i + "个路径的刀具，请检查文件内容");
                                            // Skips this path only; later paths are still
                                            // processed.
                                            continue;
                                        }
                                        
                                    }

                                    try
                                    {
                                        // Re-fetches the path by name before setting Tool, and any
                                        // failure of either call is reported without stopping the
                                        // loop.
                                        pathcomb = iPathMdl.GetPathByName(pathcomb.Name);
                                        pathcomb.Tool = tool1;

                                    }
                                    catch (Exception ex1)
                                    {
                                        System.Windows.Forms.MessageBox.Show("添加刀具到路径失败" + ex1.Message);
                                    }
                                }
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show("不能获取所有路径的刀具，请检查模型后重试");
                            }

                        }

                    }

                    System.Windows.Forms.MessageBox.Show("Done");
                    break;
            }
           
           


        }
        /// <summary>
        /// Assumes at least one toolpath and an already-initialized iPathMdl; with no paths the
        /// index 0 access throws.
        /// </summary>
        public void AddFlatToolToFirstPath()
        {
            object[] pathcombs = iPathMdl.EnumAllToolPath();

            IPathComb pathcomb = pathcombs[0] as IPathComb;

            ITool tool = this.GetToolByName("[平底]JD-2.00");

            pathcomb = iPathMdl.GetPathByName(pathcomb.Name);
            pathcomb.Tool = tool;
        }

        /// <summary>
        /// Attaches to a running instance by its registered name and, if that throws, starts one
        /// from its class ID; only then is the active document read.
        /// </summary>
        public void GetCurrentDoc()
        {
            if (iSmApp == null)
            {
                try
                {
                    iSmApp = Marshal.GetActiveObject("SurfMill.Application") as SurfMill9.ISurfMill;
                }
                catch
                {
                    iSmApp = (SurfMill9.ISurfMill)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("8AB3CC5D-E5E3-41E2-960D-C154D291E86A")));
                }
            }
            if (iSmApp == null)
            {
                System.Windows.Forms.MessageBox.Show("软件未打开，请先打开软件");
            }
            else
            {
                try
                {
                    iModelDoc = iSmApp.GetActiveDocument();
                }
                catch (Exception e)
                {
                    System.Windows.Forms.MessageBox.Show("获取当前文档失败，请先打开文档" + e.Message);
                }
            }
            if (iModelDoc == null)
            {
                System.Windows.Forms.MessageBox.Show("获取当前文档失败，请先打开文档");
                // Returning here leaves iPathMdl at whatever value it held before, so callers must
                // check iModelDoc first.
                return;
            }

            iPathMdl = iModelDoc.GetPathModel();
            // Sets a fixed machine model on each call, before the tree is refreshed.
            iPathMdl.SetMachineMdl("JDCarver600");
            iSmApp.UpdatePathTree();
        }
        /// <summary>
        /// 获得刀具表里的名字
        /// </summary>
        public string GetComboToolName(string[] ToolMess)
        {
            string comBoxToolName = null;
            // The three types build the same pattern, e.g. type "平底" with name "2.00" gives
            // "[平底]JD-2.00"; any other type returns null, which makes the caller's library lookup
            // fail.
            switch (ToolMess[0])
            {
                case "平底":
                    comBoxToolName = "[" + ToolMess[0] + "]" + "JD-" + ToolMess[1];
                    break;
                case "牛鼻":
                    comBoxToolName = "[" + ToolMess[0] + "]" + "JD-" + ToolMess[1];
                    break;
                case "球头":
                    comBoxToolName = "[" + ToolMess[0] + "]" + "JD-" + ToolMess[1];
                    break;
            }

            return comBoxToolName;
        }
        /// <summary>
        /// Creates the geometry through the CAM object manager, then adds it to the path model
        /// inside an undo step.
        /// </summary>
        public void CreateGeo()
        {
            ICamObjectMangr camObjectMangr = null;
            IGeometry iGeometry = null;
            camObjectMangr = iSmApp.GetCamObjectMangr();
            iGeometry = camObjectMangr.CreateGeometry("空的几何体");
            try
            {
                bool blnreturn;
                blnreturn = iPathMdl.BeginUndo("新建几何体");
                // AddGeometry runs only if the undo step opened, yet EndUndo in the finally block
                // runs in every case, including when BeginUndo itself throws.
                if (blnreturn)
                    blnreturn = iPathMdl.AddGeometry(iGeometry);

            }
            catch (ArgumentException exp)
            {
                System.Windows.Forms.MessageBox.Show("请检查是否存在同名几何体：" + exp.Message);
            }
            catch (Exception exp)
            {
                System.Windows.Forms.MessageBox.Show(exp.Message);
            }
            finally
            {
                iPathMdl.EndUndo();
            }



        }
        /// <summary>
        /// Returns one string array per toolpath with slots 0 type, 1 name, 2 out length, 3 holder
        /// and 4 the current output number; returns an empty array on cancel, and all-null entries
        /// when there are no paths.
        /// </summary>
        public object[] GetToolMessage()
        {
            object[] pathcombs = iPathMdl.EnumAllToolPath();

            object[] toolMessage = new object[pathcombs.Length];





            if (pathcombs.Length != 0)
            {
                string fileName = null;
                // Reopens the dialog after a file whose extension is not ".nc" in any letter case;
                // cancelling ends the method at once.
                while (true)
                {
                    OpenFileDialog dialog = new OpenFileDialog();
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        fileName = dialog.FileName;
                    }
                    else
                    {
                        return new object[0];
                    }
                    string FileExt = System.IO.Path.GetExtension(fileName);
                    FileExt = FileExt.ToLower();
                    if (fileName != null && FileExt == ".nc")
                    {
                        FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);//创建流
                        StreamReader sr = new StreamReader(fs, Encoding.Default);
                        string content = sr.ReadToEnd();
                        // All spaces are removed first, so the markers below are matched without
                        // spaces.
                        content = content.Replace(" ", "");

                        for (int i = 0; i < pathcombs.Length; i++)



                        {
                            string[] strsMessage = new string[5];

                            IPathComb pathcomb = pathcombs[i] as IPathComb;
                            ITool tool = pathcomb.Tool;

                            int id = tool.OutID;
                            strsMessage[4] = id.ToString();//刀具编号
                            // For output number 3 this searches "T3M06" and then the first "M03"
                            // after it; the block taken starts one character before the "T" and
                            // ends two characters before "M03".
                            string f1 = "T" + id.ToString() + "M06";//原切换刀字符串
                            string f2 = "M03";
                            int index1 = content.IndexOf(f1);//获取原切换刀字符串位置
                            if (index1 == -1)
                            {
                                System.Windows.Forms.MessageBox.Show("未找到第" + i + "路径所用刀具的相关信息，请检查nc文件，重新选择");
                                // Ends the per-path loop, and the break after it ends the dialog
                                // loop, so this and every later entry stays null.
                                break;
                            }
                            int index2 = content.IndexOf(f2, index1);
                            string strTemp = content.Substring(index1 - 1, index2 - index1 - 1);//截取原切换刀字符串

                            // Only CRLF line endings split the block; with other endings the lines
                            // stay joined and the marker checks see fewer matches.
                            string[] Messages = strTemp.Split(new string[] { "\r\n" }, StringSplitOptions.None);//分割原切换刀字符串得到文本数组

                            for (int j = 0; j < Messages.Length; j++)
                            {
                                if (Messages[j].Contains("(TOOLTYPE:"))
                                {
                                    // Removes the marker and then the last character, so
                                    // "(TOOLTYPE:平底)" becomes "平底"; a field with no marker line
                                    // stays null.
                                    strsMessage[0] = Messages[j].Replace("(TOOLTYPE:", "");
                                    strsMessage[0] = strsMessage[0].Remove(strsMessage[0].Length - 1);
                                }
                                else if (Messages[j].Contains("(TOOLNAME:"))
                                {
                                    strsMessage[1] = Messages[j].Replace("(TOOLNAME:", "");
                                    strsMessage[1] = strsMessage[1].Remove(strsMessage[1].Length - 1);
                                }
                                else if (Messages[j].Contains("(TOOLOUTLENGTH:"))
                                {
                                    strsMessage[2] = Messages[j].Replace("(TOOLOUTLENGTH:", "");
                                    strsMessage[2] = strsMessage[2].Remove(strsMessage[2].Length - 1);
                                }
                                else if (Messages[j].Contains("(HOLDER:"))
                                {
                                    strsMessage[3] = Messages[j].Replace("(HOLDER:", "");
                                    strsMessage[3] = strsMessage[3].Remove(strsMessage[3].Length - 1);
                                }
                            }
                            toolMessage[i] = strsMessage;
                        }

                        break;

                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("请选择正确的NC文件用于读取刀具信息");
                    }
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("没有发现任何一条路径，请先导入nc文件");
            }




            return toolMessage;

        }

        /// <summary>
        /// Returns null after a message when the library lookup throws; a non-throwing lookup's
        /// result is returned as is.
        /// </summary>
        private ITool GetToolByName(string Name)
        {
            try
            {
                IToolLib toollib = iSmApp.GetSysToolLib();
                ITool tool = toollib.GetToolByName(Name);
                return tool;
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("添加失败，请选择正确的刀具");
                return null;
            }


        }
        /// <summary>
        /// Same pattern as GetToolByName, against the holder library.
        /// </summary>
        private IHolder GetHolderByName(string Name)
        {
            try
            {
                IHolderLib holderlib = iSmApp.GetSysHolderLib();
                IHolder holder = holderlib.GetHolderByName(Name);
                return holder;
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("添加失败，请选择正确的刀柄");
                return null;
            }



        }



        /// <summary>
        /// Maps three type names to fixed integers and anything else to -1.
        /// </summary>
        public int ToolNameGetToolType(string ToolName)
        {
            int intToolType = -1;
            switch (ToolName)
            {
                case "平底":
                    intToolType = 0;
                    break;
                case "牛鼻":
                    intToolType = 2;
                    break;
                case "大头":
                    intToolType = 7;
                    break;
            }
            return intToolType;
        }


        /// <summary>
        /// The remaining interface callbacks have no behavior; page events other than the button
        /// press are ignored.
        /// </summary>
        public void OnSelectionboxListChanged(int Id, int Count)
        { }
        public void OnTextboxChanged(int Id, string TextString)
        { }
        public void AfterActivation()
        { }
        public void AfterClose()
        { }
        public void OnCheckboxCheck(int Id, bool Checked)
        { }
        public void OnComboboxSelectionChanged(int Id, int Item)
        { }
        public void OnRadioGroupSelectionChanged(int Id, int Item)
        { }
        public void OnNumberboxChanged(int Id, double Value)
        { }
        public void OnNavToNextSelection(int id, int endMode)
        { }
        public void OnDrawPreview()
        { }
        public void OnMouseNotify(int message, int flag, double x, double y, double z)
        { }
        public void OnPointSelectionBoxChanged(int Id)
        { }
        public void OnNavToNextPointSelection(int id)
        { }
        public void OnClose(int Reason)
        { }

    }
}
