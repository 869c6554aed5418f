/*
 * Persists typed data to JSON or XML files and reads it back, treating a missing or unreadable
 * file as the type's default instead of an error. Every JSON file wraps its payload in a
 * DataHelperJson record stamped with the save day as yyyyMMdd text. Loaders use that stamp either
 * to drop data not saved today or to hand the day back to the caller. The tool variants also
 * mirror each file under "Data" into "DataBackup" and, on a failed read, retry the mirror through
 * the plain loaders. DeepCopy reuses the JSON round trip to clone objects.
 */
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;

namespace Bribebex.PTrade.Core
{
    public static class DataHelper
    {
        /// <summary>
        /// Key of a tool's per-user monitor list in the user config (018's limit-up chase): a key into the program's
        /// own settings, its own name; the shipped settings hold no value under it.
        /// </summary>
        public const string UserKeyFormat = "DataHelper/UserKeyFormat";

        /// <summary>
        /// Deserializes the wrapper and returns its Data. With dateFlag, a file whose Date is not
        /// today's yyyyMMdd yields default, so day-scoped data stops loading once the local date
        /// changes. Read and parse errors are logged and also yield default, so callers cannot tell
        /// a missing file from a corrupt one.
        /// </summary>
        public static T LoadUserJsonData<T>(string path, bool dateFlag = false, TypeNameHandling typeNameHandling = TypeNameHandling.None)
        {
            if (!File.Exists(path))
            {
                return default(T);
            }
            try
            {
                using (StreamReader file = new StreamReader(path))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    // For object[] payloads saved with Auto, reading with Auto restores each
                    // element's type from its $type entry.
                    serializer.TypeNameHandling = typeNameHandling;
                    serializer.Formatting = Formatting.Indented;

                    using (JsonReader reader = new JsonTextReader(file))
                    {
                        DataHelperJson<T> json = serializer.Deserialize<DataHelperJson<T>>(reader);
                        if (dateFlag)
                        {
                            if (json.Date != DateTime.Now.ToString("yyyyMMdd"))
                            {
                                return default(T);
                            }
                        }
                        return json.Data;
                    }
                }
            }
            catch (Exception e)
            {
                UcfContext.LogException(e, string.Format("读取Json文件，路径：{0}", path));
                return default(T);
            }
        }

