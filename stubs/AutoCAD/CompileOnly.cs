// Stand-in for AutoCAD's .NET API: entity types that only uncalled code names; signatures only, ACIS work is not supported (Autodesk.AutoCAD.DatabaseServices).
using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum HatchObjectType
    {
        HatchObject = 0,
        GradientObject = 1
    }

    public enum HatchLoopTypes
    {
        Default = 0
    }

    public enum HatchPatternType
    {
        UserDefined = 0,
        PreDefined = 1,
        CustomDefined = 2
    }

    public enum GradientPatternType
    {
        PreDefinedGradient = 0,
        UserDefinedGradient = 1
    }

    public enum BooleanOperationType
    {
        BoolUnite = 0,
        BoolIntersect = 1,
        BoolSubtract = 2
    }

    public enum AttachmentPoint
    {
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9
    }

    public enum Poly3dType
    {
        SimplePoly = 0
    }

    public class MText : Entity
    {
        public Point3d Location { get; set; }
        public string Contents { get; set; }
        public double TextHeight { get; set; }
        public double Width { get; set; }
        public ObjectId TextStyleId { get; set; }
        public AttachmentPoint Attachment { get; set; }
    }

    public struct GradientColor
    {
        public GradientColor(Color color, float value)
        {
        }
    }

    public class Hatch : Entity
    {
        public HatchObjectType HatchObjectType { get; set; }
        public double PatternAngle { get; set; }
        public double PatternScale { get; set; }
        public bool Associative { get; set; }
        public double GradientAngle { get; set; }

        /// <summary>
        /// These Hatch methods have empty bodies and ignore their arguments, so no pattern, loop,
        /// gradient colours or gradient is set. AutoCAD applies each one to the hatch.
        /// </summary>
        public void SetHatchPattern(HatchPatternType patType, string patName)
        {
        }

        public void InsertLoopAt(int loopIndex, HatchLoopTypes loopType, ObjectIdCollection dbObjIds)
        {
        }

        public void SetGradientColors(GradientColor[] value)
        {
        }

        public void SetGradient(GradientPatternType gradientType, string gradientName)
        {
        }
    }

    public class Region : Entity
    {
        /// <summary>
        /// Throws here, where AutoCAD builds regions from the closed loops of the given curves.
        /// </summary>
        public static DBObjectCollection CreateFromCurves(DBObjectCollection curveSegments)
        {
            throw new NotSupportedException();
        }

        public void BooleanOperation(BooleanOperationType operation, Region otherRegion)
        {
            throw new NotSupportedException();
        }
    }

    public class Solid3d : Entity
    {
        /// <summary>
        /// Every Solid3d method here throws NotSupportedException, while AutoCAD builds or combines
        /// the solid.
        /// </summary>
        public void CreateBox(double xLen, double yLen, double zLen)
        {
            throw new NotSupportedException();
        }

        public void CreateFrustum(double height, double xRadius, double yRadius, double topXRadius)
        {
            throw new NotSupportedException();
        }

        public void CreateSphere(double radius)
        {
            throw new NotSupportedException();
        }

        public void CreateTorus(double majorRadius, double minorRadius)
        {
            throw new NotSupportedException();
        }

        public void CreateWedge(double xLen, double yLen, double zLen)
        {
            throw new NotSupportedException();
        }

        public void Extrude(Region region, double height, double taperAngle)
        {
            throw new NotSupportedException();
        }

        public void ExtrudeAlongPath(Region region, Curve path, double taperAngle)
        {
            throw new NotSupportedException();
        }

        public void Revolve(Region region, Point3d axisPoint, Vector3d axisDir, double angleOfRevolution)
        {
            throw new NotSupportedException();
        }

        public void BooleanOperation(BooleanOperationType operation, Solid3d solid)
        {
            throw new NotSupportedException();
        }
    }

    public class Spline : Curve
    {
        /// <summary>
        /// The constructors of Spline, Ellipse and Polyline3d ignore their arguments here, while
        /// AutoCAD builds the curve from them.
        /// </summary>
        public Spline(Point3dCollection fitPoints, int order, double fitTolerance)
        {
        }
    }

    public class Ellipse : Curve
    {
        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
        {
        }
    }

    public class Polyline3d : Curve
    {
        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed)
        {
        }
    }

    public class Leader : Curve
    {
        public bool IsSplined { get; set; }

        /// <summary>
        /// AppendVertex and SetVertexAt do nothing here. AutoCAD adds or moves a leader vertex.
        /// </summary>
        public void AppendVertex(Point3d vertex)
        {
        }

        public void SetVertexAt(int index, Point3d point)
        {
        }
    }

    public class FeatureControlFrame : Entity
    {
        public FeatureControlFrame(string text, Point3d location, Vector3d normal, Vector3d direction)
        {
        }
    }

    public abstract class Dimension : Entity
    {
    }

    public class RotatedDimension : Dimension
    {
        /// <summary>
        /// The dimension constructors here ignore every argument, unlike AutoCAD, which sets the
        /// points, text and style from them.
        /// </summary>
        public RotatedDimension(double rotation, Point3d line1Point, Point3d line2Point, Point3d dimensionLinePoint, string dimensionText, ObjectId dimensionStyle)
        {
        }
    }

    public class AlignedDimension : Dimension
    {
        public AlignedDimension(Point3d line1Point, Point3d line2Point, Point3d dimensionLinePoint, string dimensionText, ObjectId dimensionStyle)
        {
        }
    }

    public class RadialDimension : Dimension
    {
        public RadialDimension(Point3d center, Point3d chordPoint, double leaderLength, string dimensionText, ObjectId dimensionStyle)
        {
        }
    }

    public class DiametricDimension : Dimension
    {
        public DiametricDimension(Point3d chordPoint, Point3d farChordPoint, double leaderLength, string dimensionText, ObjectId dimensionStyle)
        {
        }
    }

    public class LineAngularDimension2 : Dimension
    {
        public LineAngularDimension2(Point3d line1Start, Point3d line1End, Point3d line2Start, Point3d line2End, Point3d arcPoint, string dimensionText, ObjectId dimensionStyle)
        {
        }
    }

    public class Point3AngularDimension : Dimension
    {
        public Point3AngularDimension(Point3d centerPoint, Point3d xLine1Point, Point3d xLine2Point, Point3d arcPoint, string dimensionText, ObjectId dimensionStyle)
        {
        }
    }

    public class ArcDimension : Dimension
    {
        public ArcDimension(Point3d centerPoint, Point3d xLine1Point, Point3d xLine2Point, Point3d arcPoint, string dimensionText, ObjectId dimensionStyle)
        {
        }
    }

    public class OrdinateDimension : Dimension
    {
        public OrdinateDimension(bool useXAxis, Point3d definingPoint, Point3d leaderEndPoint, string dimText, ObjectId dimStyle)
        {
        }
    }
}
