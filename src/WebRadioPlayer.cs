using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// Plays a web radio stream through its audio source.
    /// </summary>
    public class WebRadioPlayer : MonoBehaviour
    {
        public AudioSource audioSource;
        private string url = "";

        /// <summary>
        /// A new stream address restarts the playback; an empty one stops it.
        /// </summary>
        public string Url
        {
            get { return url; }
            set
            {
                url = value;
                audioSource.Stop();
                if (url != "")
                {
                    audioSource.Play();
                }
            }
        }

        public float Volume
        {
            set { audioSource.volume = value; }
        }
    }
}
