using System;

namespace prirotra
{
    /// <summary>
    /// Base class for all ability attributes. Provides a Type enumeration and
    /// a few other general operations.
    /// </summary>
    public abstract class RndAttribute
    {
        /// <summary>
        /// The owner that supplies the random sources for this attribute.
        /// </summary>
        public IRndAttributeOwner Owner { get; internal set; }

        /// <summary>
        /// The method used to generate numbers from this attribute.
        /// </summary>
        public RndType Type;

        /// <summary>
        /// Invert flag set by the flux constructors.
        /// </summary>
        public bool Invert;

        /// <summary>
        /// Used for arguments to specific attribute types; e.g. the threshold for RndBool,
        /// flux factor for numeric types, etc.
        /// </summary>
        public float Args;

        protected float nextFloat(float min, float max)
        {
            // Scales a uniform draw in [0,1) onto the range, so the result lies in [min, max) and
            // Max itself is never produced. For example, min 0.4 and max 0.6 with a draw of 0.5
            // gives 0.5.
            return (float)(Owner.Random.NextDouble() * (max - min) + min);
        }
    }

    /// <summary>
    /// Base class for attributes like RndFloat, RndPoint2, etc. These are all the generic versions
    /// since they all depend on a type.
    /// </summary>
    public abstract class RndAttribute<T> : RndAttribute
    {
        /// <summary>
        /// The minimum value that may be generated.
        /// </summary>
        public T Min;

        /// <summary>
        /// The maximum value that may be generated.
        /// </summary>
        public T Max;

        /// <summary>
        /// Generates the next value.
        /// </summary>
        public abstract T Next();

        /// <summary>
        /// The Random constructor leaves Args at zero and Invert false; Args only matters for Flux
        /// and for RndBool.
        /// </summary>
        public RndAttribute(T min, T max)
        {
            Type = RndType.Random;
            Min = min;
            Max = max;
        }

        /// <summary>
        /// The flux factor is stored in Args, which is handed to the owner's RandomFlux on every
        /// Next call.
        /// </summary>
        public RndAttribute(T min, T max, float fluxFactor, bool invert = false)
        {
            Type = RndType.Flux;
            Invert = invert;
            Args = fluxFactor;
            Min = min;
            Max = max;
        }

        public override string ToString()
        {
            return string.Format("{0} {{ {1}, {2} }}", GetType().Name, Min, Max);
        }
    }

    /// <summary>
    /// An attribute that defines a minimum and maximum integer value.
    /// </summary>
    public class RndInt : RndAttribute<int>
    {
        public RndInt(int min, int max) : base(min, max) { }
        public RndInt(int min, int max, float fluxFactor, bool invert = false) : base(min, max, fluxFactor, invert) { }

        public override int Next()
        {
            if (Type == RndType.Random)
            {
                // System.Random.Next treats Max as exclusive, so RndInt(1, 4) yields 1, 2 or 3. It
                // throws if Min is greater than Max.
                return Owner.Random.Next(Min, Max);
            }
            else
            {
                return Owner.Flux.Next(Min, Max, Args);
            }
        }

        public int Next(int limit)
        {
            if (Type == RndType.Random)
            {
                // A limit below Min makes the upper bound smaller than Min, and System.Random then
                // throws. A limit equal to Min always returns Min.
                return Owner.Random.Next(Min, Math.Min(limit, Max));
            }
            else
            {
                return Owner.Flux.Next(Min, Math.Min(limit, Max), Args);
            }
        }
    }

    /// <summary>
    /// An attribute that defines a minimum and maximum float value.
    /// </summary>
    public class RndFloat : RndAttribute<float>
    {
        public RndFloat(float min, float max) : base(min, max) { }
        public RndFloat(float min, float max, float fluxFactor, bool invert = false) : base(min, max, fluxFactor, invert) { }

        public override float Next()
        {
            if (Type == RndType.Random)
            {
                return nextFloat(Min, Max);
            }
            else
            {
                return Owner.Flux.NextFloat(Min, Max, Args);
            }
        }
    }

    /// <summary>
    /// An attribute that defines a minimum and maximum Xna.Framework.Vector2 value.
    /// </summary>
    public class RndVector2 : RndAttribute<Microsoft.Xna.Framework.Vector2>
    {
        public RndVector2(Microsoft.Xna.Framework.Vector2 min, Microsoft.Xna.Framework.Vector2 max) : base(min, max) { }
        public RndVector2(Microsoft.Xna.Framework.Vector2 min, Microsoft.Xna.Framework.Vector2 max, float fluxFactor, bool invert = false) : base(min, max, fluxFactor, invert) { }
        public RndVector2(float minX, float maxX, float minY, float maxY) : base(new Microsoft.Xna.Framework.Vector2(minX,minY), new Microsoft.Xna.Framework.Vector2(maxX,maxY)) { }
        public RndVector2(float minX, float maxX, float minY, float maxY, float fluxFactor, bool invert = false) : base(new Microsoft.Xna.Framework.Vector2(minX,minY), new Microsoft.Xna.Framework.Vector2(maxX,maxY), fluxFactor, invert) { }

        public override Microsoft.Xna.Framework.Vector2 Next()
        {
            if (Type == RndType.Random)
            {
                return new Microsoft.Xna.Framework.Vector2(
                    nextFloat(Min.X, Max.X),
                    nextFloat(Min.Y, Max.Y)
                );
            }
            else
            {
                return new Microsoft.Xna.Framework.Vector2(
                    Owner.Flux.NextFloat(Min.X, Max.X, Args),
                    Owner.Flux.NextFloat(Min.Y, Max.Y, Args)
                );
            }
        }

        public Microsoft.Xna.Framework.Vector2 Next(float limitX, float limitY)
        {
            // The caps are applied in both modes. If a limit falls below Min, nextFloat returns
            // values below Min rather than failing.
            float adjMaxX = Math.Min(limitX, Max.X);
            float adjMaxY = Math.Min(limitY, Max.Y);

            if (Type == RndType.Random)
            {
                return new Microsoft.Xna.Framework.Vector2(
                    nextFloat(Min.X, adjMaxX),
                    nextFloat(Min.Y, adjMaxY)
                );
            }
            else
            {
                return new Microsoft.Xna.Framework.Vector2(
                    Owner.Flux.NextFloat(Min.X, adjMaxX, Args),
                    Owner.Flux.NextFloat(Min.Y, adjMaxY, Args)
                );
            }
        }
    }

    /// <summary>
    /// An attribute that defines a boolean value. You can specify the chance of it being true;
    /// it always uses the plain random source.
    /// </summary>
    public class RndBool : RndAttribute<bool>
    {
        /// <summary>
        /// The base range of false..true is never read. Only Args drives Next.
        /// </summary>
        public RndBool(float chanceTrue = 0.5f) : base(false, true) 
        {
            // Args holds the threshold that the draw must exceed. For example, chanceTrue 0.7
            // gives a threshold of 0.3, so draws in (0.3, 1) return true about 70% of the time.
            Args = 1f - chanceTrue;
        }

        public override bool Next()
        {
            // Owner must have been assigned, here through PlanSettings.Lock, before this is called
            // or Owner is null.
            return Owner.Random.NextDouble() > Args;
        }
    }
}
