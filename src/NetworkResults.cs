/*
 * Shows a results table for networked players. UpdateResult stores or overwrites each client's
 * nickname, race time and lap times under its client id, but it does not redraw. UpdateView
 * rebuilds the rows: SortResults first ranks the clients into a position-to-client map, then one
 * row per position shows the position, a shortened nickname, the total time and up to three lap
 * times. Start, Show and Hide all call Clear, which drops the stored data and empties the table,
 * so results must be fed in again after Show.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using UnityEngine;

namespace TeldaLin
{
    public class NetworkResultEntry : MonoBehaviour
    { 
        public TMPro.TextMeshProUGUI posText;
        public TMPro.TextMeshProUGUI nickText;
        public TMPro.TextMeshProUGUI timeText;
        public TMPro.TextMeshProUGUI lap1TimeText;
        public TMPro.TextMeshProUGUI lap2TimeText;
        public TMPro.TextMeshProUGUI lap3TimeText;
    };

    public class NeworkResultData{
        public string nickName = "";
        public List<double> lapTimes = new List<double>();
        /// <summary>
        /// A value of -1 means no race time yet; the view shows "-" for any time of 0 or less.
        /// </summary>
        public double raceTime = -1;
    };

    public class NetworkResults : MonoBehaviour
    {
        public GameObject panel;
        public NetworkResultEntry entryEvenPrefab;
        public NetworkResultEntry entryOddPrefab;
        public GameObject contentList;

        public Dictionary<uint, NeworkResultData> mNetworkResultDatas = new Dictionary<uint, NeworkResultData>();
        public Dictionary<int, uint> mPosToClientIdMap = new Dictionary<int, uint>();

        // Start is called before the first frame update
        void Start()
        {
            Clear();
        }
        public void Show()
        {
            panel.SetActive(true);
            Clear();
        }
        public void Hide()
        {
            panel.SetActive(false);
            Clear();
        }
        public void Clear()
        {
            mPosToClientIdMap = new Dictionary<int, uint>();
            mNetworkResultDatas = new Dictionary<uint, NeworkResultData> ();
            ClearScrollRect();
            UpdateView();
        }

        public void UpdateResult(NetworkQuad nq)
        {
            if(mNetworkResultDatas.ContainsKey(nq.clientId)){
                mNetworkResultDatas[nq.clientId].nickName = nq.nickName;
                mNetworkResultDatas[nq.clientId].raceTime = nq.raceTime;
                mNetworkResultDatas[nq.clientId].lapTimes = nq.lapTimes;
            }
            else
            {
                NeworkResultData nrd = new NeworkResultData();
                nrd.nickName = nq.nickName;
                nrd.raceTime = nq.raceTime;
                nrd.lapTimes = nq.lapTimes;
                mNetworkResultDatas[nq.clientId] = nrd;
            }
        }

        public void UpdateView()
        {
            // clear scrollview
            ClearScrollRect();
            // sort according to current times
            SortResults();
            // create template entries according to current map
            foreach (int pos in mPosToClientIdMap.Keys)
            {
                uint clientId = mPosToClientIdMap[pos];
                NeworkResultData nrd = mNetworkResultDatas[clientId];
                // Rows alternate between the two prefabs by position parity.
                GameObject tEntryObj = Instantiate(pos % 2 == 0 ? entryEvenPrefab.gameObject: entryOddPrefab.gameObject, contentList.transform);
                NetworkResultEntry tEntry = tEntryObj.GetComponent<NetworkResultEntry>();

                tEntry.posText.text = FormatPos(pos);
                tEntry.nickText.text = FormatNick(nrd.nickName);
                if (nrd.raceTime > 0.0){
                    tEntry.timeText.text = TimeToString(nrd.raceTime);
                }
                else
                {
                    tEntry.timeText.text = "-";
                }
                // Only the first three laps are shown, and missing laps show "-".
                if (nrd.lapTimes.Count > 0)
                {
                    tEntry.lap1TimeText.text = "1." + TimeToString(nrd.lapTimes[0]);
                }
                else
                {
                    tEntry.lap1TimeText.text = "1. -";
                }
                if (nrd.lapTimes.Count > 1)
                {
                    tEntry.lap2TimeText.text = "2." + TimeToString(nrd.lapTimes[1]);
                }
                else
                {
                    tEntry.lap2TimeText.text = "2. -";
                }
                if (nrd.lapTimes.Count > 2)
                {
                    tEntry.lap3TimeText.text = "3." + TimeToString(nrd.lapTimes[2]);
                }
                else
                {
                    tEntry.lap3TimeText.text = "3. -";
                }

            }

        }

        /// <summary>
        /// Ranks clients by lap times alone, so raceTime has no effect on the order.
        /// </summary>
        public void SortResults()
        {
            // order by lap-count and total time
            List<uint> sortedClientIds = mNetworkResultDatas.Keys.OrderBy(key =>
            {
                NeworkResultData nrd = mNetworkResultDatas[key];

                    int lapCount = nrd.lapTimes.Count;
                    double totalTime = nrd.lapTimes.Sum();
                    // More laps rank first, and then the smaller lap sum ranks first. Example: 3
                    // laps summing 90 s give -29910, which sorts ahead of 2 laps summing 50 s at
                    // -19950. The lap count decides only while the lap sums stay under 10000 s.
                    return -lapCount * 10000.0 + totalTime;
            }).ToList();

            // clear map and reinsert sorted keys
            mPosToClientIdMap.Clear();
            for (int i = 0; i < sortedClientIds.Count; i++)
            {
                // Positions are 0-based here, and FormatPos adds 1 for display.
                mPosToClientIdMap[i] = sortedClientIds[i];
            }
        }
        private string TimeToString(double timeInSec)
        {
            // Example: 125.5 s gives 2 min, 5 s and 500 ms, shown as "02:05:500".
            int min = (int)(timeInSec / 60.0);
            int sec = (int)(timeInSec%60.0);
            int ms = (int)((timeInSec - (int)timeInSec) * 1000.0);
            return string.Format("{0:00}:{1:00}:{2:000}", min, sec, ms);
        }

        private string FormatPos(int index)
        {
            return (index+1).ToString() + ".";
        }

        private string FormatNick(string nick)
        {
            // Names longer than 10 characters are cut to their first 8 characters plus "...",
            // while a 10-character name is shown whole.
            if(nick.Length > 10)
            {
                return nick.Substring (0,8) + "...";
            }
            return nick;
        }

        private void ClearScrollRect()
        {
            // Clear contentList of all buttons
            foreach (Transform t in contentList.transform)
            {
                GameObject.Destroy(t.gameObject);
            }
        }

    }
}