        /// <summary>
        /// Never filters by day; the saved Date is parsed into date instead. date stays 0 when the
        /// file is missing or when reading or parsing fails, since int.Parse throws before the
        /// assignment.
        /// </summary>
        public static T LoadUserJsonData<T>(string path, out int date, TypeNameHandling typeNameHandling = TypeNameHandling.None)
        {
            date = 0;
            if (!File.Exists(path))
            {
                return default(T);
            }
            try
            {
                using (StreamReader file = new StreamReader(path))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.TypeNameHandling = typeNameHandling;
                    serializer.Formatting = Formatting.Indented;

                    using (JsonReader reader = new JsonTextReader(file))
                    {
                        DataHelperJson<T> json = serializer.Deserialize<DataHelperJson<T>>(reader);
                        date = int.Parse(json.Date);
                        return json.Data;
                    }
                }
            }
            catch (Exception e)
            {
                UcfContext.LogException(e, string.Format("读取Json文件，路径：{0}", path));
                return default(T);
            }
        }
        /// <summary>
        /// Reads files written by the params object[] save, whose Auto type names let each element
        /// come back as its own type.
        /// </summary>
        public static object[] LoadUserJsonData(string path, bool dateFlag = false)
        {
            return LoadUserJsonData<object[]>(path, dateFlag, TypeNameHandling.Auto);
        }

        /// <summary>
        /// Matches the first loader except that it reads the whole file into a string and
        /// deserializes it with the given converters instead of the type-name setting.
        /// </summary>
        public static T LoadLoadUserJsonData<T>(string path, bool dateFlag = false, params JsonConverter[] converters)
        {
            if (!File.Exists(path))
            {
                return default(T);
            }
            try
            {
                using (StreamReader file = new StreamReader(path))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    DataHelperJson<T> json = JsonConvert.DeserializeObject<DataHelperJson<T>>(file.ReadToEnd(), converters);
                    if (dateFlag)
                    {
                        if (json.Date != DateTime.Now.ToString("yyyyMMdd"))
                        {
                            return default(T);
                        }
                    }
                    return json.Data;
                }
            }
            catch (Exception e)
            {
                UcfContext.LogException(e, string.Format("读取Json文件，路径：{0}", path));
                return default(T);
            }
        }

        /// <summary>
        /// Returns null rather than default on a missing or unreadable file, with date left at 0.
        /// Otherwise it returns the payload as an untyped object[] built under the given
        /// converters.
        /// </summary>
        public static object[] LoadLoadUserJsonData(string path, out int date, params JsonConverter[] converters)
        {
            date = 0;
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                using (StreamReader file = new StreamReader(path))
                {
                    DataHelperJson<object[]> json = JsonConvert.DeserializeObject<DataHelperJson<object[]>>(file.ReadToEnd(), converters);
                    date = int.Parse(json.Date);
                    return json.Data;
                }
            }
            catch (Exception e)
            {
                UcfContext.LogException(e, string.Format("读取Json文件，路径：{0}", path));
                return null;
            }
        }

        /// <summary>
        /// Returns false only for null data; IO failures are not caught here and reach the caller.
        /// The file is overwritten whole. date 0 stamps today's yyyyMMdd, and any other value is
        /// written as its digits, so a rewrite can keep an earlier day's stamp.
        /// </summary>
        public static bool SaveUserJsonData<T>(string path, T data, TypeNameHandling typeNameHandling = TypeNameHandling.None, int date = 0)
        {
            if (data == null)
            {
                return false;
            }
            string folderPath = Path.GetDirectoryName(path);
            // A bare file name lies in the current folder: there is no folder to create.
            if (folderPath != string.Empty && !Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            JsonSerializer serializer = new JsonSerializer();
            serializer.TypeNameHandling = typeNameHandling;
            serializer.Formatting = Formatting.Indented;

            using (StreamWriter file = new StreamWriter(path))
            {
                DataHelperJson<T> json = new DataHelperJson<T>
                {
                    Data = data
                };
                if (date == 0)
                {
                    json.Date = DateTime.Now.ToString("yyyyMMdd");
                }
                else
                {
                    json.Date = date.ToString();
                }
                serializer.Serialize(file, json);
            }
            return true;
        }

        /// <summary>
        /// Stores the arguments as one object[] with Auto type names so LoadUserJsonData(path) can
        /// rebuild each element's type. A null or empty argument list returns false without
        /// touching the file.
        /// </summary>
        public static bool SaveUserJsonData(string path, params object[] para)
        {
            if (para == null || para.Count() == 0)
            {
                return false;
            }
            return SaveUserJsonData<object[]>(path, para, TypeNameHandling.Auto);
        }

        /// <summary>
        /// Same as above, with an explicit date stamp and type-name setting.
        /// </summary>
        public static bool SaveUserJsonData(string path, int date = 0, TypeNameHandling typeNameHandling = TypeNameHandling.Auto, params object[] para)
        {
            if (para == null || para.Count() == 0)
            {
                return false;
            }
            return SaveUserJsonData<object[]>(path, para, typeNameHandling, date);
        }

        /// <summary>
        /// Returns null when the file is missing, after a logged deserialization failure, or when
        /// the root object does not cast to T.
        /// </summary>
        public static T LoadUserXMLData<T>(string path) where T : class
        {
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                using (StreamReader file = new StreamReader(path))
                {
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                    return serializer.Deserialize(file) as T;
                }
            }
            catch (Exception e)
            {
                UcfContext.LogException(e, string.Format("读取XML文件，路径：{0}", path));
                return default(T);
            }
        }

        /// <summary>
        /// Unlike the JSON save, failures here are caught, logged and reported as false.
        /// </summary>
        public static bool SaveUserXMLData<T>(string path, T data)
        {
            if (data == null)
            {
                return false;
            }
            try
            {
                string folderPath = Path.GetDirectoryName(path);
                if (folderPath != string.Empty && !Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                using (StreamWriter file = new StreamWriter(path))
                {
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                    serializer.Serialize(file, data);
                    file.Close();
                }
                return true;
            }
            catch (Exception e)
            {
                UcfContext.LogException(e, string.Format("保存XML文件，路径：{0}", path));
                return false;
            }
        }

        /// <summary>
        /// Clones by serializing to JSON and back with Json.NET's default settings, so only what
        /// those settings serialize survives, and objects shared inside the graph come back as
        /// separate copies. A failed round trip is logged and yields default.
        /// </summary>
        public static T DeepCopy<T>(T data)
        {
            if (data == null)
            {
                return default(T);
            }
            T copyData;
            try
            {
                copyData = JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(data));
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                copyData = default(T);
            }
            return copyData;
        }


        /// <summary>
        /// Works like LoadUserJsonData with dateFlag, but a failed read of a path starting with
        /// "Data" retries the mirror under DataBackup. For example, "Data\Tool\a.json" drops its
        /// first five characters and becomes "DataBackup\Tool\a.json". A missing primary file
        /// returns default without trying the mirror. The retry uses the plain loader, so a failing
        /// mirror ends in default with no further retry.
        /// </summary>
        public static T LoadUserToolJsonData<T>(string path, bool dateFlag = false, TypeNameHandling typeNameHandling = TypeNameHandling.None)
        {
            if (!File.Exists(path))
            {
                return default(T);
            }
            try
            {
                using (StreamReader file = new StreamReader(path))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.TypeNameHandling = typeNameHandling;
                    serializer.Formatting = Formatting.Indented;

                    using (JsonReader reader = new JsonTextReader(file))
                    {
                        DataHelperJson<T> json = serializer.Deserialize<DataHelperJson<T>>(reader);
                        if (dateFlag)
                        {
                            if (json.Date != DateTime.Now.ToString("yyyyMMdd"))
                            {
                                return default(T);
                            }
                        }
                        return json.Data;
                    }
                }
            }
            catch (Exception e)
            {
                UcfContext.LogException(e, string.Format("读取Json文件，路径：{0}", path));
                if (path.Substring(0, 4).Equals("Data"))
                {
                    return LoadUserJsonData<T>(string.Format(@"DataBackup\{0}", path.Substring(5, path.Length - 5)), dateFlag, typeNameHandling);
                }
                else
                {
                    return default(T);
                }
            }
        }

        /// <summary>
        /// Writes path first. For paths starting with "Data", it then writes the same data and
        /// stamp to the DataBackup mirror, built as in the loader. Both writes run, and the result
        /// is true only if both returned true.
        /// </summary>
        public static bool SaveUserToolJsonData<T>(string path, T data, TypeNameHandling typeNameHandling = TypeNameHandling.None, int date = 0)
        {
            bool f1 = SaveUserJsonData(path, data, typeNameHandling, date);
            if (!path.Substring(0, 4).Equals("Data"))
            {
                return f1;
            }
            bool f2 = SaveUserJsonData(string.Format(@"DataBackup\{0}", path.Substring(5, path.Length - 5)), data, typeNameHandling, date);
            if (!(f1 & f2))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Data saved on a day before lastDate is not loaded; otherwise lastDate becomes the day it was saved.
        /// </summary>
        public static T LoadUserToolJsonData<T>(string path, ref DateTime lastDate, TypeNameHandling typeNameHandling = TypeNameHandling.None)
        {
            // Goes through the out-date loader below, so the DataBackup fallback applies. A
            // missing or failed file leaves date at 0, which fails the exact parse, so default is
            // returned and lastDate is left as it was.
            var data = LoadUserToolJsonData<T>(path, out int date, typeNameHandling);
            // Comparing with lastDate.Date ignores its time of day, so data saved on the same day
            // as lastDate still loads.
            if (!DateTime.TryParseExact(date.ToString(), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime saved) || saved < lastDate.Date)
            {
                return default(T);
            }
            // saved is midnight of the save day, so lastDate loses any time of day it had.
            lastDate = saved;
            return data;
        }

        /// <summary>
        /// Returns the payload with its saved day in date and falls back to the DataBackup mirror
        /// for "Data" paths. As in the dateFlag variant, the fallback runs only on a read failure,
        /// not on a missing file.
        /// </summary>
        public static T LoadUserToolJsonData<T>(string path, out int date, TypeNameHandling typeNameHandling = TypeNameHandling.None)
        {
            date = 0;
            if (!File.Exists(path))
            {
                return default(T);
            }
            try
            {
                using (StreamReader file = new StreamReader(path))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.TypeNameHandling = typeNameHandling;
                    serializer.Formatting = Formatting.Indented;

                    using (JsonReader reader = new JsonTextReader(file))
                    {
                        DataHelperJson<T> json = serializer.Deserialize<DataHelperJson<T>>(reader);
                        date = int.Parse(json.Date);
                        return json.Data;
                    }
                }
            }
            catch (Exception e)
            {
                UcfContext.LogException(e, string.Format("读取Json文件，路径：{0}", path));
                if (path.Substring(0, 4).Equals("Data"))
                {
                    return LoadUserJsonData<T>(string.Format(@"DataBackup\{0}", path.Substring(5, path.Length - 5)), out date, typeNameHandling);
                }
                else
                {
                    return default(T);
                }
            }
        }

    }

    /// <summary>
    /// On-disk shape of every JSON file here: Date holds the save day as yyyyMMdd text and Data
    /// holds the payload.
    /// </summary>
    internal class DataHelperJson<T>
    {
        public string Date { get; set; }

        public T Data { get; set; }
    }
}
