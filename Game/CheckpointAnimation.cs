/*
 * Animates a checkpoint flag dropping to the ground and plays its particle effects.
 * InitCheckpointAnimation must run first: it stores the player and the parent checkpoint, enables
 * the Animator and tints the arm and hand sprites in the player's colour. CheckpointPlaced then
 * detaches the object, casts a ray down from the parent checkpoint to find the ground, and starts
 * a coroutine that slides the object until the ground-hit emitter sits on the landing point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheckpointAnimation : MonoBehaviour {

    [SerializeField]
    private bool hasLight;
    [SerializeField]
    private ParticleSystem hitGroundParticles;
    [SerializeField]
    private ParticleSystem flagOpenedParticles;
    [SerializeField]
    private SpriteRenderer armSprite;
    [SerializeField]
    private SpriteRenderer handSprite;

    private PlayerData player;
    private Transform parentCheckpoint;
    /// <summary>
    /// Speed in world units per second, so 5 units of travel takes 0.1 s.
    /// </summary>
    private float moveSpeed = 50;

    public void InitCheckpointAnimation(PlayerData player, Transform parentCheckpoint) {
        this.player = player;
        this.parentCheckpoint = parentCheckpoint;
        GetComponent<Animator>().enabled = true;

        handSprite.color = player.GraphicsData.CharacterData.Colour;
        armSprite.color = player.GraphicsData.CharacterData.Colour;
    }

    public void CheckpointPlaced() {
        // unparent so we can't drag it around lol 
        transform.parent = null;

        hitGroundParticles.Play();

        // get hit point to end animation
        Vector2 landingPosition = parentCheckpoint.transform.position;
        // The ray is 10 units long and only hits the Environment layer; shifting 1 left by the
        // layer index turns that index into a mask.
        RaycastHit2D hit = Physics2D.Raycast(landingPosition, Vector2.down, 10, 1 << LayerMask.NameToLayer("Environment"));
        if(hit) {
            landingPosition = hit.point;
        } else {
            // If no ground lies within 10 units, the landing point is 3.5 units below the
            // checkpoint.
            landingPosition.y -= 3.5f;
        }

        // The emitter, not the object's pivot, must end on the ground. For example, with the
        // object at (0,5), its emitter at (0,4) and the landing point at (0,0), delta is (0,-4)
        // and the target is (0,1).
        Vector2 delta = landingPosition - (Vector2)hitGroundParticles.transform.position;
        StartCoroutine(MoveToNewPoint((Vector2)transform.position + delta));

    }

    private IEnumerator MoveToNewPoint(Vector2 point) {
        Vector2 startPos = transform.position;
        float dist = Vector2.Distance(point, transform.position);

        // Duration scales with distance. A zero distance gives zero time, so the loop is skipped.
        float moveTime = dist/moveSpeed;
        float currentTime = 0;
        while(currentTime < moveTime) {
            float amount = Mathf.InverseLerp(0, moveTime, currentTime);
            transform.position = Vector2.Lerp(startPos, point, amount);
            currentTime += Time.deltaTime;
            yield return null;
        }

        // The timer stops at the first frame past moveTime, so the final Lerp can fall short; this
        // snaps the object to the exact point.
        transform.position = point;
    }

    public void FlagOpened() {
        flagOpenedParticles.Play();
    }

    // Use this for initialization
    void Start() {
        if(hasLight) {
            GetComponent<Animator>().SetBool("haslight", true);
        }
    }

}
