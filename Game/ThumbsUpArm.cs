/*
 * Shows a sprite arm reaching from the player toward the other player, as a thumbs up or a thumbs
 * down. It raises HighFive when both arms are fully out with thumbs up and the players are close.
 * Extend and Retract run a coroutine that moves extendAmount toward 1 or 0, while
 * FullControlExtendArm steers the arm from input directly. Update places and flips the sprite, and
 * each arm reads the other player's arm fields.
 */
using System.Collections;
using DaltaFen;
using DaltaFen.Extensions;
using UnityEngine;

public class ThumbsUpArm : MonoBehaviour
{
    private const float THUMBS_UP_LENGTH = 1.5f;

    private const float EXTEND_SPEED = 5f;

    private const float MAX_SCALE = 0.2f;

    private const float HIGH_FIVE_DISTANCE = 4.3f;

    private GameObject armGameobject;

    private PlayerData otherPlayer;

    private PlayerData player;

    private float extendAmount;

    private Coroutine extendRoutine;

    private float lastHighFiveTime;

    private bool thumbsUp;

    private bool fullControl;

    private Vector2 fullControlVec;

    private Vector2 fullControlVelocity;

    public readonly EventBroadcaster HighFive = new EventBroadcaster();

    public bool ThumbsUpActive { get; private set; }

    public bool ExtendingThumbsUp { get; private set; }

    public bool RetractingThumbsUp { get; private set; }

    public bool ExtendingThumbsDown { get; private set; }

    public bool RetractingThumbsDown { get; private set; }

    public void ExtendThumbsUp(bool thumbsUp)
    {
        // Does nothing until Start has created the arm.
        if (!(armGameobject == null))
        {
            this.thumbsUp = thumbsUp;
            fullControl = false;
            // Stopping the running animation first leaves a single coroutine writing extendAmount,
            // and the new one starts from the arm's current extent.
            if (extendRoutine != null)
            {
                StopCoroutine(extendRoutine);
            }
            extendRoutine = StartCoroutine(ExtendRoutine(1f));
        }
    }

    public void RetractThumbsUp(bool thumbsUp)
    {
        if (!(armGameobject == null))
        {
            // fullControl is left unchanged, so a steered arm retracts along its last input
            // direction.
            this.thumbsUp = thumbsUp;
            if (extendRoutine != null)
            {
                StopCoroutine(extendRoutine);
            }
            extendRoutine = StartCoroutine(ExtendRoutine(0f));
        }
    }

    public void FullControlExtendArm(Vector2 extendDirection)
    {
        if (!(armGameobject == null))
        {
            // Input longer than 1 is cut to length 1, which caps extendAmount at 1.
            if (extendDirection.magnitude > 1f)
            {
                extendDirection.Normalize();
            }
            armGameobject.SetActive(value: true);
            fullControl = true;
            // Smoothed over about 0.1 s using this frame's deltaTime, so it advances one step per
            // call.
            fullControlVec = Vector2.SmoothDamp(fullControlVec, extendDirection, ref fullControlVelocity, 0.1f, float.PositiveInfinity, Time.deltaTime);
            extendAmount = fullControlVec.magnitude;
            thumbsUp = true;
        }
    }

    public void ImmediatlyRetractThumbsUp()
    {
        if (extendRoutine != null)
        {
            StopCoroutine(extendRoutine);
            extendRoutine = null;
        }
        extendAmount = 0f;
        armGameobject.SetActive(value: false);
    }

    private void Start()
    {
        player = PlayerInfo.Instance.GetPlayerData(base.gameObject);
        otherPlayer = PlayerInfo.Instance.GetOtherPlayerData(player);
        CreateArmGameobject();
        player.GameplayData.PlayerKilled.AddListener(delegate()
        {
            ImmediatlyRetractThumbsUp();
        });
    }

    private void Update()
    {
        if (armGameobject.activeSelf)
        {
            RepositionArmSprite();
            CheckHighFive();
        }
    }

