using UnityEngine;

public static class AudioUtilities
{
    private const float DISTANCE_THRESHOLD = 200f;

    /// <summary> This is a copy of the default Unity function <see cref="AudioSource.PlayClipAtPoint(AudioClip, Vector3)" />
    /// so that we can play our sound clips loud on intantiation.
    /// Plays a clip at a provided position, unless it is too far from the camera horizontally.
    /// </summary>
    /// <param name="clip">Clip to be played.</param>
    /// <param name="position">The position in which the clip will be played.</param>
    /// <param name="volume">Volume of the clip, scaled by the effects volume.</param>
    /// <param name="is3D">Whether the clip is played with full spatial blend.</param>
    /// <param name="loop">Whether the clip loops.</param>
    /// <returns>The playing AudioSource, or null if nothing was played.</returns>
    public static AudioSource PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f, bool is3D = false, bool loop = false)
    {
        //create a new gameobject and adjust the position
        if(clip == null)
        {
            Debug.LogWarning("Attempt to player null clip");
            return null;
        }

        // Silent requests return before a pooled object is taken.
        if(volume <= 0f)
        {
            return null;
        }

        // Only horizontal distance counts. For example, a clip at x 250 with the camera at x 30 is
        // 220 away and is skipped.
        float distance = Mathf.Abs(position.x - Camera.main.transform.position.x);
        if (distance > DISTANCE_THRESHOLD)
        {
            return null;
        }

        GameObject oneShotAudioObject = AudioEffectRecycler.Instance.AllocateNewAudioEffect();
        // Matching the camera's z means spatial distance comes from x and y only.
        position.z = Camera.main.transform.position.z;
        oneShotAudioObject.transform.position = position;

        //setup new audio source
        AudioSource source = oneShotAudioObject.GetComponent<AudioSource>();
        // Each of these is set on every call, so nothing depends on settings left by an earlier
        // use of a reused source.
        source.volume = volume * CustomQuality.Instance.EffectsVolume;
        source.spatialBlend = is3D ? 1f : 0f;
        source.clip = clip;
        source.loop = loop;
        source.Play();

        // Non-looping sources go back to the pool after the clip's length; looping ones stay out
        // until the caller releases them.
        if (!loop)
        {
            LifetimeManager.Instance.DelayedCallback(clip.length, () => AudioEffectRecycler.Instance.ReleaseAudioEffect(oneShotAudioObject));
        }
        return source;
    }
}
