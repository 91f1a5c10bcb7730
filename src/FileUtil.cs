namespace TeldaLin
{
    public static class FileUtil
    {
        /// <summary>
        /// Cuts the name at its last separator, so "quad.v2.json" gives "quad.v2"; a name without
        /// one is kept.
        /// </summary>
        public static string RemoveFileEnding(string name, string separator = ".")
        {
            int index = name.LastIndexOf(separator);
            return index < 0 ? name : name.Substring(0, index);
        }
    }
}
