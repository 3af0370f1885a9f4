using System.Collections.Generic;
using UnityEngine;
using UObject = UnityEngine.Object;

/// <summary>
/// Allows a game object to have a platform which players are attached to when walked on
/// </summary>
[LinkedDocumentation("https://docs.google.com/document/d/MOVING_PLATFORMS_DOC_ID/edit?usp=sharing")]
public class MovingPlatforms : MonoBehaviour
{
    /// <summary>
    /// When the player is this far away from the platform it will remove them from its edit early
    /// </summary>
    private const float THRESHOLD_DISTANCE = 6;

    /// <summary>
    /// The position of this game object last frame
    /// </summary>
    private Vector2? oldPosition;

    /// <summary>
    /// All of the players touching this platform
    /// </summary>
    private HashSet<PlayerData> attachedPlayers = new HashSet<PlayerData>();

    /// <summary>
    /// The list of players to remove after the LateUpdate
    /// </summary>
    private HashSet<PlayerData> removeList = new HashSet<PlayerData>();

    /// <summary>
    /// Runs in LateUpdate so the delta includes any movement applied to the platform in Update this
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        UpdatePlayerPosition();
    }

    /// <summary>
    /// Handles updating the player position based upon the movement of the platform
    /// </summary>
    private void UpdatePlayerPosition()
    {
        // On the first frame there is no earlier position, so no one is moved and only the
        // position is recorded.
        if (oldPosition != null)
        {
            var delta = (Vector2)transform.position - oldPosition.Value;

            //Move all the player positions based upon the difference between the platform's new position and its old position
            foreach (var player in attachedPlayers)
            {
                // Players that are stuck, or more than 6 units from the platform's centre, are
                // dropped instead of carried. They go into removeList because the set cannot
                // change while it is being enumerated.
                if (player.State.Stuck || Vector2.Distance(transform.position, player.Transform.position) > THRESHOLD_DISTANCE)
                {
                    removeList.Add(player);
                    continue;
                }

                player.PhysicsData.MovePosition(delta);
            }

            // Removal waits until the loop is done for the same reason. The list is cleared so
            // stale entries are never removed again.
            foreach (var player in removeList)
            {
                attachedPlayers.Remove(player);
            }
            removeList.Clear();
        }

        // Recorded every frame, even with no players attached, so each delta covers only one frame
        // of movement.
        oldPosition = transform.position;
    }

    /// <summary>
    /// Adds the player to the platform so it will move along with it
    /// </summary>
    public void AttachPlayer(PlayerData player)
    {
        // Stuck players are refused here, and the loop above drops any player that becomes stuck
        // later.
        if (!player.State.Stuck)
        {
            attachedPlayers.Add(player);
        }
    }

    /// <summary>
    /// Deattaches the player from the platform
    /// </summary>
    /// <param name="player"></param>
    public void DeattachPlayer(PlayerData player)
    {
        attachedPlayers.Remove(player);
    }

    private void OnBlobCollisionEnter(BlobCollision collision)
    {
        // Collision entry skips the Stuck check; the set ignores a player that is already
        // attached.
        attachedPlayers.Add(collision.PlayerData);
    }

    private void OnBlobCollisionExit(BlobCollision collision)
    {
        attachedPlayers.Remove(collision.PlayerData);
    }
}
