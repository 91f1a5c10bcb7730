using System.IO;
using Newtonsoft.Json;

namespace TeldaLin
{
    /// <summary>
    /// Marks a class whose settings are kept in a JSON file through JsonFileStorage.
    /// </summary>
    public interface IFileStorage
    {
    }

    /// <summary>
    /// Reads and writes objects as JSON files.
    /// </summary>
    public static class JsonFileStorage
    {
        /// <summary>
        /// Fills obj from the file; fields the file lacks keep their values. A missing or broken
        /// file gives false.
        /// </summary>
        public static bool Load<T>(ref T obj, string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }

            try
            {
                JsonConvert.PopulateObject(File.ReadAllText(path), obj);
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        public static void Save<T>(ref T obj, string path)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(obj, Formatting.Indented));
        }
    }
}
