/*
 * Looks up a text style by name in the working database's text style table, creates it when it is
 * missing, and returns the style's ObjectId either way. Two methods use fixed style names with the
 * txt.shx font and the Hztxt.shx big font. Two overloads take the name and font files from the
 * caller and lock the active document first. Each method opens its own transaction and commits
 * only when it has added a record, and an existing style is returned as it is, whatever fonts were
 * requested.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Internal;

namespace TortaFen.CADEntity
{
    public class CADTextStyle
    {
        /// <summary>
        /// 获取或新建样式
        /// </summary>
        /// <returns>文字样式Id</returns>
        public static ObjectId TextStyleId()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                //文字样式表
                TextStyleTable table = trans.GetObject(db.TextStyleTableId, OpenMode.ForWrite) as TextStyleTable;
                // Fixed style name. A drawing that already has a style of this name keeps its own
                // fonts, because they are not reset here.
                string txt_sty = "HjGXZJ";//方里文字样式

                ObjectId textstyleid;
                //如果文字样式表不存在该样式名
                if (!table.Has(txt_sty))
                {
                    //创建文字样式表记录
                    TextStyleTableRecord record = new TextStyleTableRecord();
                    record.Name = txt_sty;
                    record.FileName = "txt.shx"; //字体
                    record.BigFontFileName = "Hztxt.shx"; //大字体

                    // A width factor of 1 gives unstretched characters.
                    record.XScale = 1.0;
                    textstyleid = table.Add(record);
                    trans.AddNewlyCreatedDBObject(record, true);
                    // Commit is called only on the creation path. When the style already exists
                    // nothing was changed, so disposing the transaction without a commit leaves
                    // the table as it was.
                    trans.Commit();
                }
                else
                {
                    // Indexing the table by name returns the id of the existing record.
                    textstyleid = table[txt_sty];
                }
                return textstyleid;
            }
        }

        /// <summary>
        /// 创建一个文字样式对象
        /// </summary>
        /// <param name="TextStyleName">文字名称</param>
        /// <param name="TextFileName">文字文件</param>
        /// <returns>文字样式Id</returns>
        public static ObjectId CreateTextStyle(String TextStyleName, String TextFileName)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            // Unlike the fixed-name methods, this overload locks the active document before the
            // table is opened for write.
            using (DocumentLock mydoclock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    //文字样式表
                    TextStyleTable table = trans.GetObject(db.TextStyleTableId, OpenMode.ForWrite) as TextStyleTable;
                    string txt_sty = TextStyleName;

                    //首先先判断文字样式表是否存在该文字样式
                    ObjectId textstyleid;
                    //如果文字样式表不存在该样式名
                    if (!table.Has(txt_sty))
                    {
                        //创建文字样式表记录
                        TextStyleTableRecord record = new TextStyleTableRecord();
                        record.Name = txt_sty;
                        // Only the main font is set and no big font is assigned. TextFileName has
                        // no effect when a style of this name already exists.
                        record.FileName = TextFileName; //字体

                        record.XScale = 1.0;
                        textstyleid = table.Add(record);
                        trans.AddNewlyCreatedDBObject(record, true);
                        trans.Commit();
                    }
                    else
                    {
                        textstyleid = table[txt_sty];
                    }
                    return textstyleid;
                }
            }
        }
        /// <summary>
        /// 创建一个文字样式对象
        /// </summary>
        /// <param name="TextStyleName">文字名称</param>
        /// <param name="TextFileName">文字文件</param>
        /// <param name="TextBigFontFileName">文字大字体</param>
        /// <returns>文字样式Id</returns>
        public static ObjectId CreateTextStyle(String TextStyleName, String TextFileName, String TextBigFontFileName)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            using (DocumentLock mydoclock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    //文字样式表
                    TextStyleTable table = trans.GetObject(db.TextStyleTableId, OpenMode.ForWrite) as TextStyleTable;
                    string txt_sty = TextStyleName;

                    //首先先判断文字样式表是否存在该文字样式
                    ObjectId textstyleid;
                    //如果文字样式表不存在该样式名
                    if (!table.Has(txt_sty))
                    {
                        //创建文字样式表记录
                        TextStyleTableRecord record = new TextStyleTableRecord();
                        record.Name = txt_sty;

                        // A big font is set only for SHX fonts, and the test ignores case. For
                        // example, "TXT.shx" gets TextBigFontFileName while "simsun.ttf" gets
                        // none. A null TextFileName throws here.
                        if (TextFileName.ToUpper().Contains("SHX"))
                        {
                            record.FileName = TextFileName; //字体
                            record.BigFontFileName = TextBigFontFileName;//大字体
                        }
                        else
                        {
                            record.FileName = TextFileName;
                        }
                        record.XScale = 1.0;
                        textstyleid = table.Add(record);
                        trans.AddNewlyCreatedDBObject(record, true);
                        trans.Commit();
                    }
                    else
                    {
                        // An existing style is returned untouched, so neither font argument
                        // changes it.
                        textstyleid = table[txt_sty];
                    }
                    return textstyleid;
                }
            }
        }
        /// <summary>
        /// 获取或新建管线文字样式
        /// </summary>
        /// <returns>文字样式Id</returns>
        public static ObjectId GxTextStyleId()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                //文字样式表
                TextStyleTable table = trans.GetObject(db.TextStyleTableId, OpenMode.ForWrite) as TextStyleTable;
                // Works like TextStyleId but for this second style name. The two styles are
                // separate records created with the same fonts.
                string txt_sty = "GxZt";//方里文字样式

                ObjectId textstyleid;
                //如果文字样式表不存在该样式名
                if (!table.Has(txt_sty))
                {
                    //创建文字样式表记录
                    TextStyleTableRecord record = new TextStyleTableRecord();
                    record.Name = txt_sty;
                    record.FileName = "txt.shx"; //字体
                    record.BigFontFileName = "Hztxt.shx"; //大字体

                    record.XScale = 1.0;
                    textstyleid = table.Add(record);
                    trans.AddNewlyCreatedDBObject(record, true);
                    trans.Commit();
                }
                else
                {
                    textstyleid = table[txt_sty];
                }
                return textstyleid;
            }
        }
    }
}
