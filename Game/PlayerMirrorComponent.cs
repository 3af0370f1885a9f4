/*
 * Flips the player horizontally to face the thumbstick direction by negating the x scale, checked
 * every physics step.
 */
using UnityEngine;
[DocumentationNotRequired]
public class PlayerMirrorComponent : MonoBehaviour {

    bool isFacingRight;

    void Start()
    {
        // The scale the object starts with is treated as facing right.
        isFacingRight = true;
    }
    void FixedUpdate()
    {
        // Stick input of magnitude 0.5 or less is ignored. For example, (-0.6, 0.1) has a
        // magnitude of about 0.61 and, while the player faces right, triggers a flip.
        if(PlayerInfo.Instance.GetPlayerData(gameObject).MovementData.ThumbDirection.magnitude > 0.5)
        {
            if (isFacingRight)
            {
                if (PlayerInfo.Instance.GetPlayerData(gameObject).MovementData.ThumbDirection.x < 0f)
                {
                    gameObject.transform.localScale = new Vector3(-gameObject.transform.localScale.x, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
                    isFacingRight = false;
                }
            }
            else if (!isFacingRight)
            {
                if (PlayerInfo.Instance.GetPlayerData(gameObject).MovementData.ThumbDirection.x > 0f)
                {
                    gameObject.transform.localScale = new Vector3(-gameObject.transform.localScale.x, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
                    isFacingRight = true;
                }
            }
        }
    }
}
