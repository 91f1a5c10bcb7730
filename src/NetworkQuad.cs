using System.Collections.Generic;

namespace TeldaLin
{
    /// <summary>
    /// A racer of an online race as the results table sees it; raceTime is -1 until finished.
    /// </summary>
    public class NetworkQuad
    {
        public uint clientId;
        public string nickName = "";
        public double raceTime = -1;
        public List<double> lapTimes = new List<double>();
    }
}
