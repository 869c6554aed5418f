// Stand-in for the T2 SDK's configuration object: sections of key=value settings kept as an ini file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace T2Sdk
{
    public sealed class T2Config
    {
        private readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Reads an ini file; a file that is missing or holds no "key=value" lines leaves the settings empty.</summary>
        public void Load(string path)
        {
            sections.Clear();
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
            string section = "";
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2).Trim();
                else if (line.Length > 0 && !line.StartsWith(";") && !line.StartsWith("#") && line.IndexOf('=') > 0)
                {
                    SetString(section, line.Substring(0, line.IndexOf('=')).Trim(), line.Substring(line.IndexOf('=') + 1).Trim());
                }
            }
        }

        public void Save(string path)
        {
            var text = new StringBuilder();
            foreach (var section in sections)
            {
                text.AppendLine($"[{section.Key}]");
                foreach (var pair in section.Value) text.AppendLine($"{pair.Key}={pair.Value}");
            }
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(path, text.ToString());
        }

        public string GetString(string section, string key, string defaultValue)
        {
            return sections.TryGetValue(section ?? "", out var keys) && keys.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public void SetString(string section, string key, string value)
        {
            if (!sections.TryGetValue(section ?? "", out var keys)) sections[section ?? ""] = keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            keys[key] = value ?? "";
        }
    }
}
