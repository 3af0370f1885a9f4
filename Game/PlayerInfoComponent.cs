using UnityEngine;

/// <summary>
/// This provides the <see cref="PlayerInfo"/> singleton method calls to Update and FixedUpdate, required for setting up and updating player info
/// It also provides inspector settings for <see cref="PlayerInfo" />
/// </summary>
[LinkedDocumentation("https://docs.example/player-info-component")]
public class PlayerInfoComponent : MonoBehaviour
{
    /// <summary>
    /// Read by PlayerInfo.JellyReferencePointLayerMask, but only from the component on Camera.main.
    /// </summary>
    [SerializeField, Tooltip("The layer of the jelly sprite reference points for player one")]
    public string JellyReferencePointLayerPlayerOne;
    [SerializeField, Tooltip("The layer of the jelly sprite reference points for player two")]
    public string JellyReferencePointLayerPlayerTwo;          

    /// <summary>
    /// Every instance forwards these callbacks, so a second component in the scene would run
    /// PlayerInfo twice per frame.
    /// </summary>
    private void Start()
    {
        PlayerInfo.Instance.Start();
    }

    private void Update()
    {
        PlayerInfo.Instance.Update();
    }

    private void LateUpdate()
    {
        PlayerInfo.Instance.LateUpdate();
    }

    private void FixedUpdate()
    {
        PlayerInfo.Instance.FixedUpdate();
    }
}
