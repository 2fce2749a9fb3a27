/*
 * Plays a looping, non-spatial music clip from this object's AudioSource. It starts the assigned
 * level track on Start and lets other code swap the clip.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PlayerMusic : MonoBehaviour
{
    [SerializeField] private AudioClip levelMusic;

    [Range(0f, 1f)]
    [SerializeField] private float volume = 0.5f;

    private AudioSource _audio;

    private void Awake()
    {
        _audio = GetComponent<AudioSource>();

        // Настраиваем один раз
        _audio.loop = true;
        _audio.playOnAwake = true;      // можно поставить false, если player не на сцене сразу
        _audio.spatialBlend = 0f;       // 0 = 2D (без 3D эффектов)
        _audio.volume = volume;
    }

    private void Start()
    {
        PlayLevelMusic();
    }

    public void PlayLevelMusic()
    {
        if (levelMusic == null) return;

        _audio.clip = levelMusic;
        _audio.Play();
    }

    public void SetMusic(AudioClip clip, bool play = true)
    {
        if (clip == null) return;

        // The clip is also stored as levelMusic, so a later PlayLevelMusic call replays this clip
        // rather than the earlier one.
        levelMusic = clip;
        _audio.clip = clip;

        if (play) _audio.Play();
    }
}
