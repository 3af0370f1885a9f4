using System.Collections;
using UnityEngine;

// Controller for a character face
public class CharacterFaceController
{
    /// <summary>
    /// A facing change must persist for longer than this, in seconds, before the face flips.
    /// Shorter reversals are ignored.
    /// </summary>
    private const float FACING_DIRECTION_CHANGE_TIME = .2f;

    // Renderer for the eye
    private SpriteRenderer eyeRenderer;
    // Renderer for the eye whites
    private SpriteRenderer eyeWhitesRenderer;
    // Renderer for the facial markings
    private SpriteRenderer mouthRenderer;

    // Eye data for the current emotion
    private CharacterData.CharacterEye eyeData;
    // Mouth data for the current emotion
    private CharacterData.CharacterMouth mouthData;
    // The velocity of the current eye tracking value when tracking the other player
    private Vector2 eyeVelocity;
    // The current position of eye tracking
    private Vector2 currentEyeTrackPos;
    // The current emotion
    private EmotionData currentEmotion;
    // Current tracking transform
    private Transform currentTrackingTransform;
    // THe player this face belongs to
    private PlayerData playerData;

    // Whether the character is currently blinking or not
    private bool currentlyBlinking;
    // The direction the player is facing
    private PlayerMovementData.MovementDirection facingDirection;
    // How long the player has been trying to change facing directions
    private float changeFacingDirectionTimer;

    // Jelly attachment point for the eyes
    private GameObject eyesJellyAttachPoint;
    // Jelly attachment point for the mouth
    private GameObject mouthJellyAttachPoint;
    // Reference to player side jelly sprite
    private UnityJellySprite jellySprite;
    // Whether the emotion has been updated or not
    private bool emotionUpdated = false;
    // Initial position of the jelly eye attach point
    private Vector3 eyeJellyInitialPos;
     // Initial position of the jelly mouth attach point
    private Vector3 mouthJellyInitialPos;
    // Wait for seconds to set how long the characters blink is for
    private WaitForSeconds blinkDurationWait;

    // Constructor
    public CharacterFaceController(PlayerData playerData)
    {
        this.playerData = playerData;

        // Player two's sorting orders are shifted by Player2Offset so the two faces use separate
        // orders. Player one uses the base orders.
        int orderPermutation = playerData == PlayerInfo.Instance.PlayerTwoData ? (int)PlayerRenderLayerOrder.Player2Offset : 0;

        // Cached once because every blink has the same length. A later change to BlinkDuration is
        // not picked up.
        blinkDurationWait = new WaitForSeconds(playerData.GraphicsData.CharacterData.BlinkDuration);

        // Create the renderers
        eyeRenderer = CreateSpriteRenderer(playerData.GameObject.name + "- eye iris renderer", "Interactable", (int)PlayerRenderLayerOrder.FaceEyes + orderPermutation);
        eyeWhitesRenderer = CreateSpriteRenderer(playerData.GameObject.name + "- eye whites renderer", "Interactable", (int)PlayerRenderLayerOrder.FaceEyeWhites + orderPermutation);
        mouthRenderer = CreateSpriteRenderer(playerData.GameObject.name + "- mouth renderer", "Interactable", (int)PlayerRenderLayerOrder.FaceEyeWhites + orderPermutation);

        // Listen to player killed + respawn events
        playerData.GameplayData.PlayerKilled.AddListener(() =>
        {
            // The face is hidden on death, and Update also stops moving it while dead.
            eyeRenderer.enabled = false;
            eyeWhitesRenderer.enabled = false;
            mouthRenderer.enabled = false;
        });

        playerData.GameplayData.PlayerEvents.PlayerRespawned.AddListener(() =>
        {
            // The face is re-shown after 0.1 s, the same delay Update waits after LastRespawnTime
            // before repositioning. This keeps the face hidden until it has moved to the respawned
            // body.
            LifetimeManager.Instance.DelayedCallback(.1f, () =>
            {
                eyeRenderer.enabled = true;
                eyeWhitesRenderer.enabled = true;
                mouthRenderer.enabled = true;
            });
        });

        // This class is not a MonoBehaviour, so the blink coroutine runs on LifetimeManager and
        // loops for as long as that object runs it.
        LifetimeManager.Instance.StartCoroutine(BlinkTimer());  
    }

