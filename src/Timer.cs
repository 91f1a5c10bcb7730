namespace TeldaLin
{
    /// <summary>
    /// Counts down in the caller's Update; Update returns true once each time the time runs out.
    /// </summary>
    public class Timer
    {
        float duration = 0.0f;
        float remaining = 0.0f;
        bool running = false;
        bool oneShot = true;

        /// <summary>
        /// Starts over with the given time; a timer that is not one-shot starts again each time it
        /// runs out.
        /// </summary>
        public void Start(float seconds, bool oneShot)
        {
            duration = seconds;
            remaining = seconds;
            this.oneShot = oneShot;
            running = true;
        }

        public bool Update(float dt)
        {
            if (!running)
            {
                return false;
            }

            remaining -= dt;
            if (remaining > 0.0f)
            {
                return false;
            }

            running = !oneShot;
            remaining += duration;
            return true;
        }
    }
}
