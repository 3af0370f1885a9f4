using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

/// <summary>
/// Controls the playing of a sound
/// </summary>
[LinkedDocumentation("https://docs.example/event-triggers/sound-clip")]
public class SoundClipEventTrigger : EventTrigger
{



    [SerializeField()]
    [Tooltip("A collection of sound clips to randomly choose from")]
    private List<AudioClip> soundClips;

    [SerializeField()]
    [Tooltip("Whether this should trigger the sound immediatly")]
    private bool TriggerImmediatly;

    [SerializeField()]
    [Tooltip("The volume to play the sound at")]
    private float volume = 1f;

    [SerializeField()]
    [Tooltip("Whether the sound should only be played once or played each time the event triggers")]
    private bool FireOnce = true;

    [SerializeField()]
    [Tooltip("Whether the clip should loop endlessly after being triggered")]
    private bool Loop;

    [SerializeField()]
    [Tooltip("Scale volume based on the distance to the player")]
    private bool ScalePlayerDistance = true;

    private bool fired;
    private AudioMixer mixer;
    private AudioSource currentSource;
    private float lastPlayedTime;
    private float clipTime;

    public List<AudioClip> SoundClips
    {
        get { return soundClips; }
        set { soundClips = value; }
    }

    public bool scalePlayerDistance
    {
        get { return ScalePlayerDistance; }
        set { ScalePlayerDistance = value; }
    }

    #region Unity Functions

    private void Awake()
    {
        // The mixer is loaded from Resources as LevelAudio; the as cast leaves it null if that
        // asset is not an AudioMixer.
        UnityEngine.Object mixerObject = Resources.Load("LevelAudio");
        this.mixer = mixerObject as AudioMixer;

        // Only the first clip's length is used, and only as a replay lockout when the list holds
        // exactly one clip.
        clipTime = soundClips == null || soundClips.Count <= 0 ? 0 : soundClips[0].length;
    }

    protected override void Start()
    {
        base.Start();

        // Runs after base.Start, so the event subscription already exists when the immediate play
        // happens.
        if (TriggerImmediatly)
            Action();

        // A non-looping trigger disables itself, which stops Update; Action still runs when the
        // event fires.
        if (!Loop)
            this.enabled = false;
    }

    public override void Action()
    {
        // An empty list plays nothing and leaves fired false.
        if (soundClips.Count > 0)
        {
            if (FireOnce && !fired)
            {
                PlayClip();
            }

            if (!FireOnce)
            {
                PlayClip();
            }

            // fired is set on every call, but only FireOnce reads it.
            fired = true;
        }
    }


    /// <summary>
    /// Only a looping source is stopped, and it is released only if it is still playing.
    /// </summary>
    private void OnDisable()
    {
        if (Loop)
        {
            if (currentSource != null)
            {
                if (currentSource.isPlaying)
                {
                    //Stop the current playing clip and release the audio effect
                    currentSource.Stop();
                    AudioEffectRecycler.Instance.ReleaseAudioEffect(currentSource.gameObject);
                    this.currentSource = null;
                }
            }
        }

    }

    private void Update()
    {
        if (Loop && scalePlayerDistance)
        {
            if (currentSource != null)
            {
                float dist = Vector2.Distance(this.transform.position, PlayerInfo.Instance.PlayerCenterPoint);

                // InverseLerp(50, 0, d) gives 1 at distance 0, 0.5 at 25 and 0 at 50 or more.
                float fallOff = Mathf.InverseLerp(50, 0, dist);
                currentSource.volume = volume * fallOff;
            }
        }
    }

    /// <summary>
    /// Plays a clip in the sound clips array
    /// </summary>
    private void PlayClip()
    {
        try
        {
            if (soundClips.Count == 1)
            {
                // With one 2 second clip, a second trigger 1.5 seconds after the first is skipped.
                if (Time.time - lastPlayedTime < clipTime)
                {
                    //Only play if the clip isn't already playing
                    return;
                }
            }

            //Record when this clip was last played
            lastPlayedTime = Time.time;

            // The integer Random.Range excludes its upper bound, so i runs from 0 to Count - 1.
            int i = Random.Range(0, Mathf.Max(0, soundClips.Count));

            //If we wish to scale the sound off based on the players position, we will do that here. Note that this is calculated differently
            //then how the source scaling would be handled. Yes, it's a bit redundant but it works as we want it!
            float scaledVolume = volume;
            if (scalePlayerDistance)
            {
                float dist = Vector2.Distance(this.transform.position, PlayerInfo.Instance.PlayerCenterPoint);
                float fallOff = Mathf.InverseLerp(50, 0, dist);

                scaledVolume *= fallOff;
            }

            //Play the clip at the camera
            currentSource = AudioUtilities.PlayClipAtPoint(soundClips[i], Camera.main.transform.position, scaledVolume, false, Loop);

            //Assign it to the correct mixer
            string groupName = "MasterGroup";
            AudioSource source = GetComponent<AudioSource>();
            if (source != null && source.outputAudioMixerGroup != null)
            {
                source.outputAudioMixerGroup = this.mixer.FindMatchingGroups(groupName)[0];
            }

        }
        catch (System.Exception e)
        {
            // Errors are logged and not rethrown, so a failed sound does not stop the caller.
            Debug.LogError("Sound failed: " + e.Message);
        }
    }

    #endregion
}
