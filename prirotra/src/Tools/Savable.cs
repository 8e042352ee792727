/*
 * Registry linking each savable type to a one-character ID and a constructor delegate, so objects
 * are written with their ID first and read back by dispatching on it. AddSavable registers a type,
 * WriteID writes the ID before the object's own data, and Load reads an ID and hands the rest of
 * the stream to that type's constructor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
    public static class Savable
    {
        static Dictionary<char,ISavableCtor> ctors = new Dictionary<char, ISavableCtor>();
        static Dictionary<Type,char> types = new Dictionary<Type,char>();

        public static ISavable Load(BinaryReader msg)
        {
            var id = msg.ReadChar();

            ISavableCtor ctor;
            if (!ctors.TryGetValue(id, out ctor))
                throw new Exception(String.Format("No constructor with ID '{0}'", id));

            // The constructor reads the object's own data from the same reader, right after the
            // ID.
            return ctor(msg);
        }
        public static void WriteID(this ISavable obj, BinaryWriter msg)
        {
            char id;
            var type = obj.GetType();
            if (!types.TryGetValue(type, out id))
                throw new Exception(String.Format("Type '{0}' has not been added as an {1} type.", type,nameof(ISavable)));

            msg.Write(id);
        }
        /// <summary>
        /// Checks the exact runtime type, so a subclass of a registered type counts only if it was
        /// added itself.
        /// </summary>
        public static bool IsSavable(this ISavable obj) 
        {
            return types.ContainsKey(obj.GetType());
        }
        public static bool CanSave(object obj)
        {
            return obj is ISavable && IsSavable(obj as ISavable);
        }

        public static void AddSavable(char id, Type type)
        {
            // GetConstructor must be public and parameterless, and it is invoked with no instance,
            // so it must be static; Dictionary.Add throws if the ID or type is already registered.
            var ctor = type.GetMethod("GetConstructor");
            if (ctor == null)
                throw new Exception(String.Format("Type {0} doesn't contain a method named 'GetConstructor' that returns {1}", type, nameof(ISavableCtor)));

            ctors.Add(id, ctor.Invoke(null, null) as ISavableCtor);
            types.Add(type, id);
        }
    }
}
