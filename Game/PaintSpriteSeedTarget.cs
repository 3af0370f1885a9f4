/*
 * A seed target that fades a sprite in as its assigned seeds finish their collection flight.
 * Initialise sets the sprite alpha to the default saturation. It then hooks each seed's
 * CollectionComplete so every completion adds an equal share of the remaining alpha, and it
 * broadcasts the static SpritePainted once the level reaches 1. It also claims each seed by making
 * this transform its CollectionTarget.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[LinkedDocumentation("https://docs.example/paint-sprite-seed-target")]
public class PaintSpriteSeedTarget : SeedTarget
{
    public override void CleanupInitialiseFromEditor()
    {
    }

    public override void InitialiseFromEditor(List<Seed> seeds) { }

    private Vector2 customSeedTargetPosition;

    /// <summary>
    /// Returns the bare transform position without the base class offset, and callers holding a
    /// SeedTarget reference get the base property instead.
    /// </summary>
    public Vector2 CustomSeedTargetPosition
    {
        get { return transform.position; }
    }

    [SerializeField] private List<Seed> seeds;
    [SerializeField, Tooltip("Saturation level before painting")] private float defaultSaturation;

    public static EventBroadcaster SpritePainted = new EventBroadcaster();

    private float saturationLevel;
    private SpriteRenderer spriteRenderer;

    public override void Initialise()
    {
        saturationLevel = defaultSaturation;

        spriteRenderer = GetComponent<SpriteRenderer>();

        if (spriteRenderer != null)
        {
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, saturationLevel);
        }
        else
        {
            Debug.LogError("No SpriteRenderer Attached");
        }

        if (customSeedTargetPosition == Vector2.zero)
        {
            customSeedTargetPosition = transform.position;
        }

		foreach(Seed s in seeds)
		{
			s.CollectionComplete.AddListener (() => {
				// With a default saturation of 0 and four seeds, each completion adds 0.25, so the
				// fourth brings the level to exactly 1.
				saturationLevel += (1 - defaultSaturation) / seeds.Count;
				if(spriteRenderer != null){
					spriteRenderer.color = new Color (spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, saturationLevel);
                }
                if (saturationLevel >= 1)
                {
                    SpritePainted.Broadcast();
                }
			});
		}

        // A seed that already has a target keeps it, and an error is logged.
        foreach(Seed s in seeds)
        {
            if(s.CollectionTarget == null)
            {
                s.CollectionTarget = this.transform;
            } else
            {
                Debug.LogError("Seed attached to multiple targets" + s.name);
            }
        }
    }

    /// <summary>
    /// Only the stored level is restored here; the sprite's alpha is set again on the next
    /// completion or Initialise.
    /// </summary>
    public override void Reset()
    {
        saturationLevel = defaultSaturation;
    }

    private void OnDrawGizmos()
    {
        if(seeds != null)
        {
            foreach (Seed s in seeds)
            {
                if(s != null)
                {
                    Gizmos.DrawLine(this.transform.position, s.transform.position);
                }
            }
        }
    }
}
