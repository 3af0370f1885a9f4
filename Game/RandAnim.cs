using UnityEngine;

/// <summary>
/// Rand anim.
/// </summary>
public class RandAnim : MonoBehaviour
{
    /// <summary>
    /// The animator.
    /// </summary>
    private Animator animator;

    /// <summary>
    /// Use this for initialization.
    /// </summary>
    void Start()
    {
        animator = GetComponent<Animator>();

        SelectNewInt(0.5f);
    }

    /// <summary>
    /// Update is called once per frame.
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// Selects a new int for the mecanim parameter after a given delay
    /// </summary>
    /// <param name="delay">Delay.</param>
    private void SelectNewInt(float delay)
    {
        // This reschedules itself every 0.5 s for as long as the callbacks keep running.
        LifetimeManager.Instance.DelayedCallback(delay, () =>
        {
            // The integer Random.Range excludes its upper bound, so randInt is always 1 or 2.
            int randInt = Random.Range(1, 3);

            animator.SetInteger("randJumpInt", randInt);

            SelectNewInt(0.5f);
        });
    }
}
