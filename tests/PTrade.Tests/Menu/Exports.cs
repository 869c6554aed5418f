using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;

namespace PTrade.Tests.Menu
{
    // The MEF exports of the built assemblies beside the tests, read from their metadata (no type
    // is loaded, so WPF need not load): contract name to the classes that export it. The
    // bootstrapper resolves a plug-in by contract name alone. AskedFor holds the names that the
    // built code asks the container for (IoC.Get with a constant name), each with its callers, and
    // TakenAs the types that a caller takes the answer as (IoC.Get's type, a cast of the answer);
    // AskedByType the types asked for with no name (the bootstrapper takes the type's contract).
    internal static class Exports
    {
        public static readonly Dictionary<string, List<string>> ByContract = new Dictionary<string, List<string>>();

        public static readonly Dictionary<string, HashSet<string>> AskedFor = new Dictionary<string, HashSet<string>>();

        public static readonly Dictionary<string, HashSet<string>> TakenAs = new Dictionary<string, HashSet<string>>();

        public static readonly Dictionary<string, HashSet<string>> AskedByType = new Dictionary<string, HashSet<string>>();

        // The classes marked PartCreationPolicy(NonShared): the container makes one at each lookup.
        public static readonly HashSet<string> NonShared = new HashSet<string>();

        // Each class of the built code: its base type, its interfaces, and whether the container can
        // make it (a public constructor without parameters, or one marked ImportingConstructor).
        private static readonly Dictionary<string, (string Base, List<string> Interfaces, bool Creatable)> Types = new Dictionary<string, (string, List<string>, bool)>();

        private static readonly Dictionary<short, OpCode> OpCodesByValue = typeof(OpCodes).GetFields().Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);