    // Update - Called once a frame
    public void Update()
    {
        // Nothing is positioned while dead, within 0.1 s of a respawn, or before SetEmotion has
        // set a first emotion.
        if (!playerData.State.Dead && Time.time - playerData.GameplayData.RespawnComponent.LastRespawnTime > .1f && currentEmotion != null)
        {
            UpdateFacingDirection();
            UpdateEyeSprite();

            // Re-read every frame. Null means there is no target, so the eyes drift to their
            // resting position.
            currentTrackingTransform = currentEmotion.GetTrackingTransform(playerData);

            UpdateEyePosition();
            UpdateMouthPosition();

            // Attach points are rebuilt only after an expression change. This runs after the
            // positions above are updated, so the new points are created at the new eye and mouth
            // spots.
            if (emotionUpdated)
            {
                ClearAttachmentPoints();
                emotionUpdated = false;
            }
            
            // This only builds when jellySprite is null, which is on the first frame or after a
            // clear.
            CreateAttachementPoints();
        }
    }

    // Set the current emotion for the face to take on
    public void SetEmotion(EmotionData emotion)
    {
        // If the emotion is not set up, do nothing
        if (emotion.ExpressionData == null)
        {
            // An emotion with no expression leaves the face and currentEmotion unchanged.
            return;
        }

        // Save the old emotion for comparison
        EmotionData oldEmotion = currentEmotion;
        currentEmotion = emotion;

        // Check whether this is a new emotion
        emotionUpdated = oldEmotion == null && currentEmotion != null || currentEmotion.ExpressionData != oldEmotion.ExpressionData;

        // Lookups are by name. A missing entry logs a warning and leaves the previous sprites
        // showing, and that part's position updates stop until a later emotion finds data.
        eyeData = playerData.GraphicsData.CharacterData.GetEyeData(emotion.ExpressionData.EyeName);
        mouthData = playerData.GraphicsData.CharacterData.GetMouthData(emotion.ExpressionData.MouthName);

        if (eyeData == null)
        {
            Debug.LogWarning("No eye data set for eye: " + emotion.ExpressionData.EyeName);
        }
        else
        {
            // Set up the eyes
            eyeRenderer.sprite = eyeData.IrisSprite;
            // The scale is unsigned here. UpdateEyePosition reapplies the facing sign every frame.
            eyeRenderer.transform.localScale = new Vector3(eyeData.IrisScale, eyeData.IrisScale, eyeData.IrisScale);

            eyeWhitesRenderer.sprite = eyeData.WhitesSprite;
            eyeWhitesRenderer.transform.localScale = new Vector3(eyeData.EyeWhitesScale, eyeData.EyeWhitesScale, eyeData.EyeWhitesScale);
        }

        if (mouthData == null)
        {
            Debug.LogWarning("No mouth data set for mouth: " + emotion.ExpressionData.MouthName);
        }
        else
        {
            // Position the mouth
            mouthRenderer.sprite = mouthData.Sprite;
            mouthRenderer.transform.localScale = new Vector3(mouthData.Scale, mouthData.Scale, mouthData.Scale);
        }
    }

    // Clear any created jelly attachment points
    private void ClearAttachmentPoints()
    {
        if (jellySprite != null)
        {
            jellySprite.ClearAttachPoints();
            
            // Nulling jellySprite is what makes CreateAttachementPoints build new points on its
            // next call.
            jellySprite = null;
        }

        if (eyesJellyAttachPoint != null)
        {
            Object.Destroy(eyesJellyAttachPoint);
        }

        if (mouthJellyAttachPoint != null)
        {
            Object.Destroy(mouthJellyAttachPoint);
        }
    }

    // Create jelly attachment points
    private void CreateAttachementPoints()
    {
        if (jellySprite == null)
        {
            eyesJellyAttachPoint = new GameObject("eyes jelly attach point");
            eyesJellyAttachPoint.transform.position = eyeRenderer.transform.position;

            mouthJellyAttachPoint = new GameObject("mouth jelly attach point");
            mouthJellyAttachPoint.transform.position = mouthRenderer.transform.position;

            jellySprite = playerData.GraphicsData.JellySprite.JellySprite;

            jellySprite.AddAttachPoint(eyesJellyAttachPoint.transform);
            jellySprite.AddAttachPoint(mouthJellyAttachPoint.transform);
            
            // The baselines are read after AddAttachPoint. Later frames measure how far the soft
            // body has moved each point from here.
            eyeJellyInitialPos = eyesJellyAttachPoint.transform.localPosition;
            mouthJellyInitialPos = mouthJellyAttachPoint.transform.localPosition;
        }
    }

