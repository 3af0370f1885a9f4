using UnityEngine;
using DaltaFen.Recycling;

public class AudioEffectRecycler : MonoBehaviour
{
	//used for recycling
    static AudioEffectRecycler instance;
    /// <summary>
    /// Created on first access; AddComponent runs Awake at once, so the recycler exists before this
    /// returns.
    /// </summary>
    public static AudioEffectRecycler Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = new GameObject("__AudioEffectRecycler");
                instance = obj.AddComponent<AudioEffectRecycler>();
            }
            return instance;
        }
    }

    PrefabRecycler recycler;
    
    void Awake()
    {
		//create prototype GameObject to be used for recycled AudioSources
        GameObject audioPrototype = new GameObject("__TemporyAudio");
        AudioSource source = audioPrototype.AddComponent<AudioSource>();
        source.Stop();
        source.loop = false;
        // The prototype is inactive so it neither plays nor shows.
        audioPrototype.SetActive(false);
        recycler = new PrefabRecycler(audioPrototype, null, 100);
    }

	//gets a recycled GameObject containing an empty AudioSource
    public GameObject AllocateNewAudioEffect()
    {
        return recycler.GetNew();
    }

	//releases a GameObject and the AudioSource attached back into the recycling pool
    public void ReleaseAudioEffect(GameObject obj)
    {
        recycler.Release(obj);
    }
}
