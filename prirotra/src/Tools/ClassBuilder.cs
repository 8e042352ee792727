/*
 * Builds a new class at run time with Reflection.Emit. A ClassBuilder is given a name, an optional
 * base class and interface names as type-name strings, and property definitions. Build defines the
 * type in a fresh run-only dynamic assembly, Compile finishes it with CreateType, and
 * CreateInstance makes objects of it. Each property becomes a private backing field with an IL
 * getter and setter. DefineMethod adds a method whose body is raw IL bytes, which emitIL re-emits
 * instruction by instruction; it must be called on TypeBuilder after Build and before Compile,
 * since CreateType ends the type's definition.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace prirotra.Tools {
    public class ClassBuilder {
        public String Name { get; set; }
        public String ParentClassName { get; set; }
        public String[] InterfaceNames { get; set; }
        public PropertyDefinition[] Properties { get; set; }
        public MethodDefinition[] Methods { get; set; }

        /// <summary>
        /// Set by Build, and its being non-null is what marks this builder as already built.
        /// </summary>
        public TypeBuilder TypeBuilder { get; private set; }
        /// <summary>
        /// Null until Compile has run CreateType.
        /// </summary>
        public Type Type { get; private set; }
        public Type ParentClass { get; set; }
        public Type[] Interfaces { get; set; }
        public bool Compiled { get; private set; }

        public object CreateInstance() {
            // Activator needs a finished runtime type, which exists only after CreateType in
            // Compile.
            if(!Compiled) throw new Exception("Must compile before creating instances!");
            return Activator.CreateInstance(Type);
        }

        public void Build() {
            if(TypeBuilder != null) throw new Exception("Can only build once!");

            // Each Build makes its own dynamic assembly named after the class, so two builders
            // with the same Name give two distinct types.
            AssemblyName aname = new AssemblyName(Name);

            // Run access lets the assembly execute in memory but not be saved to disk.
            ModuleBuilder modBuilder = AssemblyBuilder.DefineDynamicAssembly(aname, AssemblyBuilderAccess.Run).DefineDynamicModule("MainModule");

            TypeAttributes tAttr = TypeAttributes.Public | TypeAttributes.AutoClass | TypeAttributes.BeforeFieldInit;

            // Type.GetType returns null for a name it cannot find, and a null parent makes
            // DefineType derive from Object; types outside the calling assembly and mscorlib need
            // assembly-qualified names.
            if(ParentClassName != null)
                ParentClass = Type.GetType(ParentClassName);

            if(InterfaceNames != null) {
                Interfaces = new Type[InterfaceNames.Length];
                for(int l=0;l<InterfaceNames.Length;l++)
                    Interfaces[l] = Type.GetType(InterfaceNames[l]);
            }

            TypeBuilder = modBuilder.DefineType(Name, tAttr, ParentClass, Interfaces);

            // Family (4) | FamANDAssem (2) is 6, the value of MethodAttributes.Public, so this
            // parameterless constructor is public, which Activator.CreateInstance(Type) needs.
            TypeBuilder.DefineDefaultConstructor(MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.RTSpecialName | MethodAttributes.SpecialName);


            // Properties must be set before Build; each definition becomes a backing field plus
            // accessors on the type just defined.
            foreach(PropertyDefinition pd in Properties) {
                DefineProperty(TypeBuilder, pd.Name, pd.Type, pd.Default);
            }
        }
        public void Compile() {
            if(Compiled) throw new Exception("Can only compile once!");
            // Compile may be called without Build; it builds first.
            if(TypeBuilder == null) Build();
            // After CreateType no members can be added through TypeBuilder.
            Type = TypeBuilder.CreateType();
            Compiled = true;
        }

        private static void DefineProperty(TypeBuilder tb, string propertyName, Type propertyType, object defaultValue=null) {
            // Same 4 | 2 = Public access as the constructor; Virtual lets a derived class override
            // the accessors, and HideBySig hides only base members with the same signature.
            MethodAttributes getset_method_attribs =
                            MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.HideBySig |
                                                                                  MethodAttributes.SpecialName | MethodAttributes.Virtual;

            // The field is the property name with a leading underscore, e.g. property Score is
            // stored in _Score, read by get_Score and written by set_Score.
            FieldBuilder customerNameBldr = tb.DefineField($"_{propertyName}", propertyType, FieldAttributes.Private);

            Logger.Warning("Classbuilder: Not using default value yet!",typeof(ClassBuilder));


            PropertyBuilder custNamePropBldr = tb.DefineProperty(propertyName, PropertyAttributes.HasDefault, propertyType, null);
            MethodBuilder custNameGetPropMthdBldr = tb.DefineMethod($"get_{propertyName}", getset_method_attribs, propertyType, Type.EmptyTypes);
            {
                ILGenerator custNameGetIL = custNameGetPropMthdBldr.GetILGenerator();

                // Getter body: push this, replace it on the stack with the field's value, return
                // that value.
                custNameGetIL.Emit(OpCodes.Ldarg_0);
                custNameGetIL.Emit(OpCodes.Ldfld, customerNameBldr);
                custNameGetIL.Emit(OpCodes.Ret);
            }

            MethodBuilder custNameSetPropMthdBldr = tb.DefineMethod($"set_{propertyName}", getset_method_attribs, null, new Type[] { propertyType });
            {
                ILGenerator custNameSetIL = custNameSetPropMthdBldr.GetILGenerator();

                Label modifyProperty = custNameSetIL.DefineLabel();
                Label exitSet = custNameSetIL.DefineLabel();

                custNameSetIL.MarkLabel(modifyProperty);
                // Setter body: push this and the incoming value (argument 1, since argument 0 is
                // the instance), store into the field, return.
                custNameSetIL.Emit(OpCodes.Ldarg_0);
                custNameSetIL.Emit(OpCodes.Ldarg_1);
                custNameSetIL.Emit(OpCodes.Stfld, customerNameBldr);

                custNameSetIL.Emit(OpCodes.Nop);
                custNameSetIL.MarkLabel(exitSet);
                custNameSetIL.Emit(OpCodes.Ret);
            }

            // Linking the accessors makes PropertyInfo report them as the property's get and set
            // methods.
            custNamePropBldr.SetGetMethod(custNameGetPropMthdBldr);
            custNamePropBldr.SetSetMethod(custNameSetPropMthdBldr);
        }
        /// <summary>
        /// The byte array must hold only instructions starting at offset 0, because emitIL reads
        /// its first byte as an opcode; method tokens in it are resolved against tb.Module, and the
        /// method gets the same public access as the accessors but is not virtual.
        /// </summary>
        public static void DefineMethod(TypeBuilder tb, string methodName, byte[] MSILcode, Type returnType = null, params Type[] parameterTypes) {
            MethodAttributes getset_method_attribs =
                            MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.HideBySig |
                                                                                  MethodAttributes.SpecialName;

            MethodBuilder custNameSetPropMthdBldr = tb.DefineMethod(methodName, getset_method_attribs, returnType, parameterTypes);

            emitIL(custNameSetPropMthdBldr.GetILGenerator(), MSILcode, tb.Module);
        }

        /// <summary>
        /// Maps each opcode's Value to its OpCode; built on first use and shared by all builders.
        /// </summary>
        private static Dictionary<short, OpCode> opCodes;

        /// <summary>
        /// Emits the raw IL instruction by instruction: branch offsets become labels at the
        /// instructions they reach, other operands are written as they are. A method token the
        /// module resolves is emitted as its method, so the generator counts the call's stack use
        /// in the body's max stack size; a method of the type still being built does not resolve,
        /// and its call's own push is not counted.
        /// </summary>
        private static void emitIL(ILGenerator il, byte[] code, Module module) {
            if(opCodes == null) {
                opCodes = new Dictionary<short, OpCode>();
                // Every public static field of OpCodes is an OpCode, so the table covers the whole
                // instruction set.
                foreach(FieldInfo f in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)) {
                    OpCode op = (OpCode)f.GetValue(null);
                    opCodes[op.Value] = op;
                }
            }

            // First pass: each instruction's offset, opcode and operand offset, and the branch
            // targets.
            var instructions = new List<(int pos, OpCode op, int operand)>();
            var labels = new Dictionary<int, Label>();
            int p = 0;
            while(p < code.Length) {
                int start = p;
                // Two-byte opcodes start with 0xFE: bytes FE 01 give 0xFE01, the Value of Ceq, and
                // advance p by 2; any other byte is a one-byte opcode. A value not in the table
                // throws KeyNotFoundException.
                short value = code[p] == 0xFE ? (short)(0xFE00 | code[p + 1]) : code[p];
                p += code[p] == 0xFE ? 2 : 1;
                OpCode op = opCodes[value];
                // The stored offset is where the operand starts, which the second pass reads from.
                instructions.Add((start, op, p));
                switch(op.OperandType) {
                    case OperandType.InlineNone: break;
                    // Branch offsets count from the end of the instruction: a br.s at 10 with
                    // operand 05 ends at 12 and targets 17, while operand FB (-5) targets 7.
                    case OperandType.ShortInlineBrTarget:
                        p += 1;
                        labels[p + (sbyte)code[p - 1]] = default(Label);
                        break;
                    case OperandType.InlineBrTarget:
                        p += 4;
                        labels[p + BitConverter.ToInt32(code, p - 4)] = default(Label);
                        break;
                    // A 4-byte count n, then n 4-byte offsets, all relative to next, the end of
                    // the whole switch; n = 2 at p = 20 gives next = 32.
                    case OperandType.InlineSwitch:
                        int n = BitConverter.ToInt32(code, p);
                        int next = p + 4 + 4 * n;
                        for(int i = 0; i < n; i++)
                            labels[next + BitConverter.ToInt32(code, p + 4 + 4 * i)] = default(Label);
                        p = next;
                        break;
                    case OperandType.ShortInlineI:
                    case OperandType.ShortInlineVar: p += 1; break;
                    case OperandType.InlineVar: p += 2; break;
                    case OperandType.InlineI8:
                    case OperandType.InlineR: p += 8; break;
                    // Remaining operands (tokens, 32-bit integers, 4-byte floats) are all 4 bytes.
                    default: p += 4; break;
                }
            }
            // Keys are copied first because assigning into the dictionary while enumerating its
            // own Keys would throw; each target then gets a real label.
            foreach(int target in new List<int>(labels.Keys))
                labels[target] = il.DefineLabel();

            foreach(var (pos, op, o) in instructions) {
                // Marking before emitting places the label on the instruction that began at this
                // offset.
                if(labels.TryGetValue(pos, out Label here))
                    il.MarkLabel(here);
                switch(op.OperandType) {
                    case OperandType.InlineNone: il.Emit(op); break;
                    // o + 1 and o + 4 are the instruction's end, the same base the first pass used
                    // for the offset.
                    case OperandType.ShortInlineBrTarget: il.Emit(op, labels[o + 1 + (sbyte)code[o]]); break;
                    case OperandType.InlineBrTarget: il.Emit(op, labels[o + 4 + BitConverter.ToInt32(code, o)]); break;
                    case OperandType.InlineSwitch:
                        int n = BitConverter.ToInt32(code, o);
                        int next = o + 4 + 4 * n;
                        Label[] targets = new Label[n];
                        for(int i = 0; i < n; i++)
                            targets[i] = labels[next + BitConverter.ToInt32(code, o + 4 + 4 * i)];
                        il.Emit(op, targets);
                        break;
                    case OperandType.ShortInlineI: il.Emit(op, (sbyte)code[o]); break;
                    // A local or argument index is an unsigned byte here, while ShortInlineI above
                    // is a signed immediate.
                    case OperandType.ShortInlineVar: il.Emit(op, code[o]); break;
                    case OperandType.InlineVar: il.Emit(op, BitConverter.ToInt16(code, o)); break;
                    case OperandType.InlineI8: il.Emit(op, BitConverter.ToInt64(code, o)); break;
                    case OperandType.InlineR: il.Emit(op, BitConverter.ToDouble(code, o)); break;
                    // ShortInlineR had no case in the first pass, but its 4 bytes match the
                    // default step there.
                    case OperandType.ShortInlineR: il.Emit(op, BitConverter.ToSingle(code, o)); break;
                    case OperandType.InlineMethod:
                        MethodBase method = null;
                        try {
                            method = module.ResolveMethod(BitConverter.ToInt32(code, o));
                        } catch(ArgumentException) {
                        } catch(TypeLoadException) {
                            // A method of a type still being built cannot be resolved yet.
                        }
                        // Constructors and methods go through different Emit overloads, so the
                        // resolved member's kind picks one.
                        if(method is ConstructorInfo ctor) il.Emit(op, ctor);
                        else if(method is MethodInfo mi) il.Emit(op, mi);
                        else il.Emit(op, BitConverter.ToInt32(code, o));
                        break;
                    // Field, type, string and signature tokens are written through unchanged as
                    // 32-bit values.
                    default: il.Emit(op, BitConverter.ToInt32(code, o)); break;
                }
            }
        }
    }
    public class PropertyDefinition {
        public PropertyDefinition(string name, Type type, object defaultValue=null) {
            this.Name = name;
            this.Type = type;
            this.Default = defaultValue;
        }
        public String Name { get; set; }
        public Type Type { get; set; }
        public Object Default { get; set; }
    }
    public class MethodDefinition {
        public String Name { get; set; }
        public Type ReturnType { get; set; }
    }
}