    // Create a sprite renderer for the face with the given details
    private SpriteRenderer CreateSpriteRenderer(string name, string sortingLayer, int orderInLayer)
    {
        GameObject renderObject = new GameObject(name);
        renderObject.layer = LayerMask.NameToLayer("Default");

        SpriteRenderer spriteRenderer = renderObject.AddComponent<SpriteRenderer>();
        spriteRenderer.sortingLayerName = sortingLayer;
        spriteRenderer.sortingOrder = orderInLayer;

        return spriteRenderer;
    }

    // Update the position of the eyes
    private void UpdateEyePosition() 
    {
        if (eyeData != null)
        {
            Vector2 playerPos = playerData.Transform.position;

            Vector2 trackingPos = Vector2.zero;
            // The iris offset is added first, so the direction to the target is measured from the
            // eye rather than from the body centre.
            playerPos += eyeData.EyeIrisOffset;

            if (currentTrackingTransform != null && currentEmotion != null)
            {
                // Calculate the position the iris should track on the other player
                trackingPos = GetTrackingPosition(playerPos, currentTrackingTransform.position, currentEmotion.ExpressionData.EyeTrackingIntensity, eyeData.MaxTrackingDistance);
            }
            else
            {
                // Set the iris to its 'at rest' position
                trackingPos = eyeData.EyeIrisRestingPosition;
            }

            // The smoothing applies to the offset from the eye, not to the world position, so the
            // iris lags in where it looks but never trails the moving body. eyeVelocity carries
            // the damping state between frames.
            currentEyeTrackPos = Vector2.SmoothDamp(currentEyeTrackPos, trackingPos, ref eyeVelocity, eyeData.SmoothMoveSpeed, Mathf.Infinity, Time.deltaTime);

            // Calculate the positions of the eyes
            Vector2 eyesPos = eyeRenderer.transform.position;
            // Tracking x is negated when facing left and then mirrored below, so the eye offset
            // moves to the mirrored side while the look direction stays in world space. Example:
            // player x 0, offset x 0.5, tracking x 0.1, facing left gives 0.4, which mirrors to
            // -0.4 (that is, -0.5 + 0.1).
            Vector2 eyesTargetPos = playerPos + new Vector2(facingDirection != PlayerMovementData.MovementDirection.Left ? currentEyeTrackPos.x : -currentEyeTrackPos.x, currentEyeTrackPos.y);
            // The whites take only their fixed offset and never track.
            Vector2 eyeWhitesTargetPos = playerData.Transform.position;
            eyeWhitesTargetPos += eyeData.EyeWhitesOffset;

            // Flip the eye iris and eye white positions if the player is facing left
            if (facingDirection == PlayerMovementData.MovementDirection.Left)
            {
                // x + (px - x) * 2 equals 2px - x, a mirror across the body's centre. For example,
                // with the centre at 3, an x of 3.5 becomes 2.5.
                eyeWhitesTargetPos.x = eyeWhitesTargetPos.x + (playerData.Transform.position.x - eyeWhitesTargetPos.x) * 2;
                eyesTargetPos.x = eyesTargetPos.x + (playerData.Transform.position.x - eyesTargetPos.x) * 2;

                // A negative x scale flips the sprites themselves to match the mirrored positions.
                eyeRenderer.transform.localScale = new Vector3(-eyeData.IrisScale, eyeData.IrisScale, eyeData.IrisScale);
                eyeWhitesRenderer.transform.localScale = new Vector3(-eyeData.EyeWhitesScale, eyeData.EyeWhitesScale, eyeData.EyeWhitesScale);
            }
            else
            {
                eyeRenderer.transform.localScale = new Vector3(eyeData.IrisScale, eyeData.IrisScale, eyeData.IrisScale);
                eyeWhitesRenderer.transform.localScale = new Vector3(eyeData.EyeWhitesScale, eyeData.EyeWhitesScale, eyeData.EyeWhitesScale);
            }

            eyeRenderer.transform.position = eyesTargetPos; 
            eyeWhitesRenderer.transform.position = eyeWhitesTargetPos;

            if (eyesJellyAttachPoint != null)
            {
                // Shifting by the attach point's drift from its baseline makes the face wobble
                // with the soft body.
                Vector3 jellyDeltaPos = eyesJellyAttachPoint.transform.localPosition - eyeJellyInitialPos;
                eyeRenderer.transform.Translate(jellyDeltaPos);
                eyeWhitesRenderer.transform.Translate(jellyDeltaPos);
            }
        }
    }

