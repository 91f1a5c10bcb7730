using System.Collections.Generic;
using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// Plays one of its clips, picked at random, on its audio source.
    /// </summary>
    public class RandomSampler : MonoBehaviour
    {
        public List<AudioClip> clips = new List<AudioClip>();
        public AudioSource audioSource;

        public void PlayRandomSound()
        {
            if (clips.Count == 0)
            {
                return;
            }
            audioSource.PlayOneShot(clips[Random.Range(0, clips.Count)]);
        }
    }
}
