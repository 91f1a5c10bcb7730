using System;

namespace TeldaLin
{
    internal static class NativeSocket
    {
        /// <summary>
        /// True where sockaddr values follow the Unix layout, in which IPv6 is family 10.
        /// </summary>
        public static readonly bool UnixMode = !OperatingSystem.IsWindows();
    }
}
