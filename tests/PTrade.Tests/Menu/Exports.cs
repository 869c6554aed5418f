using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;

namespace PTrade.Tests.Menu
{
    // The MEF exports of the built assemblies beside the tests, read from their metadata (no type
    // is loaded, so WPF need not load): contract name to the classes that export it. The
    // bootstrapper resolves a plug-in by contract name alone.
    internal static class Exports
    {
        public static readonly Dictionary<string, List<string>> ByContract = Read();

        public static bool Has(string contract) => contract != null && ByContract.ContainsKey(contract);

        private static Dictionary<string, List<string>> Read()
        {
            var exports = new Dictionary<string, List<string>>();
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
                        foreach (var attributeHandle in type.GetCustomAttributes())
                        {
                            var attribute = reader.GetCustomAttribute(attributeHandle);
                            if (AttributeName(reader, attribute) != "System.ComponentModel.Composition.ExportAttribute") continue;
                            var value = attribute.DecodeValue(new TypeNames());
                            string contract = null, contractType = null;
                            foreach (var argument in value.FixedArguments)
                            {
                                if (argument.Type == TypeNames.SystemType) contractType = (string)argument.Value;
                                else contract = (string)argument.Value;
                            }
                            contract = contract ?? contractType ?? TypeNames.FullName(reader, type);
                            if (!exports.TryGetValue(contract, out var classes)) exports[contract] = classes = new List<string>();
                            classes.Add(TypeNames.FullName(reader, type));
                        }
                    }
                }
            }
            return exports;
        }

        private static string AttributeName(MetadataReader reader, CustomAttribute attribute)
        {
            if (attribute.Constructor.Kind != HandleKind.MemberReference) return null;
            var parent = reader.GetMemberReference((MemberReferenceHandle)attribute.Constructor).Parent;
            if (parent.Kind != HandleKind.TypeReference) return null;
            var type = reader.GetTypeReference((TypeReferenceHandle)parent);
            return reader.GetString(type.Namespace) + "." + reader.GetString(type.Name);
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