        static Exports()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var file in Directory.GetFiles(dir, "*.dll").Concat(Directory.GetFiles(dir, "*.exe")))
            {
                using (var stream = File.OpenRead(file))
                using (var pe = new PEReader(stream))
                {
                    if (!pe.HasMetadata) continue;
                    var reader = pe.GetMetadataReader();
                    if (!reader.IsAssembly) continue;
                    foreach (var handle in reader.TypeDefinitions)
                    {
                        var type = reader.GetTypeDefinition(handle);
                        var name = TypeNames.FullName(reader, type);
                        ReadExports(reader, type);
                        var methods = type.GetMethods().Select(reader.GetMethodDefinition).ToList();
                        Types[name] = (type.BaseType.IsNil ? null : TypeName(reader, type.BaseType),
                            type.GetInterfaceImplementations().Select(i => TypeName(reader, reader.GetInterfaceImplementation(i).Interface)).ToList(),
                            methods.Any(m => reader.GetString(m.Name) == ".ctor" && (m.Attributes & MethodAttributes.Public) != 0
                                && (m.GetParameters().Count == 0 || m.GetCustomAttributes().Any(a => MethodName(reader, reader.GetCustomAttribute(a).Constructor) == "System.ComponentModel.Composition.ImportingConstructorAttribute..ctor"))));
                        foreach (var method in methods.Where(m => m.RelativeVirtualAddress != 0))
                        {
                            ReadAsks(reader, pe.GetMethodBody(method.RelativeVirtualAddress).GetILReader(), name);
                        }
                    }
                }
            }
        }

        public static bool Has(string contract) => contract != null && ByContract.ContainsKey(contract);

        // Whether the container can make the class and hand it on as the type: the class, one of
        // its base types, or an interface of one of them or of those interfaces.
        public static bool MakesAs(string @class, string type) => Types.TryGetValue(@class, out var t) && t.Creatable && IsA(@class, type);

        private static bool IsA(string @class, string type) =>
            @class == type || (Types.TryGetValue(@class, out var t) && ((t.Base != null && IsA(t.Base, type)) || t.Interfaces.Any(i => IsA(i, type))));

        private static void ReadExports(MetadataReader reader, TypeDefinition type)
        {
            foreach (var attributeHandle in type.GetCustomAttributes())
            {
                var attribute = reader.GetCustomAttribute(attributeHandle);
                if (MethodName(reader, attribute.Constructor) == "System.ComponentModel.Composition.PartCreationPolicyAttribute..ctor"
                    && (int)attribute.DecodeValue(new TypeNames()).FixedArguments[0].Value == (int)System.ComponentModel.Composition.CreationPolicy.NonShared)
                    NonShared.Add(TypeNames.FullName(reader, type));
                if (MethodName(reader, attribute.Constructor) != "System.ComponentModel.Composition.ExportAttribute..ctor") continue;
                var value = attribute.DecodeValue(new TypeNames());
                string contract = null, contractType = null;
                foreach (var argument in value.FixedArguments)
                {
                    if (argument.Type == TypeNames.SystemType) contractType = (string)argument.Value;
                    else contract = (string)argument.Value;
                }
                var name = TypeNames.FullName(reader, type);
                contract = contract ?? contractType ?? name;
                if (!ByContract.TryGetValue(contract, out var classes)) ByContract[contract] = classes = new List<string>();
                classes.Add(name);
            }
        }

        // A call of Bribebex.WPF.Core.IoC.Get<T>(string) just after a constant name or null is
        // loaded, with the type that the next instruction casts the answer to; a class made with new.
        private static void ReadAsks(MetadataReader reader, BlobReader il, string caller)
        {
            string name = null, asked = null;
            while (il.RemainingBytes > 0)
            {
                short value = il.ReadByte();
                if (value == 0xFE) value = (short)(0xFE00 | il.ReadByte());
                var code = OpCodesByValue[value];
                string loaded = code == OpCodes.Ldnull ? "" : null;
                var handle = default(EntityHandle);
                switch (code.OperandType)
                {
                    case OperandType.InlineNone: break;
                    case OperandType.ShortInlineBrTarget:
                    case OperandType.ShortInlineI:
                    case OperandType.ShortInlineVar: il.ReadByte(); break;
                    case OperandType.InlineVar: il.ReadInt16(); break;
                    case OperandType.InlineI8:
                    case OperandType.InlineR: il.ReadInt64(); break;
                    case OperandType.InlineSwitch: var targets = il.ReadInt32(); il.Offset += 4 * targets; break;
                    case OperandType.InlineString: loaded = reader.GetUserString(MetadataTokens.UserStringHandle(il.ReadInt32())); break;
                    case OperandType.InlineMethod:
                    case OperandType.InlineType: handle = MetadataTokens.EntityHandle(il.ReadInt32()); break;
                    default: il.ReadInt32(); break;
                }
                if (asked != null && (code == OpCodes.Isinst || code == OpCodes.Castclass)) Add(TakenAs, asked, TypeName(reader, handle));
                asked = null;
                if (name != null && (code == OpCodes.Call || code == OpCodes.Callvirt) && handle.Kind == HandleKind.MethodSpecification)
                {
                    var get = reader.GetMethodSpecification((MethodSpecificationHandle)handle);
                    if (MethodName(reader, get.Method) == "Bribebex.WPF.Core.IoC.Get")
                    {
                        // The instantiation's blob: its kind, the argument count, then T.
                        var blob = reader.GetBlobReader(get.Signature);
                        blob.ReadByte();
                        blob.ReadCompressedInteger();
                        var type = blob.ReadSignatureTypeCode() == SignatureTypeCode.TypeHandle ? TypeName(reader, blob.ReadTypeHandle()) : null;
                        if (name.Length == 0)
                        {
                            Add(AskedByType, type, caller);
                        }
                        else
                        {
                            Add(AskedFor, asked = name, caller);
                            Add(TakenAs, name, type);
                        }
                    }
                }
                name = loaded;
            }
        }

        private static void Add(Dictionary<string, HashSet<string>> map, string key, string value)
        {
            if (key == null || value == null) return;
            if (!map.TryGetValue(key, out var values)) map[key] = values = new HashSet<string>();
            values.Add(value);
        }

        private static string TypeName(MetadataReader reader, EntityHandle type)
        {
            switch (type.Kind)
            {
                case HandleKind.TypeDefinition: return TypeNames.FullName(reader, reader.GetTypeDefinition((TypeDefinitionHandle)type));
                case HandleKind.TypeReference: return new TypeNames().GetTypeFromReference(reader, (TypeReferenceHandle)type, 0);
                case HandleKind.TypeSpecification:
                    // A generic type's instance stands for the generic type.
                    var blob = reader.GetBlobReader(reader.GetTypeSpecification((TypeSpecificationHandle)type).Signature);
                    return blob.ReadSignatureTypeCode() == SignatureTypeCode.GenericTypeInstance && blob.ReadSignatureTypeCode() == SignatureTypeCode.TypeHandle
                        ? TypeName(reader, blob.ReadTypeHandle()) : null;
                default: return null;
            }
        }

        // The full name of a method that a member reference or definition names.
        private static string MethodName(MetadataReader reader, EntityHandle method)
        {
            if (method.Kind == HandleKind.MethodDefinition)
            {
                var definition = reader.GetMethodDefinition((MethodDefinitionHandle)method);
                return TypeNames.FullName(reader, reader.GetTypeDefinition(definition.GetDeclaringType())) + "." + reader.GetString(definition.Name);
            }
            if (method.Kind != HandleKind.MemberReference) return null;
            var reference = reader.GetMemberReference((MemberReferenceHandle)method);
            var type = TypeName(reader, reference.Parent);
            return type == null ? null : type + "." + reader.GetString(reference.Name);
        }

        private sealed class TypeNames : ICustomAttributeTypeProvider<string>
        {
            public const string SystemType = "System.Type";

            public static string FullName(MetadataReader reader, TypeDefinition type)
            {
                var declaring = type.GetDeclaringType();
                if (!declaring.IsNil) return FullName(reader, reader.GetTypeDefinition(declaring)) + "+" + reader.GetString(type.Name);
                var ns = reader.GetString(type.Namespace);
                return (ns.Length > 0 ? ns + "." : "") + reader.GetString(type.Name);
            }

            public string GetPrimitiveType(PrimitiveTypeCode typeCode) => typeCode.ToString();
            public string GetSystemType() => SystemType;
            public string GetSZArrayType(string elementType) => elementType + "[]";
            public string GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind) => FullName(reader, reader.GetTypeDefinition(handle));
            public string GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind)
            {
                var type = reader.GetTypeReference(handle);
                var scope = type.ResolutionScope;
                if (scope.Kind == HandleKind.TypeReference) return GetTypeFromReference(reader, (TypeReferenceHandle)scope, rawTypeKind) + "+" + reader.GetString(type.Name);
                var ns = reader.GetString(type.Namespace);
                return (ns.Length > 0 ? ns + "." : "") + reader.GetString(type.Name);
            }
            public string GetTypeFromSerializedName(string name) => name.Split(',')[0];
            public PrimitiveTypeCode GetUnderlyingEnumType(string type) => PrimitiveTypeCode.Int32;
            public bool IsSystemType(string type) => type == SystemType;
        }
    }
}
