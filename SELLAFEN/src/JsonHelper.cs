using System.IO;
using Newtonsoft.Json;

namespace SELLAFEN
{
    /// <summary>Reads and writes an object as a JSON file; type names are kept so derived objects come back as they were.</summary>
    public static class JsonHelper
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Formatting = Formatting.Indented,
        };

        /// <summary>The object in the file, or the type's default when there is no file.</summary>
        public static T Read<T>(string path)
        {
            if (!File.Exists(path))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), settings);
        }

        public static void Save<T>(T value, string path)
        {
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.WriteAllText(path, JsonConvert.SerializeObject(value, typeof(T), settings));
        }
    }
}
