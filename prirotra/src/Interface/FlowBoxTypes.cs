/*
 * Byte-coded kinds of flow box, grouped by hex range; each Description attribute holds the label
 * shown for that kind.
 */
using System.ComponentModel;
namespace prirotra.Interface
{
    public enum FlowBoxTypes : byte
    {
		/// <summary>
		/// Logical operators occupy codes 0x01 to 0x04.
		/// </summary>
		[Description("Not !=")] LogicalNot = 0x01, 
		[Description("And &&")] LogicalAnd = 0x02,
		[Description("Or ||")] LogicalOr = 0x03,
		[Description("Xor ^")] LogicalXor = 0x04,

		/// <summary>
		/// Arithmetic, comparison, min, max and absolute boxes use codes 0x14 to 0x1f.
		/// </summary>
		[Description("Add +")] MathAdd = 0x14,
		[Description("Subtract -")] MathSubtract = 0x15,
		[Description("Multiply *")] MathMultiply = 0x16,
		[Description("Divide /")] MathDivide = 0x17,
		[Description("Modulus %")] MathModulus = 0x18,
		[Description("Equals ==")] MathEquals = 0x19,
		[Description("Doesn't Equal !=")] MathNotEquals = 0x1a,
		[Description("Greater Than >")] MathGreaterThan = 0x1b,
		[Description("Greater or Equal to >=")] MathGreaterOrEquals = 0x1c,
		[Description("Min")] MathMin = 0x1d,
		[Description("Max")] MathMax = 0x1e,
        [Description("Absolute")] MathAbsolute = 0x1f,
		
		/// <summary>
		/// Object comparison and the object browser use codes 0x3C to 0x3E.
		/// </summary>
		[Description("Obj Equals ==")] ObjEquals = 0x3C,
		[Description("Obj Doesn't Equal !=")] ObjNotEquals = 0x3D,
		[Description("Obj Browser")] ObjBrowser = 0x3E,

		/// <summary>
		/// Typed value boxes use codes 0x50 to 0x5B; each label is the cast it stands for.
		/// </summary>
		[Description("(bool)")] VarBool = 0x50,
		[Description("(int)")] VarInt = 0x51,
		[Description("(byte)")] VarByte = 0x52,
		[Description("(float)")] VarFloat = 0x53,
		[Description("(double)")] VarDouble = 0x54,
		[Description("(string)")] VarString = 0x55,
		[Description("(Color)")] VarColor = 0x56,
		[Description("(object)")] VarObject = 0x57,
		[Description("(Point2)")] VarPoint2 = 0x58,
		[Description("(Point3)")] VarPoint3 = 0x59,
		[Description("(Vector2)")] VarVector2 = 0x5A,
		[Description("(Vector3)")] VarVector3 = 0x5B,

        /// <summary>
        /// User code and custom types end the list at 0x63 and 0x64; because the enum is backed by
        /// byte, any new code must stay at or below 0xFF.
        /// </summary>
        [Description("User Code")] UserCode = 0x63,
		[Description("Custom")] CustomType = 0x64
    };
}
