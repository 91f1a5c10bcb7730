/*
 * Builds GET requests for the track list, a single track and a track's leaderboard, and maps each
 * JSON answer onto the nested response classes below. Each public method only assembles its URL
 * from apiUrl and its arguments and hands it to Get. Get sends it through the one HttpClient
 * shared by all calls, with the token as a bearer Authorization header. The response classes match
 * the JSON by field name, so renaming a field stops it from being filled.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// Requests to the web API and the responses they give. A failed request (no answer, an error
    /// status or bad JSON) gives a response with success == false and no data.
    /// </summary>
    public static class WebApi
    {
        [Serializable]
        public class ApiTrackListResponse
        {
            public bool success;
            public ApiTrackListData data;
        }

        [Serializable]
        public class ApiTrackListData
        {
            public List<ApiTrack> tracks;
        }

        [Serializable]
        public class ApiTrack
        {
            public int id;
            public string name;
            public bool official;
        }

        [Serializable]
        public class ApiTrackResponse
        {
            public bool success;
            public ApiTrackData data;
        }

        [Serializable]
        public class ApiTrackData
        {
            public ApiTrackFile trackData;
        }

        /// <summary>
        /// data is the track file's text.
        /// </summary>
        [Serializable]
        public class ApiTrackFile
        {
            public string data;
        }

        [Serializable]
        public class ApiTrackLeaderBoardResponse
        {
            public bool success;
            public ApiTrackLeaderBoardData data;
        }

        [Serializable]
        public class ApiTrackLeaderBoardData
        {
            public List<ApiRaceTime> trackLeaderBoard;
        }

        [Serializable]
        public class ApiRaceTime
        {
            public int ghostId;
            public string nickName;
            public double time;
            public double timeLap1;
            public double timeLap2;
            public double timeLap3;
        }

        /// <summary>
        /// One client serves every request, and the token goes on each request message rather than
        /// on the client's default headers, so calls with different tokens don't share one.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// sceneId and userId -1 mean all; filter is a part of the name (empty = all).
        /// </summary>
        public static Task<ApiTrackListResponse> GetTrackList(string apiUrl, string token, int sceneId, int userId, string filter, int offset, int limit)
        {
            // Only filter is escaped, so "a b" becomes "a%20b". A null filter makes
            // EscapeDataString throw here, before Get's catch, so the caller gets that exception
            // instead of a failed response.
            return Get<ApiTrackListResponse>(apiUrl + "/tracks?sceneId=" + sceneId + "&userId=" + userId + "&filter=" + Uri.EscapeDataString(filter) + "&offset=" + offset + "&limit=" + limit, token);
        }

        public static Task<ApiTrackResponse> GetTrack(string apiUrl, string token, int id)
        {
            return Get<ApiTrackResponse>(apiUrl + "/tracks/" + id, token);
        }

        public static Task<ApiTrackLeaderBoardResponse> GetTrackLeaderBoard(string apiUrl, string token, int trackId, int offset, int limit)
        {
            return Get<ApiTrackLeaderBoardResponse>(apiUrl + "/tracks/" + trackId + "/leaderboard?offset=" + offset + "&limit=" + limit, token);
        }

        /// <summary>
        /// The new() constraint lets every failure path return a fresh T, whose success field is
        /// false by default.
        /// </summary>
        private static async Task<T> Get<T>(string url, string token) where T : new()
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                HttpResponseMessage response = await client.SendAsync(request);
                // Any status outside 200 to 299 throws here and so ends in the catch.
                response.EnsureSuccessStatusCode();
                // An empty body or the JSON literal null deserializes to null and is also turned
                // into a default T.
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync()) ?? new T();
            }
            catch (Exception e)
            {
                Debug.Log("WebApi request " + url + " failed: " + e.Message);
                return new T();
            }
        }
    }
}
