// Stand-in for SurfMill's SurfMillOpen interop: not SurfMill, a curve factory that makes plain lines.
namespace SurfMillOpen
{
    public interface ISurfMillOpenFactory
    {
        ICurveCreate CreateEntCurveCreate();
    }

    public interface ICurveCreate
    {
        object CreateLine(double x1, double y1, double z1, double x2, double y2, double z2);
    }

    public interface ISurfMngr
    {
        void AddEntToModel(ref object ent);
    }

    public class CurveCreate : ISurfMillOpenFactory, ICurveCreate
    {
        public ICurveCreate CreateEntCurveCreate()
        {
            return this;
        }

        public object CreateLine(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            return new Line { Start = new[] { x1, y1, z1 }, End = new[] { x2, y2, z2 } };
        }
    }

    public class Line
    {
        public double[] Start;
        public double[] End;
    }
}