    private void CheckHighFive()
    {
        ThumbsUpArm thumbsUpArm = otherPlayer.GraphicsData.ThumbsUpArm;
        // Requires both arms at exactly full extension, both thumbs up, the players closer than
        // 4.3, and more than a second since this arm's last high five.
        if (extendAmount == 1f && thumbsUpArm.armGameobject.activeInHierarchy && thumbsUpArm.extendAmount == 1f && Time.time - lastHighFiveTime > 1f && thumbsUp && thumbsUpArm.thumbsUp && PlayerInfo.Instance.PlayerDistance < 4.3f)
        {
            lastHighFiveTime = Time.time;
            // Stamping the other arm too stops it from broadcasting the same high five during its
            // own Update.
            thumbsUpArm.lastHighFiveTime = Time.time;
            HighFive.Broadcast();
        }
    }

    private void CreateArmGameobject()
    {
        armGameobject = new GameObject(player.GameObject.name + " - Thumbs up arm");
        DaltaFen.Extensions.TransformExtensions.SetScale(armGameobject.transform, 0.2f);
        SpriteRenderer spriteRenderer = armGameobject.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = player.GraphicsData.CharacterData.ThumbsUpArmSprite;
        spriteRenderer.color = player.GraphicsData.CharacterData.Colour;
        spriteRenderer.sortingLayerName = "Character";
        armGameobject.SetActive(value: false);
    }

    private void RepositionArmSprite()
    {
        Vector2 directionToOther = ((Vector2)(otherPlayer.Transform.position - player.Transform.position)).normalized;
        Vector2 armDirection = ((!fullControl) ? directionToOther : fullControlVec);
        // The arm moves from the player's centre to 1.5 units along its direction as extendAmount
        // goes from 0 to 1, and its x scale grows with it.
        Vector2 target = armDirection * 1.5f + (Vector2)player.Transform.position;
        armGameobject.transform.position = Vector2.Lerp((Vector2)player.Transform.position, target, extendAmount);
        float angle = Mathf.Atan2(armDirection.y, armDirection.x) * 57.29578f;
        armGameobject.transform.SetRotation(angle);
        armGameobject.transform.SetXScale(0.2f * extendAmount);
        // Atan2 gives -180 to 180 degrees; this maps the angle to 0 to 360 so the left-facing test
        // below works.
        while (angle < 0f)
        {
            angle += 360f;
        }
        if (angle > 360f)
        {
            angle %= 360f;
        }
        // Pointing left, between 90 and 270 degrees, reverses the y scale sign compared with
        // pointing right, and thumbs down uses the opposite sign of thumbs up. Pointing straight
        // left with a thumbs up gives -0.2.
        if (angle > 90f && angle < 270f)
        {
            armGameobject.transform.SetYScale((!thumbsUp) ? 0.2f : (-0.2f));
        }
        else
        {
            armGameobject.transform.SetYScale((!thumbsUp) ? (-0.2f) : 0.2f);
        }
    }

    private IEnumerator ExtendRoutine(float newExtendAmount)
    {
        if (newExtendAmount > 0f)
        {
            armGameobject.SetActive(value: true);
            ExtendingThumbsUp = thumbsUp;
            ExtendingThumbsDown = !thumbsUp;
            ThumbsUpActive = thumbsUp;
        }
        else
        {
            RetractingThumbsUp = thumbsUp;
            RetractingThumbsDown = !thumbsUp;
            ThumbsUpActive = false;
        }
        float currentExtendAmount = extendAmount;
        // The duration grows with distance at 5 units of extend per second. Going from 0 to 1
        // takes 0.2 s, and an unchanged target skips the loop.
        float extendTime = Mathf.Abs(newExtendAmount - currentExtendAmount) / 5f;
        float currentTime = 0f;
        while (currentTime < extendTime)
        {
            extendAmount = Mathf.Lerp(currentExtendAmount, newExtendAmount, Mathf.InverseLerp(0f, extendTime, currentTime));
            currentTime += Time.deltaTime;
            yield return null;
        }
        // Snaps to the exact target, since the high-five check compares extendAmount with 1.
        extendAmount = newExtendAmount;
        if (newExtendAmount == 0f)
        {
            armGameobject.SetActive(value: false);
        }
        // Cleared so later calls do not stop a finished coroutine. The Extending and Retracting
        // flags are reset only here.
        extendRoutine = null;
        ExtendingThumbsDown = false;
        ExtendingThumbsUp = false;
        RetractingThumbsUp = false;
        RetractingThumbsDown = false;
    }
}
