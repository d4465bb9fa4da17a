using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the music in and out and plays the named sound effects; one instance lives across scenes.
/// </summary>
public class AudioController : MonoBehaviour
{
    public static AudioController Instance;

    public AudioSource musicSource;
    public AudioSource effectSource;
    public AudioClip[] soundEffects;

    private Coroutine fade;

    private void Awake()
    {
        // The copy that each level holds destroys itself once the first one lives.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void FadeIn(float duration, float volume)
    {
        if (!musicSource.isPlaying)
        {
            musicSource.volume = 0f;
            musicSource.Play();
        }
        StartFade(volume, duration);
    }

    public void FadeOut(float duration)
    {
        StartFade(0f, duration);
    }

    public void PlaySoundEffect(string name, float volume)
    {
        foreach (AudioClip clip in soundEffects)
        {
            if (clip.name == name) effectSource.PlayOneShot(clip, volume);
        }
    }

    // A new fade stops the one still running.
    private void StartFade(float volume, float duration)
    {
        if (fade != null) StopCoroutine(fade);
        fade = StartCoroutine(Fade(volume, duration));
    }

    private IEnumerator Fade(float volume, float duration)
    {
        float start = musicSource.volume;
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            musicSource.volume = Mathf.Lerp(start, volume, t / duration);
            yield return null;
        }
        musicSource.volume = volume;
    }
}
