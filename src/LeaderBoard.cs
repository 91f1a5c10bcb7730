/*
 * Shows a paged online leaderboard for one track and turns taps on its rows into ghost ids for the
 * board's own callbacks. Open stops earlier requests, clears the list and starts a coroutine that
 * asks NetworkController for page 0. On success, AddContent appends one row per race time,
 * numbered by absolute rank, followed by a load-more row when the page came back full. That row
 * calls LoadMoreContent, which requests the next page and appends it the same way. The page field
 * moves forward only after a successful response, so a failed request can be retried from the same
 * place.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace TeldaLin
{
    public class LeaderBoard : MonoBehaviour
    {
        /// <summary>
        /// Signature shared by the board's and each row's replay callback; rows forward their ghost
        /// id through it.
        /// </summary>
        public delegate void OnReplayGhostSelect(int ghostId);
        public OnReplayGhostSelect OnReplayGhostSelected = null;

        public LeaderBoardEntry entryEvenPrefab;
        public LeaderBoardEntry entryOddPrefab;
        public LeaderBoardEntry entryLoadMore;
        public GameObject contentList;

        /// <summary>
        /// Page size: the request offset is page times this, and a page holding exactly this many
        /// rows is taken to mean more may follow.
        /// </summary>
        public int limit = 100;
        /// <summary>
        /// -1 means no track is chosen, and the coroutine then sends no request.
        /// </summary>
        public int onlineTrackId = -1;
        /// <summary>
        /// Index of the last page that loaded successfully; AddContent numbers rows from page *
        /// limit.
        /// </summary>
        public int page = 0;

        public delegate void OnRaceOponentSelect(int ghostId);
        public OnRaceOponentSelect OnRaceOpponentSelected = null;

        /// <summary>
        /// Current load-more row; it is destroyed before the next page is appended, so at most one
        /// exists and it sits last.
        /// </summary>
        public GameObject loadMore = null;

        public void Open(int trackId)
        {
            // Opening resets to the first page and clears entries left from an earlier track,
            // and stops requests still running for it.
            StopAllCoroutines();
            page = 0;
            onlineTrackId = trackId;
            ClearScrollRect();
            StartCoroutine(UpdateLeaderBoardDataAsync());
        }

        /// <summary>
        /// Does nothing unless a track is set and the player is logged in. It polls the request
        /// task once per frame; for example page 2 with limit 100 asks for 100 rows starting at
        /// offset 200.
        /// </summary>
        private IEnumerator UpdateLeaderBoardDataAsync(int pageToLoad = 0)
        {
            if (onlineTrackId != -1 && NetworkController.instance.IsLoggedIn() == true)
            {
                var task = NetworkController.instance.GetTrackLeaderBoard(onlineTrackId, pageToLoad * limit, limit);
                yield return new WaitUntil(() => task.IsCompleted);
                WebApi.ApiTrackLeaderBoardResponse leaderBoardResponse = task.Result;
                if (leaderBoardResponse.success == true)
                {
                    Debug.Log("UpdateLeaderBoardDataAsync GetTrackLeaderBoard success!");
                    // Set before AddContent because AddContent derives rank numbers and row
                    // colours from page.
                    page = pageToLoad;
                    AddContent(leaderBoardResponse);
                }
                else
                {
                    Debug.Log("UpdateLeaderBoardDataAsync GetTrackLeaderBoard failed!");
                }
            }
        }

        /// <summary>
        /// A response with success false adds nothing. Rows are only appended here; Open is what
        /// empties the list.
        /// </summary>
        public void AddContent(WebApi.ApiTrackLeaderBoardResponse leaderBoard)
        {
            if (leaderBoard.success == false)
            {
                return;
            }

            if (loadMore != null)
            {
                Destroy(loadMore);
                loadMore = null;
            }

            // Absolute zero-based rank; for example page 1 with limit 100 starts at 100, and that
            // row shows "101.".
            int idx = page * limit;
            foreach (WebApi.ApiRaceTime raceData in leaderBoard.data.trackLeaderBoard)
            {
                // Even and odd prefabs alternate by absolute rank, so the stripe pattern continues
                // across appended pages.
                LeaderBoardEntry entry = Instantiate(idx % 2 == 0 ? entryEvenPrefab : entryOddPrefab, contentList.transform);

                // The null check happens when the row is built, so a callback assigned later does
                // not reach rows that already exist. The lambda reads the board's field when the
                // row is tapped.
                if (OnReplayGhostSelected != null)
                {
                    entry.OnReplayGhostSelected = (int ghostId) =>
                    {
                        OnReplayGhostSelected(ghostId);
                    };
                }

                if (OnRaceOpponentSelected != null)
                {
                    entry.OnRaceOpponentSelected = (int ghostId) =>
                    {
                        OnRaceOpponentSelected(ghostId);
                    };
                }

                entry.ghostId = raceData.ghostId;
                entry.posText.text = FormatPos(idx);
                entry.nickText.text = FormatNick(raceData.nickName);
                entry.timeText.text = TimeToString(raceData.time);
                entry.lap1TimeText.text = "1." + TimeToString(raceData.timeLap1);
                entry.lap2TimeText.text = "2." + TimeToString(raceData.timeLap2);
                entry.lap3TimeText.text = "3." + TimeToString(raceData.timeLap3);

                idx++;
            }

            // A short page ends the list. If the total is an exact multiple of limit, one more
            // request returns fewer rows and no new button appears.
            if (leaderBoard.data.trackLeaderBoard.Count == limit)
            {
                LeaderBoardEntry entry = Instantiate(entryLoadMore, contentList.transform);
                entry.OnLoadMoreSelected = () =>
                {
                    LoadMoreContent();
                };
                loadMore = entry.gameObject;
            }
        }

        public void LoadMoreContent()
        {
            Debug.Log("LoadMoreContent");
            StartCoroutine(UpdateLeaderBoardDataAsync(page + 1));
        }

        /// <summary>
        /// Splits seconds into minutes, seconds and milliseconds, truncating each part; for example
        /// 75.5 gives 1, 15 and 500, shown as "01:15:500".
        /// </summary>
        private string TimeToString(double timeInSec)
        {
            int min = (int)(timeInSec / 60.0);
            int sec = (int)(timeInSec % 60.0);
            int ms = (int)((timeInSec - (int)timeInSec) * 1000.0);
            return string.Format("{0:00}:{1:00}:{2:000}", min, sec, ms);
        }

        private string FormatPos(int index)
        {
            // Zero-based index 0 is shown as "1.".
            return (index + 1).ToString() + ".";
        }

        private string FormatNick(string nick)
        {
            // Names longer than 20 characters are cut to 18 and get "..." appended, giving 21
            // characters. A name of exactly 20 is kept whole.
            if (nick.Length > 20)
            {
                return nick.Substring(0, 18) + "...";
            }
            return nick;
        }

        private void ClearScrollRect()
        {
            // Unity destroys the objects at the end of the frame, so the children are still
            // present while this loop runs.
            foreach (Transform child in contentList.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }
}
