/*
 * Spawns particle prefabs at the world position of a UI rectangle and parents them to the main
 * camera. Both public methods take the same steps: fall back to this object's RectTransform when
 * no position transform is set, log a warning and stop if their prefab is missing, otherwise
 * instantiate, place via GetSceenOverlayWorldPosition and reparent.
 */
using UnityEngine;
using DaltaFen.Extensions;

public class SpawnUiParticleEffect : MonoBehaviour {
    /// <summary>
    /// The particle effect prefab.
    /// </summary>
    [SerializeField]
    private GameObject particleEffectPrefab;

    /// <summary>
    /// The alt particle effect prefab.
    /// </summary>
    [SerializeField]
    private GameObject altParticleEffect;

    /// <summary>
    /// The position trasform.
    /// </summary>
    [SerializeField]
    private RectTransform positionTransform;


    /// <summary>
    /// Spawns the particle effect.
    /// </summary>
    public void SpawnParticleEffectUI()
    {
        // The fallback is stored in the field, so later calls of either method reuse it.
        if (positionTransform == null)
        {
            positionTransform = this.GetComponent<RectTransform>();
        }

        if (particleEffectPrefab == null)
        {
            Debug.LogWarning("SpawnUiParticleEffect has not been assigned particle effect prefab");
            return;
        }

        GameObject particleEffectInstance = Instantiate(particleEffectPrefab);
        particleEffectInstance.transform.position = positionTransform.GetSceenOverlayWorldPosition();
        // Setting parent this way keeps the world position just assigned, so the effect then
        // follows the camera.
        particleEffectInstance.transform.parent = Camera.main.transform;
    }

    public void SpawnAltParticleEffect()
    {
        if (positionTransform == null)
        {
            positionTransform = this.GetComponent<RectTransform>();
        }

        if (altParticleEffect == null)
        {
            Debug.LogWarning("SpawnUiParticleEffect has not been assigned alt particle effect prefab");
            return;
        }

        GameObject particleEffectInstance = Instantiate(altParticleEffect);
        particleEffectInstance.transform.position = positionTransform.GetSceenOverlayWorldPosition();
        particleEffectInstance.transform.parent = Camera.main.transform;
    }

}
