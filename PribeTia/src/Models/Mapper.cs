/*
 * Keeps column mappings for each module in DataMapper.json, stored as a JSON list of Mapper
 * objects. GetMapperByMod and SaveMappings both read the whole file through GetMappings.
 * UpdateMapper changes a column value only in memory, so the changed Mapper must be passed to
 * SaveMappings to be kept. SaveMappings replaces the entry with the same ModuleName and rewrites
 * the whole file.
 */
using System.IO;
using System.Text;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace PribeTia.Models
{
    public class Mapper
    {
        public string ModuleName { get; set; }
        public string CollectionName { get; set; }
        public string CollectionKey { get; set; }
        public List<MapperColumns> Columns { get; set; }

        public static Mapper GetMapperByMod(MapperModule mod)
        {
            // get mapping from data mapper object
            List<Mapper> mappedColumns = GetMappings();
            // Matches the enum value's name against ModuleName as written in the JSON; Find
            // returns null when no entry matches.
            Mapper mapper = mappedColumns.Find(t => t.ModuleName == mod.ToString());

            // returns object mapper
            Log4Net.LogDebug("GetMapperByMod mappings:" + mapper.ToJson());
            return mapper;
        }

        private static List<Mapper> GetMappings()
        {
            var json = string.Empty;
            var mappers = new List<Mapper>();

            // load object from json
            using (StreamReader r = new StreamReader("DataMapper.json"))
            {         
                json = r.ReadToEnd();
                // The file is read again on each call, and a missing file throws
                // FileNotFoundException.
                mappers = JsonConvert.DeserializeObject<List<Mapper>>(json);
            }

            return mappers;
        }

        public static void SaveMappings(Mapper mapper)
        {
            // get mapping from data mapper object
            List<Mapper> mappedCollection = GetMappings();

            // replace current mapped
            var list = mappedCollection.FirstOrDefault(i => i.ModuleName == mapper.ModuleName);
            int index = list == null ? -1 : mappedCollection.IndexOf(list);
            // A module that is not already in the file is not added; the method returns without
            // writing.
            if(index != -1)
            {
                mappedCollection[index] = mapper;

                // object to json string
                string json = JsonConvert.SerializeObject(mappedCollection);
                var bytes = new UTF8Encoding(true).GetBytes(json);

                // save new json file
                using (FileStream fs = new FileStream("DataMapper.json", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                {
                    // OpenOrCreate does not truncate the file, so its length is cleared first;
                    // otherwise a shorter JSON would leave old bytes after it.
                    fs.SetLength(0);
                    fs.Write(bytes, 0, bytes.Length);
                }
            }
            
        }

        /// <summary>
        /// Sets the Value of the first column whose Key matches; an unknown key leaves it
        /// unchanged. The same instance is changed in place and returned.
        /// </summary>
        public static Mapper UpdateMapper(Mapper mapper, string key, string value)
        {
            // update new selection
            var mappedColumn = mapper.Columns.FirstOrDefault(t => t.Key == key);
            if(mappedColumn != null)
            {
                mappedColumn.Value = value;
            }

            return mapper;
        }
    }

    public class MapperColumns
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
