/*
 * Plays one clip at a time through a single AudioSource: each PlaySound stops whatever is playing,
 * then starts the clip for that Sound.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

    public enum Sound { Notification }

    #region Public variables

    public AudioSource audioSource;
    public AudioClip[] clips; // indexed by (int)Sound

    #endregion

    #region Private variables

    static SoundManager managerReference;

    #endregion

    #region Init

    public static SoundManager Find() {
        // The static cache reads as null again once its object is destroyed, so the next call
        // searches anew.
        if (managerReference == null) {
            managerReference = FindObjectOfType<SoundManager>();
        }
        return managerReference;
    }

    #endregion

    #region Sounds

    public void PlaySound(Sound sound) {
        audioSource.Stop();
        audioSource.clip = clips[(int)sound];
        audioSource.Play();
    }

    #endregion
}
