/*
 * Replaces a player's normal sprite with a separately spawned soft-body jelly sprite that follows
 * the player. In Start, PlayerJellySprite hides the player's renderer and spawns and configures
 * the jelly prefab. It then hooks death and respawn to hide and re-show the jelly and releases any
 * callbacks queued through AddInitialisedCallback. Each Update moves the jelly's central point to
 * the player's position. JellyReferencePointsCache is built lazily on first access to
 * JellySpritePoints; it records which reference points sit at the jelly's extremes and maps eight
 * compass directions to points and angles.
 */
using UnityEngine;
using System;
using DaltaFen;

public class JellyReferencePointsCache
{
    /// <summary>
    /// One pass over all reference points keeps the lowest, highest, leftmost and rightmost by
    /// world position at construction time. The comparisons are strict, so on a tie the earliest
    /// point in the list wins.
    /// </summary>
    public JellyReferencePointsCache(UnityJellySprite jellySprite)
    {
        this.jellySprite = jellySprite;
        var minY = float.MaxValue;
        var maxY = float.MinValue;
        var minX = float.MaxValue;
        var maxX = float.MinValue;
        foreach (var referencePoint in jellySprite.ReferencePoints)
        {
            var pos = referencePoint.transform.position;
            if (pos.y < minY)
            {
                minY = pos.y;
                Bottom = referencePoint;
            }
            if (pos.y > maxY)
            {
                maxY = pos.y;
                Top = referencePoint;
            }
            if (pos.x < minX)
            {
                minX = pos.x;
                Left = referencePoint;
            }
            if (pos.x > maxX)
            {
                maxX = pos.x;
                Right = referencePoint;
            }
        }

        // The diagonals are taken by fixed index rather than by position, matching the enum values
        // TopRight = 2, TopLeft = 4, BottomLeft = 6 and BottomRight = 8.
        TopRight = jellySprite.ReferencePoints[2];
        TopLeft = jellySprite.ReferencePoints[4];
        BottomLeft = jellySprite.ReferencePoints[6];
        BottomRight = jellySprite.ReferencePoints[8];
        ReferencePointOptions = (ReferencePoint[])Enum.GetValues(typeof(ReferencePoint));
    }

    /// <summary>
    /// Values 1 to 8 run anticlockwise from Right and double as indices into the jelly's
    /// ReferencePoints list, so index 0 is never reached through this enum.
    /// </summary>
    public enum ReferencePoint
    {
        Right = 1,
        TopRight = 2,
        Top = 3,
        TopLeft = 4,
        Left = 5,
        BottomLeft = 6,
        Bottom = 7,
        BottomRight = 8,
    }

    JellySprite jellySprite;

    public JellySprite.ReferencePoint Top { get; private set; }

    public JellySprite.ReferencePoint Bottom { get; private set; }

    public JellySprite.ReferencePoint Left { get; private set; }

    public JellySprite.ReferencePoint Right { get; private set; }

    public JellySprite.ReferencePoint TopRight { get; private set; }

    public JellySprite.ReferencePoint TopLeft { get; private set; }

    public JellySprite.ReferencePoint BottomRight { get; private set; }

    public JellySprite.ReferencePoint BottomLeft { get; private set; }

    public ReferencePoint[] ReferencePointOptions { get; private set; }

    public JellySprite.ReferencePoint GetReferencePoint(ReferencePoint type)
    {
        return jellySprite.ReferencePoints[(int)type];
    }

    /// <summary>
    /// Each enum step is 45 degrees anticlockwise from Right, so the angle is (value - 1) × 45; for
    /// example, BottomLeft (6) gives 225. Values outside the enum fall through to 0.
    /// </summary>
    public float GetReferncePointAngle(ReferencePoint type)
    {
        switch (type)
        {
            case ReferencePoint.Right:
                return 0;
            case ReferencePoint.TopRight:
                return 45;
            case ReferencePoint.Top:
                return 90;
            case ReferencePoint.TopLeft:
                return 135;
            case ReferencePoint.Left:
                return 180;
            case ReferencePoint.BottomLeft:
                return 225;
            case ReferencePoint.Bottom:
                return 270;
            case ReferencePoint.BottomRight:
                return 315;
        }
        return 0;
    }

}

[LinkedDocumentation("https://docs.example/document/player-jelly-sprite")]
public class PlayerJellySprite : MonoBehaviour
{
    [SerializeField]
    GameObject jellySpritePrefab;
    JellyReferencePointsCache jellySpritePoints;

    public UnityJellySprite JellySprite { get; private set; }
    public MeshRenderer JellyMeshRenderer { get; private set; }
    bool initalised;
    PlayerData player;
    /// <summary>
    /// The cache is built from the current JellySprite, so it must not be read before Start has
    /// created the sprite.
    /// </summary>
    public JellyReferencePointsCache JellySpritePoints {get{
            if(jellySpritePoints == null)
                jellySpritePoints = new JellyReferencePointsCache(this.JellySprite);
            return this.jellySpritePoints;
        }
    }

    public bool Initialised => initalised;
    readonly EventBroadcaster OnInitalised = new EventBroadcaster();
    /// <summary>
    /// Runs the callback at once if Start has finished, otherwise queues it. Start broadcasts and
    /// then clears the queue, so each queued callback runs once.
    /// </summary>
    public void AddInitialisedCallback(Action callback)
    {
        if(initalised)
            callback();
        else
            OnInitalised.AddListener(callback);
    }
    void Start()
    {
        player = PlayerInfo.Instance.GetPlayerData(this.gameObject);

        // The player's own renderer is hidden so only the jelly shows. The jelly's sorting order
        // copies this renderer's order in CreateJellySpriteObject.
        player.GraphicsData.Renderer.enabled = false;
        CreateJellySpriteObject();

        player.GameplayData.PlayerKilled.AddListener(() =>
        {
            JellyMeshRenderer.enabled = false;
        });

        player.GameplayData.PlayerEvents.PlayerRespawned.AddListener(() =>
        {
            JellyMeshRenderer.enabled = true;
            JellySprite.SetPosition(player.Transform.position, true);
        });

        initalised = true;
        OnInitalised.Broadcast(null);
        OnInitalised.ClearListeners();
    }

    void Update()
    {
        if (JellySprite.CentralPoint != null)
        {
            // The jelly is placed at the player each frame and its central body's velocity is
            // zeroed, so physics does not carry it away from that position between frames.
            JellySprite.SetPosition(this.transform.position, false);
            JellySprite.CentralPoint.Body2D.velocity = Vector2.zero;
        }
    }

    void CreateJellySpriteObject()
    {
        var go = Instantiate(jellySpritePrefab);
        go.name = player.GameObject.name + " - Jelly Sprite";
        JellySprite = go.GetComponent<UnityJellySprite>();
        JellySprite.AutoCreateVisualCuller = false;
        JellyMeshRenderer = go.GetComponent<MeshRenderer>();
        JellyMeshRenderer.sortingOrder = player.GraphicsData.Renderer.sortingOrder;
        JellySprite.IsPlayerJellySprite = true;
        JellySprite.m_Drag = 0.5f;
        JellySprite.m_VertexDensity = 5;

        // Only player one's jelly is set to update every second frame.
        if (player == PlayerInfo.Instance.PlayerOneData)
            JellySprite.UpdateEverySecondFrame = true;

        JellySprite.m_Sprite = player.GraphicsData.CharacterData.BaseSprite;

    }
}
