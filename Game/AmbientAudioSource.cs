/*
 * Plays one clip on a looping, non-spatial AudioSource that it adds at Start. The output volume is
 * the serialized volume times the global effects volume times a distance factor. When
 * scalePlayerDistance is set, Update recomputes that factor every frame from the player center
 * point, stopping the source at 50 units or more and restarting it when closer.
 */
using UnityEngine;


public class AmbientAudioSource : MonoBehaviour {
	
	#region Fields
    [SerializeField]
    AudioClip clip;
    [SerializeField] [Range(0f, 1f)] float volume = 1f;
    [SerializeField]
    bool scalePlayerDistance;
    float scaledVol = 1f;
    AudioSource source;

    PlayerInfo playerInfo;

    #endregion

    #region Properties
    public float Volume
    {
        get { return volume; }
        set { volume = value; UpdateVolume(); }
    }

    public void UpdateVolume()
    {
        // OnValidate and the Volume setter can run before Start has created the source.
        if(source != null)
        {
            source.volume = (volume * CustomQuality.Instance.EffectsVolume * scaledVol);
        }
    }
    #endregion

    void Start ()
    {
        playerInfo = PlayerInfo.Instance;

        //set up audiosource and play clip
        source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = true;
        source.spatialBlend = 0f;
        UpdateVolume();
        source.Play();
    }

    void Update()
    {
        if (scalePlayerDistance)
        {
            //calculate volume based on the distance between players and set volume acordingly
            scaledVol = Mathf.InverseLerp(50f, 0f, Vector2.Distance(transform.position, playerInfo.PlayerCenterPoint));
            // InverseLerp(50, 0, d) gives 1 at distance 0 and 0 at 50 or beyond, so 20 units gives
            // 0.6.
            if (scaledVol == 0)
            {
                source.Stop();
            }
            else
            {
                if (!source.isPlaying)
                {
                    source.Play();
                }
                UpdateVolume();
            }
        }
    }

    private void OnValidate()
    {
        UpdateVolume();
    }
}
