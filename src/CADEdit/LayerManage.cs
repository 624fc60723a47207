/*
 * Freezes and thaws layers in the active AutoCAD drawing, choosing layers by a case-insensitive
 * prefix of their names. The prefix comes either from the layer of picked objects or from typed
 * text. LayerWork shows one point prompt with six keywords and passes the chosen one to a static
 * handler; each handler can also be called on its own. Each handler locks the active document,
 * prompts, and then changes LayerTableRecord.IsFrozen inside one transaction on the working
 * database. The two show handlers freeze every other layer before thawing matches; the add and
 * thaw-all handlers only thaw and then queue a REGEN.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace TortaFen.CADEdit
{
	public class LayerManage
	{
        /// <summary>
        /// Command entry: asks for either a point or one of six keywords and runs the matching
        /// handler. A picked point returns OK status, matches neither test and ends with no change.
        /// Any exception from the prompt or a handler is caught and dropped here, so failures end
        /// silently.
        /// </summary>
        public void LayerWork()
        {
            try
            {
                Editor ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;
                PromptPointOptions ppo = new PromptPointOptions("\n图层操作：[冻结：图选(G)、手输(F)][显示：图选(S)、手输(R)、增加(A)][全部解冻(T)]<默认S>");
                // Each keyword uses the same letter for its global, local and display name, and is
                // visible and enabled. The letters must equal the case labels below, since the
                // switch compares StringResult to them exactly.
                ppo.Keywords.Add("G", "G", "G", false, true);
                ppo.Keywords.Add("F", "F", "F", false, true);
                ppo.Keywords.Add("S", "S", "S", false, true);
                ppo.Keywords.Add("R", "R", "R", false, true);
                ppo.Keywords.Add("A", "A", "A", false, true);
                ppo.Keywords.Add("T", "T", "T", false, true);

                // S is the default keyword, which the prompt text also shows in angle brackets.
                ppo.Keywords.Default = "S";
                PromptPointResult ppr = ed.GetPoint(ppo);
                // Cancelling returns before any handler runs, so no lock or transaction is opened.
                if (ppr.Status == PromptStatus.Cancel) return;
                if (ppr.Status == PromptStatus.Keyword)
                {
                    Database db = HostApplicationServices.WorkingDatabase;
                    // A string that matches no label falls through the switch without effect.
                    switch (ppr.StringResult)
                    {
                        case "G":
                            Layer_G();
                            break;
                        case "F":
                            Layer_F();
                            break;
                        case "S":
                            Layer_S();
                            break;
                        case "R":
                            Layer_R();
                            break;
                        case "A":
                            Layer_A();
                            break;
                        case "T":
                            Layer_T();
                            break;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// 冻结:根据选择对象的图层,冻结同类图层
        /// </summary>
        public static void Layer_G()
        {
            Editor ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;
            // The lock is held across the prompt and the transaction so the layer table can be
            // written from outside a command context. It is released when the using block ends,
            // including on the early return below.
            using (AcadApp.DocumentManager.MdiActiveDocument.LockDocument())
            {
                PromptSelectionOptions pso = new PromptSelectionOptions();
                pso.MessageForAdding = "\n请选择对象";
                PromptSelectionResult psr = ed.GetSelection(pso);
                // An incomplete selection returns before a transaction starts, leaving every layer
                // unchanged.
                if (psr.Status != PromptStatus.OK) return;
                SelectionSet selSet = psr.Value;
                ObjectId[] idArray = selSet.GetObjectIds();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in idArray)
                    {
                        Entity ent = trans.GetObject(id, OpenMode.ForRead) as Entity;
                        LayerTable lt = trans.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                        // The prefix is the full name of the entity's own layer, so that layer
                        // matches itself and is frozen unless it is current.
                        LayerTableRecord ltrOld = trans.GetObject(ent.LayerId, OpenMode.ForRead) as LayerTableRecord;
                        string nameOld = ltrOld.Name;

                        foreach (ObjectId ids in lt)
                        {
                            LayerTableRecord ltr = (LayerTableRecord)trans.GetObject(ids, OpenMode.ForWrite);
                            string name = ltr.Name;
                            LayerTableRecord current = (LayerTableRecord)trans.GetObject(db.Clayer, OpenMode.ForRead);
                            // AutoCAD does not allow the current layer to be frozen, so it is
                            // compared by name and skipped.
                            if (ltr.Name != current.Name)
                            {
                                // The length check keeps Substring from throwing when a name is
                                // shorter than the prefix. Example: for an entity on WALL, layers
                                // WALL and wall-2 are frozen because both sides are upper-cased,
                                // while WAL is left alone.
                                if (name.Length >= nameOld.Length)
                                {
                                    if (name.Substring(0, nameOld.Length).ToUpper().Equals(nameOld.ToUpper()))
                                    {
                                        ltr.IsFrozen = true;
                                    }
                                }
                            }
                        }
                    }
                    // All freezes from every selected entity are written together by this single
                    // commit.
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// 冻结:手工冻结带有固定图层前缀的图层
        /// </summary>
        public static void Layer_F()
        {
            Editor ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;
            using (AcadApp.DocumentManager.MdiActiveDocument.LockDocument())
            {
                string strSearch = "";
                try
                {
                    PromptStringOptions pso = new PromptStringOptions("\n请输入要冻结的图层名前缀");
                    PromptResult res = ed.GetString(pso);
                    if (res.Status == PromptStatus.Cancel) return;
                    // strSearch stays empty unless the prompt returns OK or None. With an empty
                    // prefix every name matches, because Substring(0, 0) is empty, so every layer
                    // except the current one is frozen.
                    if (res.Status == PromptStatus.OK || res.Status == PromptStatus.None)
                    {
                        strSearch = res.StringResult;
                    }
                    // The transaction is disposed after the commit, and also when an exception is
                    // thrown before it, which then rolls back.
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                        foreach (ObjectId ids in lt)
                        {
                            LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(ids, OpenMode.ForWrite);
                            string name = ltr.Name;
                            LayerTableRecord current = (LayerTableRecord)tr.GetObject(db.Clayer, OpenMode.ForRead);
                            // Same rule as in Layer_G: skip the current layer, then test for a
                            // case-insensitive prefix behind a length guard.
                            if (ltr.Name != current.Name)
                            {
                                if (name.Length >= strSearch.Length)
                                {
                                    if (name.Substring(0, strSearch.Length).ToUpper().Equals(strSearch.ToUpper()))
                                    {
                                        ltr.IsFrozen = true;
                                    }
                                }
                            }
                        }
                        tr.Commit();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// 显示:根据选择对象的图层,显示同类图层
        /// </summary>
        public static void Layer_S()
        {
            Editor ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;
            using (AcadApp.DocumentManager.MdiActiveDocument.LockDocument())
            {
                string nameOld = "";
                try
                {
                    PromptSelectionOptions pso = new PromptSelectionOptions();
                    pso.MessageForAdding = "\n请选择对象";
                    PromptSelectionResult psr = ed.GetSelection(pso);
                    SelectionSet selSet = psr.Value;
                    ObjectId[] idArray = selSet.GetObjectIds();
                    // Both passes run in one transaction. Every layer except the current one is
                    // frozen first, then each selected entity's layer family is thawed. After the
                    // commit only those families and the current layer remain unfrozen.
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        LayerTable lts = trans.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                        foreach (ObjectId ids in lts)
                        {
                            LayerTableRecord ltrs = (LayerTableRecord)trans.GetObject(ids, OpenMode.ForWrite);

                            LayerTableRecord current = (LayerTableRecord)trans.GetObject(db.Clayer, OpenMode.ForRead);
                            if (ltrs.Name != current.Name)
                            {
                                ltrs.IsFrozen = true;
                            }
                        }

                        // For each selected entity, nameOld becomes that entity's layer name and
                        // every layer starting with it is thawed. Example: with objects picked on
                        // A-DOOR, layers A-DOOR and A-DOOR-TAG end thawed while A-WALL stays
                        // frozen. Picking objects from two layers keeps both families.
                        foreach (ObjectId ids in idArray)
                        {
                            Entity ent = trans.GetObject(ids, OpenMode.ForRead) as Entity;

                            LayerTableRecord ltrOld = trans.GetObject(ent.LayerId, OpenMode.ForRead) as LayerTableRecord;
                            nameOld = ltrOld.Name;
                            foreach (ObjectId id in lts)
                            {
                                LayerTableRecord ltr = (LayerTableRecord)trans.GetObject(id, OpenMode.ForWrite);
                                string name = ltr.Name;

                                if (name.Length >= nameOld.Length)
                                {
                                    if (name.Substring(0, nameOld.Length).ToUpper().Equals(nameOld.ToUpper()))
                                    {
                                        if (ltr.IsFrozen == true)
                                        {
                                            ltr.IsFrozen = false;
                                        }
                                    }
                                }
                            }
                        }
                        // Only the final state reaches the drawing; freezing the selected families
                        // in the first pass never takes effect on its own.
                        trans.Commit();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// 显示:手工显示带有固定图层前缀的图层
        /// </summary>
        public static void Layer_R()
        {
            Editor ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;
            using (AcadApp.DocumentManager.MdiActiveDocument.LockDocument())
            {
                string strSearch = "";
                try
                {
                    PromptStringOptions pso = new PromptStringOptions("\n请输入要显示的图层名前缀");
                    PromptResult res = ed.GetString(pso);
                    if (res.Status == PromptStatus.Cancel) return;
                    if (res.Status == PromptStatus.OK || res.Status == PromptStatus.None)
                    {
                        strSearch = res.StringResult;
                    }
                    // Same two-pass scheme as Layer_S, but the prefix is the typed text. With an
                    // empty prefix the second pass matches every name, so no layer ends frozen.
                    Transaction tr = db.TransactionManager.StartTransaction();
                    LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                    foreach (ObjectId ids in lt)
                    {
                        LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(ids, OpenMode.ForWrite);

                        LayerTableRecord current = (LayerTableRecord)tr.GetObject(db.Clayer, OpenMode.ForRead);
                        if (ltr.Name != current.Name)
                        {
                            ltr.IsFrozen = true;
                        }
                    }

                    // This pass needs no current-layer check because it only clears IsFrozen.
                    foreach (ObjectId ids in lt)
                    {
                        LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(ids, OpenMode.ForWrite);
                        string name = ltr.Name;
                        if (name.Length >= strSearch.Length)
                        {
                            if (name.Substring(0, strSearch.Length).ToUpper().Equals(strSearch.ToUpper()))
                            {
                                if (ltr.IsFrozen == true)
                                {
                                    ltr.IsFrozen = false;
                                }
                            }
                        }
                    }
                    // Both passes are applied at this commit.
                    tr.Commit();
                    tr.Dispose();
                }
                catch { }
            }
        }

        /// <summary>
        /// 显示:增加显示带有固定前缀图层名的已冻结图层
        /// </summary>
        public static void Layer_A()
        {
            Editor ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;
            using (AcadApp.DocumentManager.MdiActiveDocument.LockDocument())
            {
                string strSearch = "";
                try
                {
                    PromptStringOptions pso = new PromptStringOptions("\n请输入要解冻的图层名前缀");
                    PromptResult res = ed.GetString(pso);
                    if (res.Status == PromptStatus.Cancel) return;
                    if (res.Status == PromptStatus.OK || res.Status == PromptStatus.None)
                    {
                        strSearch = res.StringResult;
                    }
                    Transaction tr = db.TransactionManager.StartTransaction();
                    LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                    // Unlike Layer_R, nothing is frozen first. Layers whose names start with the
                    // typed prefix are thawed and every other layer keeps its state, which adds
                    // that family to what is already shown. An empty prefix thaws every layer.
                    foreach (ObjectId ids in lt)
                    {
                        LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(ids, OpenMode.ForWrite);
                        string name = ltr.Name;
                        if (name.Length >= strSearch.Length)
                        {
                            if (name.Substring(0, strSearch.Length).ToUpper().Equals(strSearch.ToUpper()))
                            {
                                if (ltr.IsFrozen == true)
                                {
                                    ltr.IsFrozen = false;

                                }
                            }
                        }
                    }

                    tr.Commit();
                    tr.Dispose();
                    // REGEN plus a carriage return is queued to the command line and runs after
                    // the current command returns, so geometry on thawed layers is redrawn. The
                    // flags activate the document, do not wrap up an inactive one and do not echo
                    // the command.
                    AcadApp.DocumentManager.MdiActiveDocument.SendStringToExecute("REGEN" + "\r", true, false, false);
                }
                catch { }
            }
        }

        /// <summary>
        /// 显示：解冻所有图层
        /// </summary>
        public static void Layer_T()
        {
            Editor ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;
            using (AcadApp.DocumentManager.MdiActiveDocument.LockDocument())
            {
                try
                {
                    // Thaws every frozen layer with no prompt and no name test, then queues the
                    // same REGEN as Layer_A.
                    Transaction tr = db.TransactionManager.StartTransaction();
                    LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                    foreach (ObjectId ids in lt)
                    {
                        LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(ids, OpenMode.ForWrite);

                        // Only frozen layers have the flag cleared; the rest are opened for write
                        // but left as they are.
                        if (ltr.IsFrozen == true)
                        {
                            ltr.IsFrozen = false;

                        }
                    }

                    tr.Commit();
                    tr.Dispose();
                    AcadApp.DocumentManager.MdiActiveDocument.SendStringToExecute("REGEN" + "\r", true, false, false);
                }
                catch { }
            }
        }


    }
}
