/*
 * Creates layers, text styles, text, a linetype and the control-point blocks through the CADEntity
 * helpers on a fresh drawing, then opens the created records read-only to check what was stored.
 * Open starts one transaction per read, and the returned object is used after that transaction has
 * been disposed, so the tests only read properties from it. Each test calls StandIn.NewDrawing
 * first, so record counts start from a known drawing.
 */
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using TortaFen.CADEntity;
using TortaFen.CADEntity.CADBlock.CreateBlock;
using Xunit;

namespace TortaFen.Tests
{
    /// <summary>
    /// 图形数据库：图层、文字样式、线型与控制点图块
    /// </summary>
    public class CADEntityTests
    {
        private static T Open<T>(ObjectId id) where T : DBObject
        {
            using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                return (T)tr.GetObject(id, OpenMode.ForRead);
            }
        }

        [Fact]
        public void LayerIsMadeOnceAndFoundAgain()
        {
            StandIn.NewDrawing();
            Database db = HostApplicationServices.WorkingDatabase;
            ObjectId layerId = CADLayer.CreateLayer("JS_L", 3);
            // Names are matched without regard to case, so this call returns the existing layer,
            // and its colour 3 is not replaced by 5.
            Assert.Equal(layerId, CADLayer.CreateLayer("js_l", 5));
            // The RGB overload likewise finds the existing layer and leaves its colour alone.
            Assert.Equal(layerId, CADLayer.CreateLayer("JS_L", new byte[] { 1, 2, 3 }));
            Assert.Equal(3, Open<LayerTableRecord>(layerId).EntityColor.ColorIndex);
            // There are two records, JS_L and the one the new drawing already holds, so neither
            // repeated call added a layer.
            Assert.Equal(2, Open<LayerTable>(db.LayerTableId).Cast<ObjectId>().Count());
        }

        [Fact]
        public void TextStyleAndLinetypeAreMade()
        {
            StandIn.NewDrawing();
            Database db = HostApplicationServices.WorkingDatabase;
            ObjectId styleId = CADTextStyle.CreateTextStyle("GxZj", "txt.shx", "hztxt.shx");
            // The lookup ignores case and keeps the first fonts, so the big font file is still
            // hztxt.shx afterwards.
            Assert.Equal(styleId, CADTextStyle.CreateTextStyle("GXZJ", "simsun.ttf"));
            TextStyleTableRecord style = Open<TextStyleTableRecord>(styleId);
            Assert.Equal("hztxt.shx", style.BigFontFileName);
            // Text and multiline text made with the style id both carry that id as their style.
            Assert.Equal(styleId, Open<DBText>(CADEntity.CADEntity.ValnoniaCreateText(Point3d.Origin, "JS1", styleId, 0.5, 0, 0)).TextStyleId);
            Assert.Equal(styleId, Open<MText>(CADEntity.CADEntity.ValnoniaCreateMText(Point3d.Origin, "JS1", styleId, AttachmentPoint.MiddleCenter, 0.5, 10)).TextStyleId);

            ObjectId drainId = CADLineTypeTable.CreateDrainLineType();
            // A second call returns the linetype that was already made.
            Assert.Equal(drainId, CADLineTypeTable.CreateDrainLineType());
            LinetypeTableRecord drain = Open<LinetypeTableRecord>(drainId);
            Assert.Equal("排水流向", drain.AsciiDescription);
            Assert.Equal(3, drain.NumDashes);
            // Making the linetype also leaves a text style named LinePsTypeFont in the drawing.
            Assert.True(Open<TextStyleTable>(db.TextStyleTableId).Has("LinePsTypeFont"));
        }

        [Fact]
        public void ControlPointBlocksAreDefinedOnce()
        {
            StandIn.NewDrawing();
            CreateBlockControlPoint.TrianglePt();
            CreateBlockControlPoint.STrianglePt();
            CreateBlockControlPoint.WirewayPt();
            CreateBlockControlPoint.MappingPt();
            CreateBlockControlPoint.NMappingPt();
            CreateBlockControlPoint.GPSPt();
            CreateBlockControlPoint.LevelPt();
            // Repeating TrianglePt checks that existing block definitions are reused rather than
            // added twice.
            CreateBlockControlPoint.TrianglePt();
            BlockTable bt = Open<BlockTable>(HostApplicationServices.WorkingDatabase.BlockTableId);
            // Seven calls define eleven names, so several of the calls each add more than one
            // block.
            string[] names = { "SJXyes", "SJXno", "SJXyesS", "SJXnoS", "DXDyes", "DXDno", "TGDyes", "TGDno", "NoTGD", "GPS", "SZD" };
            // The two extra records were present before any block was made, so a duplicate from
            // the second TrianglePt would raise the count.
            Assert.Equal(names.Length + 2, bt.Cast<ObjectId>().Count());
            Assert.All(names, n => Assert.NotEmpty(Open<BlockTableRecord>(bt[n]).Cast<ObjectId>()));
            ObjectId[] triangle = Open<BlockTableRecord>(bt["SJXyes"]).Cast<ObjectId>().ToArray();
            // Only two entity kinds are counted: nine lines and one point are required, whatever
            // else the block holds.
            Assert.Equal(9, triangle.Count(id => Open<Entity>(id) is Line));
            Assert.Equal(1, triangle.Count(id => Open<Entity>(id) is DBPoint));
        }
    }
}
