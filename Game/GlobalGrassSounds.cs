/*
 * Holds the grass collision clips and their volume for other code, exposed through a static
 * Instance that each Awake overwrites with the latest object.
 */
using UnityEngine;

public class GlobalGrassSounds : MonoBehaviour {

    [SerializeField]
    AudioClip[] collisionSounds;
    [SerializeField, Range(0f, 1f)]
    float volume;
    public static GlobalGrassSounds Instance { get; private set; }
    public AudioClip[] CollisionSounds { get { return collisionSounds; } }
    public float Volume { get { return volume; } }

    private void Awake()
    {
        Instance = this;
    }

}
