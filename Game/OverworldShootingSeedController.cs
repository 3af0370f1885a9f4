/*
 * Animates three child seed sprites that fly one after another from this object to a target on the
 * overworld and burst there. Init must be called first. It picks the target and the sprite set
 * from the level index, shrinks the first three children to zero scale and starts
 * ShootSeedsRoutine. That routine runs ShootSeed on each seed in turn: each seed grows back with
 * Expand, eases to the target, spawns an explosion and leaves its trail particles in
 * seedParticles, which are destroyed five seconds after the last seed lands.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaltaFen.Helper;

public class OverworldShootingSeedController : MonoBehaviour
{
    /// <summary>
    /// Travel speed in world units per second. Flight time is distance divided by this, so a seed
    /// 300 units away takes 0.5 seconds.
    /// </summary>
    private const float MoveSpeed = 600f;
    [SerializeField]
    private GameObject explodeParticleEffect;
    [SerializeField]
    private Sprite world2SeedSprite;
    [SerializeField]
    private Sprite world3SeedSprite;

    private Transform[] seeds;
    /// <summary>
    /// Scale of the first child, captured before any child is zeroed; every seed grows back to this
    /// one value.
    /// </summary>
    private Vector3 seedScale;
    private Transform target;
    /// <summary>
    /// Trail particle objects taken from destroyed seeds and kept here until the final cleanup in
    /// ShootSeedsRoutine.
    /// </summary>
    private List<GameObject> seedParticles = new List<GameObject>();

    public void Init(int levelIndex, GameObject puttopolisLevel)
    {
        // Indices 10 to 17 use the world 2 sprite and 18 and above the world 3 sprite; 9 and below
        // keep the prefab's sprites.
        bool isWorld2 = levelIndex > 9 && levelIndex <= 17;
        bool isWorld3 = levelIndex > 17;
        // Indices 9 and 17 aim at the passed level object; any other index aims at the first
        // OverworldMiniLevelButton found in the scene.
        if ((levelIndex == 9) || (levelIndex == 17))
            target = puttopolisLevel.transform;
        else
            target = FindObjectOfType<OverworldMiniLevelButton>().transform;

        seeds = new Transform[3];
        seedScale = transform.GetChild(0).localScale;
        // Needs at least three children, and each seed's trail particle object must be its own
        // child 0 for ShootSeed.
        for (int i = 0; i < 3; i++)
        {
            seeds[i] = transform.GetChild(i);
            seeds[i].localScale = Vector3.zero;
            if (isWorld2)
                seeds[i].GetComponent<SpriteRenderer>().sprite = world2SeedSprite;
            else if (isWorld3)
                seeds[i].GetComponent<SpriteRenderer>().sprite = world3SeedSprite;
        }

        StartCoroutine(ShootSeedsRoutine());
    }

    private IEnumerator ShootSeedsRoutine()
    {
        yield return new WaitForSeconds(0.3f);
        // Yielding a nested IEnumerator makes Unity run it to completion before continuing, so the
        // seeds fly strictly one at a time.
        foreach (var seed in seeds)
            yield return ShootSeed(seed);

        yield return new WaitForSeconds(5f);
        foreach (var particle in seedParticles)
            Destroy(particle);
    }

    private IEnumerator ShootSeed(Transform seed)
    {
        yield return Expand (seed, seedScale, 0.1f);
        float dist = Vector2.Distance(seed.position, target.position);
        float time = dist / MoveSpeed;
        float curTime = 0f;
        Vector3 startPos = seed.position;

        // target.position is read every frame, so a moving target is still reached, and the seed
        // is snapped exactly onto it after the loop.
        while (curTime < time)
        {
            float amount = Mathf.InverseLerp(0f, time, curTime);
            seed.position = Mathfx.Coserp(startPos, target.position, amount);
            curTime += Time.deltaTime;
            yield return null;
        }

        seed.position = target.position;

        PrefabHelper.Instantiate(explodeParticleEffect, seed.position);
        GameObject seedTrailParticles = seed.GetChild(0).gameObject;
        // Unparented so the trail survives the Destroy of its seed below.
        seedTrailParticles.transform.parent = null;
        seedParticles.Add(seedTrailParticles);
        Destroy(seed.gameObject);
    }

    private IEnumerator Expand(Transform transform, Vector3 scale, float time)
    {
        float curTime = 0f;
        while (curTime < time)
        {
            float amount = Mathf.InverseLerp(0f, time, curTime);
            transform.localScale = Mathfx.Hermite(Vector3.zero, scale, amount);
            curTime += Time.deltaTime;
            yield return null;
        }

        transform.localScale = scale;
    }
}
