using System.Threading.Tasks;

namespace TeldaLin
{
    /// <summary>
    /// Online settings and the way to the web API and the race server; lives across scenes.
    /// </summary>
    public class NetworkController : MonoBehaviourSingleton<NetworkController>
    {
        /// <summary>
        /// Base of the web API routes.
        /// </summary>
        public string apiUrl = "http://127.0.0.1:5080/api";
        /// <summary>
        /// The signed-in player's token; empty while not logged in.
        /// </summary>
        public string apiToken = "";
        /// <summary>
        /// When set, Multiplayer connects to this websocket url instead of the host that Connect
        /// names.
        /// </summary>
        public string raceServerUrl = "";

        public Multiplayer mp = new Multiplayer();

        public override bool dontDestroyOnLoad { get { return true; } }

        public bool IsLoggedIn()
        {
            return !string.IsNullOrEmpty(apiToken);
        }

        public Task<WebApi.ApiTrackListResponse> GetTrackList(int sceneId, int userId, string filter, int offset, int limit)
        {
            return WebApi.GetTrackList(apiUrl, apiToken, sceneId, userId, filter, offset, limit);
        }

        public Task<WebApi.ApiTrackResponse> GetTrack(int id)
        {
            return WebApi.GetTrack(apiUrl, apiToken, id);
        }

        public Task<WebApi.ApiTrackLeaderBoardResponse> GetTrackLeaderBoard(int trackId, int offset, int limit)
        {
            return WebApi.GetTrackLeaderBoard(apiUrl, apiToken, trackId, offset, limit);
        }
    }
}
