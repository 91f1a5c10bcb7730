using System.Reflection;

namespace TeldaLin
{
    /// <summary>
    /// The build's version, as the build file sets it.
    /// </summary>
    public static class Version
    {
        public static string VersionString()
        {
            return typeof(Version).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
        }
    }
}
