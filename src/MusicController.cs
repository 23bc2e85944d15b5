using UnityEngine;

public class MusicController : MonoBehaviour
{
    public bool stop;
    public AudioSource audioSource;

    void Update()
    {
        // stop is set while time is frozen, so the music fades by unscaled time.
        if (stop && audioSource.volume > 0)
            audioSource.volume -= Time.unscaledDeltaTime;
    }
}
