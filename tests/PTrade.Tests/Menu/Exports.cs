using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;

namespace PTrade.Tests.Menu
{
    // The MEF exports of the built assemblies beside the tests, read from their metadata (no type
    // is loaded, so WPF need not load): contract name to the classes that export it. The
    // bootstrapper resolves a plug-in by contract name alone. AskedFor holds the names that the
    // built code asks the container for (IoC.Get with a constant name), each with its callers.
    internal static class Exports
    {
        public static readonly Dictionary<string, List<string>> ByContract = new Dictionary<string, List<string>>();

        public static readonly Dictionary<string, HashSet<string>> AskedFor = new Dictionary<string, HashSet<string>>();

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
                        ReadExports(reader, type);
                        foreach (var method in type.GetMethods().Select(reader.GetMethodDefinition).Where(m => m.RelativeVirtualAddress != 0))
                        {
                            ReadAsks(reader, pe.GetMethodBody(method.RelativeVirtualAddress).GetILReader(), TypeNames.FullName(reader, type));
                        }
                    }
                }
            }
        }

        public static bool Has(string contract) => contract != null && ByContract.ContainsKey(contract);

        private static void ReadExports(MetadataReader reader, TypeDefinition type)
        {
            foreach (var attributeHandle in type.GetCustomAttributes())
            {
                var attribute = reader.GetCustomAttribute(attributeHandle);
                if (MethodName(reader, attribute.Constructor) != "System.ComponentModel.Composition.ExportAttribute..ctor") continue;
                var value = attribute.DecodeValue(new TypeNames());
                string contract = null, contractType = null;
                foreach (var argument in value.FixedArguments)
                {
                    if (argument.Type == TypeNames.SystemType) contractType = (string)argument.Value;
                    else contract = (string)argument.Value;
                }
                contract = contract ?? contractType ?? TypeNames.FullName(reader, type);
                if (!ByContract.TryGetValue(contract, out var classes)) ByContract[contract] = classes = new List<string>();
                classes.Add(TypeNames.FullName(reader, type));
            }
        }

        // A constant name loaded just before a call of Bribebex.WPF.Core.IoC.Get<T>(string).
        private static void ReadAsks(MetadataReader reader, BlobReader il, string caller)
        {
            string name = null;
            while (il.RemainingBytes > 0)
            {
                short value = il.ReadByte();
                if (value == 0xFE) value = (short)(0xFE00 | il.ReadByte());
                var code = OpCodesByValue[value];
                string loaded = null;
                int token = 0;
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
                    default: token = il.ReadInt32(); break;
                }
                if (name != null && (code == OpCodes.Call || code == OpCodes.Callvirt))
                {
                    var handle = MetadataTokens.EntityHandle(token);
                    if (handle.Kind == HandleKind.MethodSpecification
                        && MethodName(reader, reader.GetMethodSpecification((MethodSpecificationHandle)handle).Method) == "Bribebex.WPF.Core.IoC.Get")
                    {
                        if (!AskedFor.TryGetValue(name, out var callers)) AskedFor[name] = callers = new HashSet<string>();
                        callers.Add(caller);
                    }
                }
                name = loaded;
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
            if (reference.Parent.Kind != HandleKind.TypeReference) return null;
            var type = reader.GetTypeReference((TypeReferenceHandle)reference.Parent);
            return reader.GetString(type.Namespace) + "." + reader.GetString(type.Name) + "." + reader.GetString(reference.Name);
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
                return reader.GetString(type.Namespace) + "." + reader.GetString(type.Name);
            }
            public string GetTypeFromSerializedName(string name) => name.Split(',')[0];
            public PrimitiveTypeCode GetUnderlyingEnumType(string type) => PrimitiveTypeCode.Int32;
            public bool IsSystemType(string type) => type == SystemType;
        }
    }
}
