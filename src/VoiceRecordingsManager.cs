using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the voice recordings of the language being learned; a clip is named "Speaker sentence".
/// </summary>
public class VoiceRecordingsManager : MonoBehaviour
{
    public static VoiceRecordingsManager instance;
    public List<AudioClip> audioClips = new List<AudioClip>();

    void Awake()
    {
        instance = this;
    }

    public void Init(bool learningEnglish)
    {
        string folder = learningEnglish ? "english" : LocalizationManager.instance.GetLanguage();
        audioClips = Resources.LoadAll<AudioClip>("VoiceRecordings/" + folder + "/").ToList();
    }
}
