/*
 * A single leaderboard row: the board fills its text fields and ghost id and may assign its
 * callbacks. The public On methods call the matching callback when one is set. Replay and opponent
 * calls also require a ghost id of 0 or more, so a row left at the default of -1, such as the
 * load-more row, ignores them.
 */
using TMPro;

using UnityEngine;

namespace TeldaLin
{
    public class LeaderBoardEntry : MonoBehaviour
    {
        public TextMeshProUGUI posText;
        public TextMeshProUGUI nickText;
        public TextMeshProUGUI timeText;
        public TextMeshProUGUI lap1TimeText;
        public TextMeshProUGUI lap2TimeText;
        public TextMeshProUGUI lap3TimeText;

        public delegate void OnReplayGhostSelect(int ghostId);
        public OnReplayGhostSelect OnReplayGhostSelected = null;
        public delegate void OnRaceOponentSelect(int ghostId);
        public OnRaceOponentSelect OnRaceOpponentSelected = null;
        public delegate void OnLoadMoreSelect();
        public OnLoadMoreSelect OnLoadMoreSelected = null;

        /// <summary>
        /// -1 marks a row that has no ghost to replay or race.
        /// </summary>
        public int ghostId = -1;

        public void OnReplayGhost()
        {
            if (OnReplayGhostSelected != null && ghostId > -1)
            {
                OnReplayGhostSelected(ghostId);
            }
        }

        public void OnRaceOpponent()
        {
            if (OnRaceOpponentSelected != null && ghostId > -1)
            {
                OnRaceOpponentSelected(ghostId);
            }
        }

        public void OnLoadMore()
        {
            if (OnLoadMoreSelected != null)
            {
                Debug.Log("OnLoadMore");
                OnLoadMoreSelected();
            }
        }
    }
}
