/*
 * Tests the Com library without a drawing or a data file. It covers pipe entities round-tripped
 * through JSON and the symmetric cipher, and the type, layers, colour and block name derived from
 * a point number and attributes. It also covers lenient string-to-number conversions and the
 * registration check. Values such as Height, Width, LayerColor and BlockName are never set; they
 * are asserted as derived from the other properties given to the entity.
 */
using System;
using Com;
using Com.Configure;
using Com.Entity.Pipe;
using Com.ExpandMethod;
using Com.Function;
using Xunit;

namespace TortaFen.Tests
{
    /// <summary>
    /// Com库：扩展记录格式、配置、字符串转换与注册验证
    /// </summary>
    public class ComTests
    {
        [Fact]
        public void PipeEntitiesSurviveJsonAndEncryption()
        {
            SymmetricMethod sm = new SymmetricMethod();
            EntPipePoint point = new EntPipePoint { Id = 7, ExpNum = "JS1001", Subsid = "阀门", X = 3000.125, Y = 500.5, WellNeck = 3, SurveyDate = new DateTime(2020, 5, 6), ObjectId = new object() };
            string strCipher = sm.Encrypto(JsonClass.ObjectToJSON(point));
            // The cipher text must not reveal the point number, so the value is not merely passed
            // through.
            Assert.DoesNotContain("JS1001", strCipher);
            EntPipePoint pointBack = JsonClass.JsonToObject<EntPipePoint>(sm.Decrypto(strCipher));
            Assert.Equal(7, pointBack.Id);
            Assert.Equal("阀门", pointBack.Subsid);
            Assert.Equal(3000.125, pointBack.X);
            Assert.Equal(3, pointBack.WellNeck);
            // Z was never set and stays null rather than becoming 0.
            Assert.Null(pointBack.Z);
            Assert.Equal(new DateTime(2020, 5, 6), pointBack.SurveyDate);
            // ObjectId is given a value before serialising but comes back null, so the round trip
            // does not carry it.
            Assert.Null(pointBack.ObjectId);
            // An unset Remark reads back as an empty string, not null.
            Assert.Equal("", pointBack.Remark);

            EntPipePline pline = new EntPipePline { Id = 9, BenExpNum = "YS1001", EndExpNum = "YS1002", D_S = "800X600", BenDepth = 1.25, LinetypeName = "虚线" };
            EntPipePline plineBack = JsonClass.JsonToObject<EntPipePline>(sm.Decrypto(sm.Encrypto(JsonClass.ObjectToJSON(pline))));
            Assert.Equal("YS1002", plineBack.EndExpNum);
            Assert.Equal(1.25, plineBack.BenDepth);
            Assert.Equal("虚线", plineBack.LinetypeName);
            // Height comes from the part of D_S after X: 600 gives 0.6, compared to six decimal
            // places.
            Assert.Equal(0.6, plineBack.Height, 6);
        }

        [Fact]
        public void PointNumberGivesTypeColourLayersAndBlock()
        {
            // The lowercase number is accepted.
            ScPipeTypeColour pipeType = SystemConfigure.GetPipeTypeColour("js3025");
            Assert.Equal("给水", pipeType.PipeMinTypeName);
            Assert.Equal("3", SystemConfigure.GetGroupNum("JS3025"));
            // An unknown prefix gives null for the type record but an empty string for the type
            // name.
            Assert.Null(SystemConfigure.GetPipeTypeColour("QQ12"));
            Assert.Equal("", SystemConfigure.GetPipeMinTypeName("QQ12"));

            EntPipePoint point = new EntPipePoint { ExpNum = "JS3025", Subsid = "阀门" };
            Assert.Equal("JSPoint", point.PointLayerName);
            Assert.Equal("JS" + ComApplication.TextLayerNameSuffix, point.TextLayerName);
            // For this type, colour index 4 pairs with RGB 0,255,255.
            Assert.Equal(4, point.LayerColor);
            Assert.Equal(new byte[] { 0, 255, 255 }, point.LayerRGBColor);
            // The block name follows Subsid (阀门 gives FM, and 检修井 on a WS point gives PYJ) and
            // follows Feature when no Subsid is set (三通 gives TCD).
            Assert.Equal("FM", point.BlockName);
            Assert.Equal("PYJ", new EntPipePoint { ExpNum = "WS1", Subsid = "检修井" }.BlockName);
            Assert.Equal("TCD", new EntPipePoint { ExpNum = "DL1", Feature = "三通" }.BlockName);

            EntPipePline pline = new EntPipePline { BenExpNum = "WS1001", Material = "砼", D_S = "600" };
            Assert.Equal("WS" + ComApplication.PlineLayerNameSuffix, pline.PlineLayerName);
            Assert.Equal("WS" + ComApplication.NoteLayerNameSuffix, pline.NoteLayerName);
            // The note joins the material and Φ plus the diameter with a space, and Width turns
            // 600 into 0.6.
            Assert.Equal("砼 Φ600", pline.NoteTextString);
            Assert.Equal(0.6, pline.Width, 6);
        }

        [Fact]
        public void StringConversionsOfEmptyAndBadText()
        {
            Assert.Equal(0, "".ToDouble());
            // Text that does not parse as a whole, such as 1,2x, yields 0 rather than a partial
            // number.
            Assert.Equal(0, "1,2x".ToDouble());
            Assert.Null("".ToDoubleNull());
            Assert.Null("abc".ToIntNull());
            Assert.Equal(0, "".ToInt());
            // A decimal string yields 0 from ToLong instead of being rounded or truncated.
            Assert.Equal(0, StringExpand.ToLong("1.5"));
            Assert.False(StringExpand.IsNumber(""));
            // A dimension string containing X is not a number.
            Assert.False(StringExpand.IsNumber("800X600"));
            Assert.Equal(12.5, "12.5".ToDoubleNull());
            // StringNum counts separators: a,b,,c holds three commas, the one around the empty
            // field included.
            Assert.Equal(3, Calculation.StringNum(",", "a,b,,c"));
        }

        [Fact]
        public void RegistrationIsNotValidHere()
        {
            // Registration does not validate in the test process.
            Assert.False(SoftwareRegister.RegisValidate());
        }
    }
}
