using DaltaFen.Helper;
using UnityEngine;

/// <summary>
/// Animation event callbacks.
/// </summary>
[LinkedDocumentation("https://docs.example/document/animation-event-callbacks")]
public class AnimationEventCallbacks : MonoBehaviour
{
    /// <summary>
    /// Plays the player side audio clip. (music)
    /// </summary>
    /// <param name="clip">Clip.</param>
    public void PlayerAudioClip(AudioClip clip)
    {
        // The clip plays at the camera position with the last argument false. Play3dAudioClip
        // passes true and uses this object's position instead.
        AudioUtilities.PlayClipAtPoint(clip, Camera.main.transform.position, 1, false);
    }

    /// <summary>
    /// Plays an audio clip globally at a 3d level
    /// </summary>
    /// <param name="clip">Clip.</param>
    public void Play3dAudioClip(AudioClip clip)
    {
        AudioUtilities.PlayClipAtPoint(clip, transform.position, 1, true);
    }

    /// <summary>
    /// Plays a random audio clip
    /// </summary>
    /// <param name="clips">Clips.</param>
    public void PlayRandomAudioClip(AudioClip[] clips)
    {
        // The integer Random.Range excludes its upper bound, so every index from 0 to Length-1 can
        // be picked. An empty array throws.
        AudioUtilities.PlayClipAtPoint(clips[Random.Range(0, clips.Length)], Camera.main.transform.position, 1, false);
    }

    /// <summary>
    /// Loads the scene.
    /// </summary>
    /// <param name="sceneName">Scene name.</param>
    public void LoadScene(string sceneName)
    {
        SceneUtilities.LoadNewScene(0, 1, sceneName, true, false);
    }

    /// <summary>
    /// Freezes plyers during cinematic
    /// </summary>
    public void DisablePlayerReceiveInput()
    {
        // Both trampolines are deactivated before input is turned off.
        PlayerInfo.Instance.PlayerOneData.MovementData.TrampolineController.DeactivateTrampoline();
        PlayerInfo.Instance.PlayerTwoData.MovementData.TrampolineController.DeactivateTrampoline();
        PlayerInfo.Instance.TogglePlayerReceiveInput(false);
    }

    /// <summary>
    /// Enables player input
    /// </summary>
    public void EnablePlayerReceiveInput()
    {
        PlayerInfo.Instance.TogglePlayerReceiveInput(true);
    }

    /// <summary>
    /// Destroys the child gameobject.
    /// </summary>
    /// <param name="childIndex">Child index.</param>
    public void DestoryChildGameobject(int childIndex)
    {
        // Indices at or above childCount are ignored. Negative indices are not checked.
        if (childIndex < transform.childCount)
        {
            Destroy(transform.GetChild(childIndex).gameObject);
        }
    }

    /// <summary>
    /// Plays the next animation in the chain
    /// </summary>
    public void PlayNext()
    {
        // The search includes this object's own Animator. Inactive children are skipped by
        // default.
        Animator[] animators = GetComponentsInChildren<Animator>();

        foreach (Animator animator in animators)
        {
            animator.SetTrigger("next");
        }
    }

    /// <summary>
    /// Plays the music clip.
    /// </summary>
    /// <param name="clipName">Clip name.</param>
    public void PlayMusicClip(string clipName)
    {
        // The new track fades in over 0.5.
        MusicManager.Instance.FadeInNewTrack(clipName, 0.5f, false);
    }

    /// <summary>
    /// Spawns the child prefab.
    /// </summary>
    /// <param name="prefab">Prefab.</param>
    public void SpawnChildPrefab(GameObject prefab)
    {
        PrefabHelper.Instantiate(prefab, gameObject);
    }
}
