/*
 * Drives the lap-time display. UpdateTime refreshes the running time, and OnLapFinish adds one row
 * per finished lap showing that lap's time and its difference from the best time stored for the
 * same lap index. Best times are kept per lap index and ClearTimes does not reset them, so later
 * races compare against earlier ones for as long as this component lives.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TeldaLin
{
    public class LapTimeManager : MonoBehaviour
    {
        public LapTime currentLapTimeText;
        public GameObject lapTimePrefab;
        public GameObject lapTimeContent;
        /// <summary>
        /// Last time written to the running display, used to throttle redraws.
        /// </summary>
        double oldTime;
        List<double> bestLapTimes = new List<double>();


        // Use this for initialization
        void Start()
        {
            ClearTimes();
        }

        public void UpdateTime(double time, bool forceUpdate = false)
        {
            // Redraws only when the time has moved by more than 0.25 s or when forced. For
            // example, 10.1 after a shown 10.0 is skipped.
            if (Mathf.Abs((float)(time - oldTime)) > 0.25 || forceUpdate)
            {
                currentLapTimeText.setTime(time, 0.0);
                oldTime = time;
            }
        }

        /// <summary>
        /// Lap is used directly as an index into bestLapTimes, so the list is first padded to lap +
        /// 1 entries.
        /// </summary>
        public void OnLapFinish(int lap, double time, double totalTime)
        {
            // insert a new row into the lap-time table
            EnsureBestLapTimesCount(lap + 1);
            GameObject listElement = Instantiate(lapTimePrefab, lapTimeContent.transform);
            LapTime lapTimeElem = listElement.GetComponent<LapTime>();
            if (lapTimeElem != null)
            {
                double deltaTime = 0.0;
                // A value of -1 marks a lap index with no best time yet, so the first time on that
                // lap shows a delta of 0.
                if (bestLapTimes[lap] > 0.0)
                {
                    deltaTime = time - bestLapTimes[lap];
                }
                lapTimeElem.setTime(time, deltaTime);
            }
            // Update best lap time
            if (bestLapTimes[lap] > time || bestLapTimes[lap] < 0.0)
            {
                bestLapTimes[lap] = time;
            }
        }

        public void OnRaceFinish(double totalTime)
        {
            UpdateTime(totalTime, true);
        }

        public void ClearTimes()
        {
            // remove all old entries
            foreach (Transform child in lapTimeContent.transform)
            {
                GameObject.Destroy(child.gameObject);
            }
            currentLapTimeText.setTime(0.0, 0.0);
        }

        /// <summary>
        /// Pads the list with -1 entries to mark no best yet. For example, asking for 3 entries on
        /// an empty list adds three -1 values.
        /// </summary>
        void EnsureBestLapTimesCount(int maxLapTimes)
        {
            while (bestLapTimes.Count < maxLapTimes)
            {
                bestLapTimes.Add(-1.0);
            }
        }

    }

}
