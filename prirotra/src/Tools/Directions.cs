/*
 * Converts between the Direction enum and the other forms the program uses: opposite and mirrored
 * directions, offset vectors and integer steps, rotation matrices, text prefixes, angles and
 * compact integer indices. Vectors and points are screen-style: North is negative Y and South is
 * positive Y, and angles, indices and rotation steps run clockwise starting at North. The methods
 * keep no state; the only shared data is the Ordered array, whose order matches ToIndex and
 * FromIndex and which Rotate indexes into. Inverse and Point are extension forms that forward to
 * Invert and ToPoint. All and None are special cases almost everywhere, mapping to zero vectors,
 * identity matrices, -1 or exceptions depending on the method.
 */
using System;
using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
    /// <summary>
    /// Provides some Direction related tools
    /// </summary>
    public static class Directions
    {
        /// <summary>
        /// Get the inverse direction
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static Direction Invert(Direction input)
        {
            // Each of the eight compass values maps to its opposite, and All and None swap with
            // each other; any value outside the named cases falls to the default and yields None,
            // so Invert(Invert(x)) returns x only for the named values.
            switch (input)
            {
                case Direction.West:
                    return Direction.East;
                case Direction.East:
                    return Direction.West;
                case Direction.North:
                    return Direction.South;
                case Direction.South:
                    return Direction.North;
                case Direction.All:
                    return Direction.None;
                case Direction.None:
                    return Direction.All;
                case Direction.NorthWest:
                    return Direction.SouthEast;
                case Direction.NorthEast:
                    return Direction.SouthWest;
                case Direction.SouthWest:
                    return Direction.NorthEast;
                case Direction.SouthEast:
                    return Direction.NorthWest;
                default:
                    return Direction.None;
            }
        }
        /// <summary>
        /// Returns the Inverse direction
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static Direction Inverse(this Direction input)
        {
            // Extension form so callers can write dir.Inverse(); all of the mapping lives in
            // Invert.
            return Invert(input);
        }
        /// <summary>
        /// Get the vector for the direction
        /// </summary>
        public static Vector2 ToVector(Direction direction, float angleValue = .7f)
        {
            // Cardinals are unit offsets with North as (0, -1) and South as (0, 1). Diagonals use
            // angleValue for both components, with signs taken from the direction, so with the
            // default NorthEast gives (0.7, -0.7). All, None and unrecognised values all return
            // the zero vector, so callers cannot tell them apart from the result.
            switch (direction)
            {
                case Direction.West:
                    return new Vector2(-1, 0);
                case Direction.East:
                    return new Vector2(1, 0);
                case Direction.North:
                    return new Vector2(0, -1);
                case Direction.South:
                    return new Vector2(0, 1);
                case Direction.All:
                    return new Vector2(0, 0);
                case Direction.None:
                    return new Vector2(0, 0);
                case Direction.NorthWest:
                    return new Vector2(-angleValue, -angleValue);
                case Direction.NorthEast:
                    return new Vector2(angleValue, -angleValue);
                case Direction.SouthWest:
                    return new Vector2(-angleValue, angleValue);
                case Direction.SouthEast:
                    return new Vector2(angleValue, angleValue);
                default:
                    return new Vector2(0, 0);
            }
        }
        /// <summary>
        /// Get the point direction
        /// </summary>
        public static Point2 ToPoint(Direction direction)
        {
            // Same axis layout as ToVector, but diagonals are whole steps of one on both axes, so
            // SouthWest gives (-1, 1) and a diagonal grid move changes both coordinates by one.
            switch (direction)
            {
                case Direction.West:
                    return new Point2(-1, 0);
                case Direction.East:
                    return new Point2(1, 0);
                case Direction.North:
                    return new Point2(0, -1);
                case Direction.South:
                    return new Point2(0, 1);
                case Direction.All:
                    return new Point2(0, 0);
                case Direction.None:
                    return new Point2(0, 0);
                case Direction.NorthWest:
                    return new Point2(-1, -1);
                case Direction.NorthEast:
                    return new Point2(1, -1);
                case Direction.SouthWest:
                    return new Point2(-1, 1);
                case Direction.SouthEast:
                    return new Point2(1, 1);
                default:
                    return new Point2(0, 0);
            }
        }
        /// <summary>
        /// Get the point direction
        /// </summary>
        public static Point2 Point(this Direction direction)
        {
            // Extension form of ToPoint; for example, Direction.East.Point() yields (1, 0).
            return prirotra.Tools.Directions.ToPoint(direction);
        }
        /// <summary>
        /// Returns true if any of the north, south, east, west
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public static bool IsNSEW(this Direction dir)
        {
            // Only the four cardinal values return true; diagonals, All, None and any other value
            // return false.
            switch (dir)
            {
                case Direction.North:
                case Direction.South:
                case Direction.East:
                case Direction.West:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Get the direction closest to the input
        /// </summary>
        /// <param name="direction"></param>
        /// <returns></returns>
        public static Direction FromVector(Vector2 direction, bool onlyNSEW = false)
        {
            // The zero check comes first so a zero vector returns None without reaching Normalize,
            // which would divide by a zero length.
            if (direction == Vector2.Zero)
                return Direction.None;
            // NaN components cannot be classified by the sign and size comparisons below, so they
            // are rejected with an exception instead of falling through to some direction.
            if (float.IsNaN(direction.X) || float.IsNaN(direction.Y))
                throw new Exception("Cannot handle NaN values.");

            // In cardinal-only mode the component with the larger magnitude decides the axis and
            // its sign decides the side. A tie goes to the Y branch, so (1, 1) gives South and (1,
            // -1) gives North.
            if (onlyNSEW)
            {
                if (Math.Abs(direction.X) > Math.Abs(direction.Y))
                {
                    if (direction.X > 0)
                        return Direction.East;
                    else
                        return Direction.West;
                }
                else
                {
                    if (direction.Y > 0)
                        return Direction.South;
                    else
                        return Direction.North;
                }
            }


            // After normalising to length one, any component with a magnitude under .3826835 is
            // zeroed, which snaps near-axis vectors to a cardinal. Because the length is one, both
            // components cannot fall under that threshold, so at least one survives. For example,
            // (1, 0.3) normalises to about (0.958, 0.287); Y is zeroed and the result is East. By
            // contrast, (1, 0.5) becomes about (0.894, 0.447), both components stay nonzero, and
            // the result is SouthEast.
            direction.Normalize();

            //Round to remove weird vector2 precision
            if (direction.Y < .3826835f && direction.Y > -.3826835f)
                direction.Y = 0;
            if (direction.X < .3826835f && direction.X > -.3826835f)
                direction.X = 0;

            // With X zeroed, only the Y sign remains, and positive Y means South, matching
            // ToVector.
            if (direction.X == 0)
            {
                if (direction.Y > 0)
                    return Direction.South;
                else
                    return Direction.North;
            }
            else if (direction.Y == 0)
            {
                if (direction.X > 0)
                    return Direction.East;
                else
                    return Direction.West;
            }
            else
            {
                // Both components survived the snapping, so their signs pick the diagonal of the
                // quadrant, again with positive Y meaning South.
                if (direction.Y > 0)
                {
                    if (direction.X > 0)
                        return Direction.SouthEast;
                    else
                        return Direction.SouthWest;
                }
                else
                {
                    if (direction.X > 0)
                        return Direction.NorthEast;
                    else
                        return Direction.NorthWest;
                }
            }
        }
        /// <summary>
        /// Get the direction from some radians value
        /// </summary>
        /// <param name="radians"></param>
        /// <returns></returns>
        public static Direction FromRadians(float radians)
        {
            // The remainder keeps the sign of the input, so a negative angle is shifted up by one
            // full turn to land in [0, 2π); for example, -0.1 becomes about 6.18.
            radians %= MathHelper.TwoPi;
            if (radians < 0) radians += MathHelper.TwoPi;
            // Zero radians is North, and angles grow clockwise through East at π/2, South at π and
            // West at 3π/2. Each direction owns a 45 degree sector centred on its angle, so each
            // threshold is that direction's angle plus π/8. For example, 1.0 radian is past π/8
            // (about 0.39) but under 3π/8 (about 1.18), which gives NorthEast.
            if (radians < MathHelper.PiOver4 * .5f)
                return Direction.North;
            if (radians < MathHelper.PiOver4 + (MathHelper.PiOver4 * .5f))
                return Direction.NorthEast;
            if (radians < (MathHelper.PiOver2) + (MathHelper.PiOver4 * .5f))
                return Direction.East;
            if (radians < (MathHelper.PiOver2 + MathHelper.PiOver4) + (MathHelper.PiOver4 * .5f))
                return Direction.SouthEast;
            if (radians < MathHelper.Pi + (MathHelper.PiOver4 * .5f))
                return Direction.South;
            if (radians < (MathHelper.Pi + MathHelper.PiOver4) + (MathHelper.PiOver4 * .5f))
                return Direction.SouthWest;
            if (radians < (MathHelper.Pi + MathHelper.PiOver2) + (MathHelper.PiOver4 * .5f))
                return Direction.West;
            // Angles at or above 15π/8 (about 5.89) wrap back to North, which is where the -0.1
            // example above ends up. A NaN input fails every comparison and also lands in the
            // final North.
            if (radians < (MathHelper.Pi + MathHelper.PiOver2 + MathHelper.PiOver4) + (MathHelper.PiOver4 * .5f))
                return Direction.NorthWest;
            else
                return Direction.North;
        }
        /// Returns the prefix of the direction
        public static string ToPrefix(Direction direction)
        {
            // Short compass letters for the eight directions, the full words for All and None, and
            // the text "NULL" for any value not covered.
            switch (direction)
            {
                case Direction.East:
                    return "E";
                case Direction.West:
                    return "W";
                case Direction.North:
                    return "N";
                case Direction.South:
                    return "S";
                case Direction.All:
                    return "All";
                case Direction.None:
                    return "None";
                case Direction.NorthWest:
                    return "NW";
                case Direction.NorthEast:
                    return "NE";
                case Direction.SouthWest:
                    return "SW";
                case Direction.SouthEast:
                    return "SE";
                default:
                    return "NULL";
            }
        }
        /// Returns the prefix of the direction
        public static string ToPrefixHand(Direction direction)
        {
            // Same shape as ToPrefix with a different letter set: North and South become F and B,
            // East and West become R and L, and diagonals put the north/south letter first, so
            // NorthEast gives "FR".
            switch (direction)
            {
                case Direction.East:
                    return "R";
                case Direction.West:
                    return "L";
                case Direction.North:
                    return "F";
                case Direction.South:
                    return "B";
                case Direction.All:
                    return "All";
                case Direction.None:
                    return "None";
                case Direction.NorthWest:
                    return "FL";
                case Direction.NorthEast:
                    return "FR";
                case Direction.SouthWest:
                    return "BL";
                case Direction.SouthEast:
                    return "BR";
                default:
                    return "NULL";
            }
        }
        /// <summary>
        /// Get the Rotation Matrix
        /// </summary>
        /// <param name="direction"></param>
        /// <returns></returns>
        public static Matrix ToRotationMatrix(Direction direction)
        {
            // Rotation about Z is measured from East, which is the identity, in 45 degree steps.
            // North-side directions use positive angles and South-side ones negative, so West is
            // 180 and SouthWest is -135 degrees. All, None and unrecognised values also get the
            // identity, which makes them indistinguishable from East here.
            switch (direction)
            {
                case Direction.West:
                    return Matrix.CreateRotationZ(MathHelper.ToRadians(180f));
                case Direction.East:
                    return Matrix.Identity;
                case Direction.North:
                    return Matrix.CreateRotationZ(MathHelper.ToRadians(90f));
                case Direction.South:
                    return Matrix.CreateRotationZ(MathHelper.ToRadians(-90f));
                case Direction.All:
                    return Matrix.Identity;
                case Direction.None:
                    return Matrix.Identity;
                case Direction.NorthWest:
                    return Matrix.CreateRotationZ(MathHelper.ToRadians(135f));
                case Direction.NorthEast:
                    return Matrix.CreateRotationZ(MathHelper.ToRadians(45f));
                case Direction.SouthWest:
                    return Matrix.CreateRotationZ(MathHelper.ToRadians(-135f));
                case Direction.SouthEast:
                    return Matrix.CreateRotationZ(MathHelper.ToRadians(-45f));
                default:
                    return Matrix.Identity;
            }
        }
        /// <summary>
        /// Mirrors the X direction
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static Direction MirrorX(Direction input)
        {
            // Only the east/west part flips. North, South, All and None map to themselves, and any
            // unrecognised value yields None.
            switch (input)
            {
                case Direction.West:
                    return Direction.East;
                case Direction.East:
                    return Direction.West;
                case Direction.North:
                    return Direction.North;
                case Direction.South:
                    return Direction.South;
                case Direction.All:
                    return Direction.All;
                case Direction.None:
                    return Direction.None;
                case Direction.NorthWest:
                    return Direction.NorthEast;
                case Direction.NorthEast:
                    return Direction.NorthWest;
                case Direction.SouthWest:
                    return Direction.SouthEast;
                case Direction.SouthEast:
                    return Direction.SouthWest;
                default:
                    return Direction.None;
            }
        }
        /// <summary>
        /// Is any of the directions within 90 degrees of each other (including diagonals), or if one of the directions are all, then it returns true
        /// </summary>
        public static bool IsWithin90(Direction one, Direction two)
        {
            // For each direction the result is true only when two equals it, equals one of its two
            // neighbours 45 degrees away, or is All. For example, East accepts East, NorthEast and
            // SouthEast but rejects North. The check is not symmetric for All and None: a first
            // argument of All accepts any second including None, while a first argument of None,
            // or any unrecognised value, always returns false.
            switch (one)
            {
                case Direction.East:
                    if (two == Direction.All || two == Direction.East || two == Direction.SouthEast || two == Direction.NorthEast)
                        return true;
                    else
                        return false;
                case Direction.West:
                    if (two == Direction.All || two == Direction.West || two == Direction.SouthWest || two == Direction.NorthWest)
                        return true;
                    else
                        return false;
                case Direction.North:
                    if (two == Direction.All || two == Direction.North || two == Direction.NorthWest || two == Direction.NorthEast)
                        return true;
                    else
                        return false;
                case Direction.South:
                    if (two == Direction.All || two == Direction.South || two == Direction.SouthWest || two == Direction.SouthEast)
                        return true;
                    else
                        return false;
                case Direction.NorthWest:
                    if (two == Direction.All || two == Direction.North || two == Direction.NorthWest || two == Direction.West)
                        return true;
                    else
                        return false;
                case Direction.NorthEast:
                    if (two == Direction.All || two == Direction.North || two == Direction.NorthEast || two == Direction.East)
                        return true;
                    else
                        return false;
                case Direction.SouthWest:
                    if (two == Direction.All || two == Direction.South || two == Direction.SouthWest || two == Direction.West)
                        return true;
                    else
                        return false;
                case Direction.SouthEast:
                    if (two == Direction.All || two == Direction.South || two == Direction.SouthEast || two == Direction.East)
                        return true;
                    else
                        return false;
                case Direction.All:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Is the velocity going towards the provided direction?
        /// </summary>
        /// <param name="velocity"></param>
        /// <param name="dir"></param>
        /// <returns></returns>
        public static bool IsHeading(Vector2 velocity, Direction dir)
        {
            // Cardinal cases test only their own axis, so a velocity of (1, -5) counts as heading
            // both East and North. Diagonal cases need both components strictly signed, so (1, 0)
            // is not heading NorthEast. None holds only for an exact zero vector, All is never
            // true, and an unrecognised value throws.
            switch (dir)
            {
                case Direction.None:
                    return velocity == Vector2.Zero;
                case Direction.East:
                    return velocity.X > 0;
                case Direction.West:
                    return velocity.X < 0;
                case Direction.North:
                    return velocity.Y < 0;
                case Direction.South:
                    return velocity.Y > 0;
                case Direction.NorthWest:
                    return velocity.X < 0 && velocity.Y < 0;
                case Direction.NorthEast:
                    return velocity.X > 0 && velocity.Y < 0;
                case Direction.SouthWest:
                    return velocity.X < 0 && velocity.Y > 0;
                case Direction.SouthEast:
                    return velocity.X > 0 && velocity.Y > 0;
                case Direction.All:
                    return false;
                default:
                    throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Rotates the direction clockwise by the given degrees, in steps of 45 degrees
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="degrees"></param>
        /// <returns></returns>
        public static Direction Rotate(Direction dir, int degrees)
        {
            // The direction is converted to its clockwise angle from North and added to the
            // requested rotation. North adds nothing, and so does any value not listed. All and
            // None throw because they have no angle.
            switch (dir)
            {
                case Direction.NorthEast:
                    degrees += 45;
                    break;
                case Direction.East:
                    degrees += 90;
                    break;
                case Direction.SouthEast:
                    degrees += 135;
                    break;
                case Direction.South:
                    degrees += 180;
                    break;
                case Direction.SouthWest:
                    degrees += 225;
                    break;
                case Direction.West:
                    degrees += 270;
                    break;
                case Direction.NorthWest:
                    degrees += 315;
                    break;
                case Direction.None:
                case Direction.All:
                    throw new Exception("Cannot be none or All");
            }

            // The sum is reduced to within one turn and then to whole 45 degree steps by integer
            // division, which truncates toward zero, so a total that is not a multiple of 45 is
            // cut back toward North. For example, East rotated by 30 gives 120, which is step 2
            // and still East. Negative totals keep their sign through % and /, and adding 8 brings
            // them into 0 to 7, so North rotated by -90 gives step -2, then 6, which is West.
            degrees %= 360;
            degrees /= 45;
            while (degrees < 0)
                degrees += 8;

            return Ordered[degrees];
        }

        /// <summary>
        /// Holds the eight directions clockwise from North, and each direction's position here
        /// equals its ToIndex value. Rotate indexes into this array, so reordering it would change
        /// both what Rotate steps mean and their agreement with ToIndex and FromIndex.
        /// </summary>
        public static readonly Direction[] Ordered = new Direction[]
        {
            Direction.North,
            Direction.NorthEast,
            Direction.East,
            Direction.SouthEast,
            Direction.South,
            Direction.SouthWest,
            Direction.West,
            Direction.NorthWest
        };

        /// <summary>
        /// Returns the direction for a compass direction (used for ints, so squidies can communicate over the network efficiently)
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static Direction FromIndex(int index)
        {
            // Inverse of ToIndex for 0 to 7, in the same order as Ordered. Any other value throws,
            // including the -1 that ToIndex returns for All and None.
            switch (index)
            {
                case 0:
                    return Direction.North;
                case 1:
                    return Direction.NorthEast;
                case 2:
                    return Direction.East;
                case 3:
                    return Direction.SouthEast;
                case 4:
                    return Direction.South;
                case 5:
                    return Direction.SouthWest;
                case 6:
                    return Direction.West;
                case 7:
                    return Direction.NorthWest;
                default:
                    throw new Exception("Outside of range of directions");
            }
        }
        /// <summary>
        /// Returns the compass index for a direction (used for ints, so squidies can communicate over the network efficiently)
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public static int ToIndex(Direction dir)
        {
            // Gives each direction's position in Ordered; for example, SouthWest is 5. All, None
            // and other values return -1 instead of throwing, so a round trip through FromIndex
            // only works for the eight compass directions.
            switch (dir)
            {
                case Direction.North:
                    return 0;
                case Direction.NorthEast:
                    return 1;
                case Direction.East:
                    return 2;
                case Direction.SouthEast:
                    return 3;
                case Direction.South:
                    return 4;
                case Direction.SouthWest:
                    return 5;
                case Direction.West:
                    return 6;
                case Direction.NorthWest:
                    return 7;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Four-value index for the cardinals only, clockwise from North, so each short index is
        /// half the full ToIndex value (West is 3 here and 6 there). Values outside 0 to 3 throw.
        /// </summary>
        public static Direction FromShortIndex(int index)
        {
            switch (index)
            {
                case 0:
                    return Direction.North;
                case 1:
                    return Direction.East;
                case 2:
                    return Direction.South;
                case 3:
                    return Direction.West;
                default:
                    throw new Exception("Outside of range of directions");
            }
        }
        /// <summary>
        /// Returns the short compass index for a direction (used for ints, so squidies can communicate over the network efficiently)
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public static int ToShortIndex(Direction dir)
        {
            // Inverse of FromShortIndex. Diagonals, All and None return -1, which FromShortIndex
            // rejects with an exception.
            switch (dir)
            {
                case Direction.North:
                    return 0;
                case Direction.East:
                    return 1;
                case Direction.South:
                    return 2;
                case Direction.West:
                    return 3;
                default:
                    return -1;
            }
        }
    }
}
