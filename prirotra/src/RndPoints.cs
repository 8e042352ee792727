/*
 * Draws random 2D and 3D integer points whose axes each fall between a stored minimum point and
 * maximum point, building on the RndAttribute base for Min, Max, Type, Args and Owner. Each axis
 * is drawn separately, from Owner.Random when Type is Random and from Owner.Flux with Args
 * otherwise. The limit overloads cap each upper bound before drawing.
 */
using System;
using System.Linq;
using prirotra.Tools;

namespace prirotra
{
    public class RndPoint2 : RndAttribute<Point2>
    {
        public RndPoint2(Point2 min, Point2 max) : base(min, max) { }
        public RndPoint2(Point2 min, Point2 max, float fluxFactor, bool invert = false) : base(min, max, fluxFactor, invert) { }

        /// <summary>
        /// Arguments come in min/max pairs per axis and are regrouped into a min point and a max
        /// point, so RndPoint2(0, 10, 5, 8) gives Min (0, 5) and Max (10, 8).
        /// </summary>
        public RndPoint2(int minX, int maxX, int minY, int maxY) : base(new Point2(minX, minY), new Point2(maxX, maxY)) { }
        public RndPoint2(int minX, int maxX, int minY, int maxY, float fluxFactor, bool invert = false) : base(new Point2(minX, minY), new Point2(maxX, maxY), fluxFactor, invert) { }

        public override Point2 Next()
        {
            // Any type other than Random goes to Owner.Flux with Args. X is drawn before Y from
            // the same generator, so swapping them changes which value each axis gets.
            if (Type == RndType.Random)
                return new Point2(Owner.Random.Next(Min.X, Max.X), Owner.Random.Next(Min.Y, Max.Y));
            else
                return new Point2(Owner.Flux.Next(Min.X, Max.X, Args), Owner.Flux.Next(Min.Y, Max.Y,Args));
        }

        public Point2 Next(int limitX, int limitY)
        {
            // Limits can only lower the upper bound, never raise it: with Max.X 10, limitX 6 gives
            // 6, while limitX 20 leaves 10. Min is used unchanged.
            int mX = Math.Min(limitX, Max.X);
            int mY = Math.Min(limitY, Max.Y);

            if (Type == RndType.Random)
                return new Point2(Owner.Random.Next(Min.X, mX), Owner.Random.Next(Min.Y, mY));
            else
                return new Point2(Owner.Flux.Next(Min.X, mX, Args), Owner.Flux.Next(Min.Y, mY,Args));
        }
    }

    public class RndPoint3 : RndAttribute<Point3>
    {
        public RndPoint3(Point3 min, Point3 max) : base(min, max) { }
        public RndPoint3(Point3 min, Point3 max, float fluxFactor, bool invert = false) : base(min, max, fluxFactor, invert) { }

        /// <summary>
        /// Same pairing per axis as the 2D form: (minX, maxX, minY, maxY, minZ, maxZ) becomes Min
        /// (minX, minY, minZ) and Max (maxX, maxY, maxZ).
        /// </summary>
        public RndPoint3(int minX, int maxX, int minY, int maxY, int minZ, int maxZ) : base(new Point3(minX, minY, minZ), new Point3(maxX, maxY, maxZ)) { }
        public RndPoint3(int minX, int maxX, int minY, int maxY, int minZ, int maxZ, float fluxFactor, bool invert = false) : base(new Point3(minX, minY, minZ), new Point3(maxX, maxY, maxZ), fluxFactor, invert) { }

        public override Point3 Next()
        {
            // Components are drawn in X, Y, Z order from one shared generator, so reordering the
            // arguments changes which value each axis receives.
            if (Type == RndType.Random)
                return new Point3(Owner.Random.Next(Min.X, Max.X),
                                  Owner.Random.Next(Min.Y, Max.Y),
                                  Owner.Random.Next(Min.Z, Max.Z));
            else
                return new Point3(Owner.Flux.Next(Min.X, Max.X, Args),
                                  Owner.Flux.Next(Min.Y, Max.Y, Args),
                                  Owner.Flux.Next(Min.Z, Max.Z, Args));
        }

        public Point3 Next(int limitX, int limitY, int limitZ)
        {
            // Each axis is capped on its own, so a small limit on one axis leaves the others at
            // their full Max.
            int mX = Math.Min(limitX, Max.X);
            int mY = Math.Min(limitY, Max.Y);
            int mZ = Math.Min(limitZ, Max.Z);

            if (Type == RndType.Random)
                return new Point3(Owner.Random.Next(Min.X, mX),
                                  Owner.Random.Next(Min.Y, mY),
                                  Owner.Random.Next(Min.Z, mZ));
            else
                return new Point3(Owner.Flux.Next(Min.X, mX, Args),
                                  Owner.Flux.Next(Min.Y, mY, Args),
                                  Owner.Flux.Next(Min.Z, mZ, Args));
        }
    }

}
