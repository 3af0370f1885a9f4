using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Updates every CullGameobjectDistance in the scene from here, since a culled object is inactive
/// and gets no Update of its own. Sits on the GameManager's object; without players it does
/// nothing.
/// </summary>
public class CullGameobjectManager : MonoBehaviour
{
    private List<CullGameobjectDistance> cullers = new List<CullGameobjectDistance>();

    /// <summary>
    /// A copy for each pass, because an ObjectEnabled listener may deregister a culler.
    /// </summary>
    private List<CullGameobjectDistance> updateBuffer = new List<CullGameobjectDistance>();

    internal void Register(CullGameobjectDistance culler)
    {
        if (!cullers.Contains(culler))
        {
            cullers.Add(culler);
        }
    }

    internal void Deregister(CullGameobjectDistance culler)
    {
        cullers.Remove(culler);
    }

    private void Update()
    {
        PlayerInfo playerInfo = PlayerInfo.Instance;
        if (playerInfo == null || playerInfo.PlayerOneData == null || playerInfo.PlayerTwoData == null)
        {
            return;
        }

        Vector2 playerOnePosition = playerInfo.PlayerOneData.Transform.position;
        Vector2 playerTwoPosition = playerInfo.PlayerTwoData.Transform.position;

        updateBuffer.Clear();
        updateBuffer.AddRange(cullers);
        foreach (CullGameobjectDistance culler in updateBuffer)
        {
            // Destroyed cullers are dropped.
            if (culler == null)
            {
                cullers.Remove(culler);
                continue;
            }

            culler.UpdateCulling(playerOnePosition, playerTwoPosition);
        }
    }
}
