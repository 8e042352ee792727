/*
 * Reflection helpers that classify types and describe members. GetAccessableMembers keeps only
 * events, fields, methods and properties, which are the kinds GetUnderlyingType handles.
 * GetDeclerationName renders fields, methods and properties as declaration-like text and throws
 * for other kinds.
 */
using System;
using System.Reflection;
using System.Text;

namespace prirotra.Tools
{
    public static class TypeExtensions
    {
        public static bool IsNumericType(this Type o)
        {
            // Type.GetTypeCode gives Empty for null and Object for Nullable<T>, so both return
            // false. An enum reports its underlying integer code and counts as numeric, while Char
            // and Boolean do not.
            switch (Type.GetTypeCode(o))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
                default:
                    return false;
            }
        }

        public static int CountStandardFieldsAndProperties(this Type t)
        {
           // Counts public instance members only, inherited ones included, and indexers count as
           // properties.
           return  t.GetFields(BindingFlags.Instance | BindingFlags.Public).Length +
             t.GetProperties(BindingFlags.Instance | BindingFlags.Public).Length;
        }

        public static MemberInfo[] GetAccessableMembers(this Type t)
        {
            // Two passes over the same array: the first counts matches so the second can fill an
            // exactly sized array. GetMembers() returns public members, so property accessors such
            // as get_X also appear as methods.
            int listSize = 0;
            var members = t.GetMembers();
            foreach (var m in members)
                switch (m.MemberType)
                {
                    case MemberTypes.Event:
                    case MemberTypes.Field:
                    case MemberTypes.Method:
                    case MemberTypes.Property:
                        listSize++;
                        break;
                    default:
                        break;
                }

            var list = new MemberInfo[listSize];
            listSize = 0;

            foreach (var m in members)
                switch (m.MemberType)
                {
                    case MemberTypes.Event:
                    case MemberTypes.Field:
                    case MemberTypes.Method:
                    case MemberTypes.Property:
                        list[listSize++] = m;
                        break;
                    default:
                        break;
                }

            return list;
        }

        public static Type GetUnderlyingType(this MemberInfo member)
        {
            switch (member.MemberType)
            {
                case MemberTypes.Event:
                    return ((EventInfo)member).EventHandlerType;
                case MemberTypes.Field:
                    return ((FieldInfo)member).FieldType;
                case MemberTypes.Method:
                    // Methods give their return type, which is typeof(void) for void methods.
                    return ((MethodInfo)member).ReturnType;
                case MemberTypes.Property:
                    return ((PropertyInfo)member).PropertyType;
            }

            // Constructors, nested types and other member kinds throw.
            throw new ArgumentException("Input MemberInfo must be if type EventInfo, FieldInfo, MethodInfo, or PropertyInfo");
        }

        public static string GetDeclerationName(this MemberInfo info)
        {
            
            switch (info.MemberType)
            {
                case MemberTypes.Constructor:
                    break;
                case MemberTypes.Event:
                    break;
                case MemberTypes.Field:
                    // Type names are short names, as in "Int32 count", and generic types show as,
                    // for example, List`1.
                    return String.Format("{0} {1}", ((FieldInfo)info).FieldType.Name, info.Name);
                case MemberTypes.Method:
                    // Output looks like "Void Add (Int32 a, Int32 b)", with a space before the
                    // parenthesis and ", " only between parameters.
                    var paramsMethod = ((MethodInfo)info).GetParameters();
                    StringBuilder bmethod = new StringBuilder(((MethodInfo)info).ReturnType.Name.ToString());
                    bmethod.Append(" ");
                    bmethod.Append(info.Name);
                    bmethod.Append(" (");
                    for (int i = 0; i < paramsMethod.Length; ++i)
                    {
                        bmethod.Append(paramsMethod[i].ParameterType.Name);
                        bmethod.Append(" ");
                        bmethod.Append(paramsMethod[i].Name);
                        if (i + 1 < paramsMethod.Length) bmethod.Append(", ");
                    }
                    bmethod.Append(")");
                    return bmethod.ToString();
                case MemberTypes.Property:
                    var prop = (PropertyInfo)info;
                    // Doubled braces are literal, so a read-write property prints as "Single X {
                    // get; set; }".
                    return String.Format("{0} {1} {{{2}{3} }}",prop.PropertyType.Name, info.Name, prop.CanRead ? " get;" : "",prop.CanWrite ? " set;" : "");
                case MemberTypes.TypeInfo:
                    break;
                case MemberTypes.Custom:
                    break;
                case MemberTypes.NestedType:
                    break;
                case MemberTypes.All:
                    break;
                default:
                    break;
            }

            // Constructors, events, types and every other kind reach here.
            throw new NotImplementedException();
        }
    }
}
