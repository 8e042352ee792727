using System;
using System.Reflection;
using System.Reflection.Emit;

namespace prirotra.Tools {
    /// <summary>
    /// Lifecycle: set the names and Properties, then Build, then Compile, then CreateInstance. Each
    /// step may run only once.
    /// </summary>
    public class ClassBuilder {
        public String Name { get; set; }
        public String ParentClassName { get; set; }
        public String[] InterfaceNames { get; set; }
        public PropertyDefinition[] Properties { get; set; }
        public MethodDefinition[] Methods { get; set; }

        public TypeBuilder TypeBuilder { get; private set; }
        public Type Type { get; private set; }
        public Type ParentClass { get; set; }
        public Type[] Interfaces { get; set; }
        public bool Compiled { get; private set; }

        public object CreateInstance() {
            if(!Compiled) throw new Exception("Must compile before creating instances!");
            return Activator.CreateInstance(Type);
        }

        public void Build() {
            // TypeBuilder being non-null marks that Build has already run.
            if(TypeBuilder != null) throw new Exception("Can only build once!");

            AssemblyName aname = new AssemblyName(Name);

            // Every Build defines a new run-only dynamic assembly named after the class. The
            // emitted type cannot be saved to disk.
            ModuleBuilder modBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(aname, AssemblyBuilderAccess.Run).DefineDynamicModule("MainModule");

            TypeAttributes tAttr = TypeAttributes.Public | TypeAttributes.AutoClass | TypeAttributes.BeforeFieldInit;

            // Type.GetType returns null for an unresolved name. A null parent then defaults to
            // Object, and a null interface entry reaches DefineType unchanged.
            if(ParentClassName != null)
                ParentClass = Type.GetType(ParentClassName);

            if(InterfaceNames != null) {
                Interfaces = new Type[InterfaceNames.Length];
                for(int l=0;l<InterfaceNames.Length;l++)
                    Interfaces[l] = Type.GetType(InterfaceNames[l]);
            }

            TypeBuilder = modBuilder.DefineType(Name, tAttr, ParentClass, Interfaces);

            // The constructor is emitted with these attribute flags instead of Public.
            // Activator.CreateInstance(Type) in CreateInstance needs a public parameterless
            // constructor.
            TypeBuilder.DefineDefaultConstructor(MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.RTSpecialName | MethodAttributes.SpecialName);


            // Properties must be non-null here, otherwise the loop throws. Methods is never read.
            foreach(PropertyDefinition pd in Properties) {
                DefineProperty(TypeBuilder, pd.Name, pd.Type, pd.Default);
            }
        }
        public void Compile() {
            if(Compiled) throw new Exception("Can only compile once!");
            // Compile runs Build itself when needed, so calling Build first is optional.
            if(TypeBuilder == null) Build();
            // CreateType seals the type. No more members can be added through TypeBuilder after
            // this.
            Type = TypeBuilder.CreateType();
            Compiled = true;
        }

        /// <summary>
        /// Emits a private backing field named "_" + propertyName, plus get_/set_ accessors that
        /// read and write it. defaultValue is accepted but never applied.
        /// </summary>
        private static void DefineProperty(TypeBuilder tb, string propertyName, Type propertyType, object defaultValue=null) {
            MethodAttributes getset_method_attribs =
                            MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.HideBySig |
                                                                                  MethodAttributes.SpecialName;

            FieldBuilder customerNameBldr = tb.DefineField($"_{propertyName}", propertyType, FieldAttributes.Private);

            Logger.Warning("Classbuilder: Not using default value yet!",typeof(ClassBuilder));


            // Passing null sets no index parameters, so this is a plain, non-indexed property.
            PropertyBuilder custNamePropBldr = tb.DefineProperty(propertyName, PropertyAttributes.HasDefault, propertyType, null);
            MethodBuilder custNameGetPropMthdBldr = tb.DefineMethod($"get_{propertyName}", getset_method_attribs, propertyType, Type.EmptyTypes);
            {
                ILGenerator custNameGetIL = custNameGetPropMthdBldr.GetILGenerator();

                custNameGetIL.Emit(OpCodes.Ldarg_0);
                custNameGetIL.Emit(OpCodes.Ldfld, customerNameBldr);
                custNameGetIL.Emit(OpCodes.Ret);
            }

            MethodBuilder custNameSetPropMthdBldr = tb.DefineMethod($"set_{propertyName}", getset_method_attribs, null, new Type[] { propertyType });
            {
                ILGenerator custNameSetIL = custNameSetPropMthdBldr.GetILGenerator();

                // Both labels only mark positions and no branch targets them. The setter simply
                // stores its argument and returns.
                Label modifyProperty = custNameSetIL.DefineLabel();
                Label exitSet = custNameSetIL.DefineLabel();

                custNameSetIL.MarkLabel(modifyProperty);
                custNameSetIL.Emit(OpCodes.Ldarg_0);
                custNameSetIL.Emit(OpCodes.Ldarg_1);
                custNameSetIL.Emit(OpCodes.Stfld, customerNameBldr);

                custNameSetIL.Emit(OpCodes.Nop);
                custNameSetIL.MarkLabel(exitSet);
                custNameSetIL.Emit(OpCodes.Ret);
            }

            custNamePropBldr.SetGetMethod(custNameGetPropMthdBldr);
            custNamePropBldr.SetSetMethod(custNameSetPropMthdBldr);
        }
        /// <summary>
        /// MSILcode is raw IL copied as the method body. Local variables and exception handlers
        /// cannot be described this way.
        /// </summary>
        public static void DefineMethod(TypeBuilder tb, string methodName, byte[] MSILcode, Type returnType = null, params Type[] parameterTypes) {
            MethodAttributes getset_method_attribs =
                            MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.HideBySig |
                                                                                  MethodAttributes.SpecialName;

            MethodBuilder custNameSetPropMthdBldr = tb.DefineMethod(methodName, getset_method_attribs, returnType, parameterTypes);

            custNameSetPropMthdBldr.CreateMethodBody(MSILcode, MSILcode.Length);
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
