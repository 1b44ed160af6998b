using UnityEngine;

/// <summary>
/// The scene's sounds; the static calls play a clip once through the current scene's instance and
/// do nothing in a scene without one.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip clipGameStartTrain;
    public AudioClip clipGameFinishTrain;
    public AudioClip clipGameCrash;
    public AudioClip clipQuestBuy;

    private static SoundManager instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        enabled = false;
    }

    private static void Play(System.Func<SoundManager, AudioClip> clip)
    {
        if (instance != null)
            instance.audioSource.PlayOneShot(clip(instance));
    }

    public static void PlayGameStartTrain()
    {
        Play(sm => sm.clipGameStartTrain);
    }

    public static void PlayGameFinishTrain()
    {
        Play(sm => sm.clipGameFinishTrain);
    }

    public static void PlayGameCrash()
    {
        Play(sm => sm.clipGameCrash);
    }

    public static void PlayQuestBuy()
    {
        Play(sm => sm.clipQuestBuy);
    }
}
