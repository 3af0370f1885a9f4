/// <summary>
/// Sorting orders of the players' face renderers. Player two's orders are shifted by Player2Offset.
/// </summary>
public enum PlayerRenderLayerOrder
{
    FaceEyeWhites = 1,
    FaceEyes = 2,
    Player2Offset = 10
}