    // Update the position of the mouth
    private void UpdateMouthPosition()
    {
        if (mouthData != null)
        {
            Vector2 playerPos = playerData.Transform.position;

            playerPos += mouthData.MouthOffset;

            if (currentTrackingTransform != null)
            {
                // Calculate the position the mouth should track on the other player
                playerPos = GetTrackingPosition(playerPos, currentTrackingTransform.position, currentEmotion.ExpressionData.MouthTrackingIntensity, mouthData.MaxTrackingDistance) + playerPos;
            }

            // Flip the mouth position if the player is facing left
            if (facingDirection == PlayerMovementData.MovementDirection.Left)
            {
                // The same mirror across the body's centre as the eyes.
                playerPos.x = playerPos.x + (playerData.Transform.position.x - playerPos.x) * 2;
                mouthRenderer.transform.localScale = new Vector3(-mouthData.Scale, mouthData.Scale, mouthData.Scale);
            }
            else
            {
                mouthRenderer.transform.localScale = new Vector3(mouthData.Scale, mouthData.Scale, mouthData.Scale);
            }
            mouthRenderer.transform.position = playerPos;

            if (mouthJellyAttachPoint != null)
            {
                Vector3 jellyDeltaPos = mouthJellyAttachPoint.transform.localPosition - mouthJellyInitialPos;
                mouthRenderer.transform.Translate(jellyDeltaPos);
            }
        }
    }

    // Calculate the position from the current position the eyes should track given the tracking position and a tracking amount (0 - 1)
    private Vector2 GetTrackingPosition(Vector2 currentPosition, Vector2 trackingPosition, float trackingAmount, Vector2 maxTrackingBounds)
    {
        // This returns an offset, not a position. The unit direction is scaled per axis and then
        // by the amount, so the result stays inside an ellipse of maxTrackingBounds. For example,
        // direction (0.6, 0.8), bounds (0.2, 0.1) and amount 0.5 give (0.06, 0.04). Coinciding
        // positions give a zero vector.
        Vector2 deltaPos = (trackingPosition - currentPosition).normalized;
        deltaPos.x *= maxTrackingBounds.x;
        deltaPos.y *= maxTrackingBounds.y;
        deltaPos *= trackingAmount;
        return deltaPos;
    }

    // Update the sprite state of the eyes
    private void UpdateEyeSprite()
    {
        if (currentlyBlinking)
        {
            // While blinking, the whites show the shared blink sprite and the iris is hidden.
            eyeWhitesRenderer.sprite = playerData.GraphicsData.CharacterData.EyeBlinkSprite;
            eyeRenderer.enabled = false;
        }
        else if (eyeData != null)
        {
            eyeWhitesRenderer.sprite = eyeData.WhitesSprite;

            // The iris is not re-enabled while dead.
            if (!playerData.State.Dead && !eyeRenderer.enabled)
            {
                eyeRenderer.enabled = true;
            }     
        }
    }

    // Update the facing direction of the face based on the players state
    private void UpdateFacingDirection()
    {
        // Add a delay when changing facing directions to give the animation a chance to play
        if (facingDirection != playerData.MovementData.FacingDirection)
        {
            // The timer grows only while the body's direction differs from the face's, and one
            // matching frame resets it.
            changeFacingDirectionTimer += Time.deltaTime;

            if (changeFacingDirectionTimer > FACING_DIRECTION_CHANGE_TIME)
            {
                facingDirection = playerData.MovementData.FacingDirection;
            }
        }
        else
        {
            changeFacingDirectionTimer = 0;
        }
    }

    // Coroutine for blinking
    private IEnumerator BlinkTimer()
    {
        CharacterData characterData = playerData.GraphicsData.CharacterData;

        while (true)
        {
            // The interval is BlinkFrequency plus a uniform offset within ±BlinkFrequencyVariance.
            // For example, 4 ± 1 gives 3 to 5 s.
            yield return new WaitForSeconds(characterData.BlinkFrequency + Random.Range(-characterData.BlinkFrequencyVariance, characterData.BlinkFrequencyVariance));

            // The duration wait below runs even when blinking is not allowed, which keeps the
            // rhythm. In that case the flag is simply never set.
            if (eyeData != null && eyeData.CanBlink)
            {
                currentlyBlinking = true;
            }

            yield return blinkDurationWait;
            currentlyBlinking = false;
        }
    }
}
