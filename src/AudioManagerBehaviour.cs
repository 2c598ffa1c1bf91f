using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the footsteps, the talking voice and recordings, and the UI sounds, each on its own source.
/// </summary>
public class AudioManagerBehaviour : MonoBehaviour
{
    public static AudioManagerBehaviour instance;
    public AudioSource walkingAudioSource;
    public AudioSource talkingAudioSource;
    public AudioSource uiAudioSource;
    public AudioClip playerWalkConcrete;
    public AudioClip playerWalkGrass;
    public AudioClip playerWalkSand;
    public AudioClip talkSound;
    public List<AudioClip> uiSounds = new List<AudioClip>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Plays the UI sound whose clip has this name; an unknown name plays nothing.
    /// </summary>
    public void PlayUiSound(string soundName)
    {
        AudioClip clip = uiSounds.Find(c => c.name == soundName);
        if (clip != null)
        {
            uiAudioSource.PlayOneShot(clip);
        }
    }

    public void PlayTalkSound()
    {
        talkingAudioSource.PlayOneShot(talkSound);
    }

    public void PlayAudioRecording(AudioClip clip)
    {
        talkingAudioSource.clip = clip;
        talkingAudioSource.Play();
    }

    public void StartWalking()
    {
        if (!walkingAudioSource.isPlaying)
        {
            walkingAudioSource.Play();
        }
    }

    public void StopWalking()
    {
        walkingAudioSource.Stop();
    }

    public void UnloadAudio(AudioClip clip)
    {
        if (clip != null && talkingAudioSource.clip == clip)
        {
            talkingAudioSource.Stop();
        }
    }
}
