using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// Lets an update through at most updatesPerSecond times a second of game time.
    /// </summary>
    public class UpdateRateLimiter
    {
        double interval;
        double lastUpdate = double.NegativeInfinity;

        public UpdateRateLimiter(float updatesPerSecond)
        {
            interval = 1.0 / updatesPerSecond;
        }

        public bool update()
        {
            if (Time.timeAsDouble - lastUpdate < interval)
            {
                return false;
            }
            lastUpdate = Time.timeAsDouble;
            return true;
        }
    }
}
