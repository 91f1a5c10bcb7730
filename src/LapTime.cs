using TMPro;
using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// One row of the lap table: a time and its difference to the best lap.
    /// </summary>
    public class LapTime : MonoBehaviour
    {
        public TextMeshProUGUI timeText;
        public TextMeshProUGUI deltaText;

        /// <summary>
        /// 75.25 s and a delta of -0.5 s show "01:15:250" and "-00:00:500".
        /// </summary>
        public void setTime(double time, double delta)
        {
            timeText.text = TimeToString(time);
            deltaText.text = (delta < 0.0 ? "-" : "+") + TimeToString(System.Math.Abs(delta));
        }

        private string TimeToString(double timeInSec)
        {
            int min = (int)(timeInSec / 60.0);
            int sec = (int)(timeInSec % 60.0);
            int ms = (int)((timeInSec - (int)timeInSec) * 1000.0);
            return string.Format("{0:00}:{1:00}:{2:000}", min, sec, ms);
        }
    }
}
