namespace TeldaLin
{
    /// <summary>
    /// A track picked in the menu list: a local file (path) or an online track (id).
    /// </summary>
    [System.Serializable]
    public class TrackSelectionData
    {
        public int id = -1;
        public string name = "";
        public string path = "";
        public bool isLocal = false;
        public bool isEditorNew = false;
        public bool isOfficial = false;
    }
}
