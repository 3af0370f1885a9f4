using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

/// <summary>
/// Builds pieceCount pieces evenly between leftXPos and rightXPos, which are offsets from this
/// object's x. Once active, it breaks one piece every pieceBreakTime seconds.
/// </summary>
public class IceLakeBuilder : ToggledObject
{
    [SerializeField]
    private int pieceCount = 10;

    [SerializeField]
    private float pieceBreakTime = 1f;

    [SerializeField]
    private float buoyantBreakTime = 1f;

    [SerializeField]
    private float pieceHeight = 1f;

    [SerializeField]
    private float slipperyFriction = 0.5f;

    [SerializeField]
    private string sortingLayer = string.Empty;

    [SerializeField]
    private float leftXPos = -1f;

    [SerializeField]
    private float rightXPos = 1f;

    [SerializeField]
    private Texture lakeSurfaceTexture;
    
    [SerializeField]
    private List<GameObject> bouyantObjectPrefabs = new List<GameObject>();

    [SerializeField]
    private GameObject OnDestroyPrefab;

    [SerializeField]
    private GameObject BreakingPrefab;

    [SerializeField]
    [HideInInspector]
    private GameObject lakeParent;

    /// <summary>
    /// Each entry counts as one break, so entries should be distinct and within 0 to pieceCount -
    /// 1. Unlisted pieces break afterwards, from the smallest x up.
    /// </summary>
    [SerializeField]
    private int[] breakOrder;

    [SerializeField]
    private List<AudioClip> platformBrokeSounds;

    [SerializeField]
    private List<AudioClip> breakStartSounds;

    private bool breakTriggered = false;

    private bool[] breakPieceTriggered;

    private BreakIceLakePiece[] lakePieces;

    private Coroutine breakCoroutine;

    private PauseControl pauseControl;

    public int PieceCount
    {
        get
        {
            return pieceCount;
        }
    }

    public float LeftXPos
    {
        get
        {
            return leftXPos;
        }
        set
        {
            leftXPos = value;
        }
    }

    public float RightXPos
    {
        get
        {
            return rightXPos;
        }
        set
        {
            rightXPos = value;
        }
    }

    public GameObject LakeParent
    {
        get
        {
            return lakeParent;
        }
    }

    public int[] BreakOrder
    {
        get
        {
            return breakOrder;
        }
    }

    public void TriggerLakeBreak()
    {
        // Only the first call starts breaking until ResetLake clears the flag.
        if (!breakTriggered)
        {
            breakTriggered = true;

            breakCoroutine = StartCoroutine(TriggerPieceBreaks());
        }
    }

    public void ResetLake()
    {
        Destroy(lakeParent);

        BuildLake();

        breakTriggered = false;

        IsActive = false;

        // Fresh flags, so the fallback search sees every rebuilt piece as unbroken.
        breakPieceTriggered = new bool[pieceCount];

        // The coroutine indexes lakePieces, which now holds the rebuilt pieces, so it has to stop
        // here.
        if (breakCoroutine != null)
        {
            StopCoroutine(breakCoroutine);
        }
    }

    public void BuildLake()
    {
        if (lakeParent != null)
        {
            // Destroy is not allowed outside play mode, so editor calls need DestroyImmediate.
            if (Application.isEditor)
            {
                DestroyImmediate(lakeParent);
            }
            else
            {
                Destroy(lakeParent);
            }
        }

        lakeParent = new GameObject("Lake Parent");
        lakeParent.transform.parent = transform;

        float pieceWidth = (rightXPos - leftXPos) / pieceCount;

        var quadMesh = DaltaFen.Graphics.MeshGenerator.CreateQuad(0.5f);

        var pieceMaterial = new Material(Shader.Find("Custom/Reflective Surface"));
        pieceMaterial.SetColor("_ColourTop", new Color32(163, 244, 255, 255));
        pieceMaterial.SetColor("_ColourBottom", new Color32(69, 163, 255, 255));
        pieceMaterial.SetFloat("_GradientOffset", -0.39f);
        pieceMaterial.SetFloat("_ReflectAmount", 0.5f);
        pieceMaterial.mainTexture = lakeSurfaceTexture;

        var pieceList = new BreakIceLakePiece[pieceCount];

        // Build in reverse order to have the left most piece at the top of the hierarchy
        for (int i = pieceCount - 1; i >= 0; i--)
        {
            // We need to divide the offset by 2 as local position values cannot be set with a mesh that has its size altered
            float xOffset = Mathf.Lerp(leftXPos + pieceWidth / 2, rightXPos - pieceWidth / 2, Mathf.InverseLerp(0, pieceCount - 1, i));

            // Centres run from leftXPos + w/2 to rightXPos - w/2. With -1, 1 and 10 pieces, w is
            // 0.2 and centres go from -0.9 to 0.9; a single piece sits midway. These values are
            // local, hence the world x added here.
            xOffset += transform.position.x;

            var newLakePiece = new GameObject("lake piece");
            newLakePiece.transform.parent = lakeParent.transform;
            newLakePiece.transform.position = new Vector3(xOffset, transform.position.y);
            // The scale sizes both the quad and the collider, whose points lie in the unit square.
            newLakePiece.transform.localScale = new Vector3(pieceWidth, pieceHeight, 1f);
            newLakePiece.layer = gameObject.layer;

            // Arbitrarily defined points for a nicer shaped piece of lake
            var points = new[]
            {
                new Vector2(-0.5f, -0.5f),
                new Vector2(-0.499f, 0.186f),
                new Vector2(-0.473f, 0.407f),
                new Vector2(-0.403f, 0.496f),
                new Vector2(0.389f, 0.506f),
                new Vector2(0.466f, 0.425f),
                new Vector2(0.5f, 0.13f),
                new Vector2(0.5f, -0.5f),
            };

            // We use a polygon collider due to the shape required here
            var col = newLakePiece.AddComponent<PolygonCollider2D>();
            col.points = points;
  
            var meshFilter = newLakePiece.AddComponent<MeshFilter>();
            meshFilter.mesh = quadMesh;

            var meshRenderer = newLakePiece.AddComponent<MeshRenderer>();
            meshRenderer.material = pieceMaterial;

            var slipperyComp = newLakePiece.AddComponent<SlipperySurface>();
            slipperyComp.Friction = slipperyFriction;
            slipperyComp.ReEnableGroundSpeedLimiterImmediatly = true;

            var sortingLayerComp = newLakePiece.AddComponent<MeshSortingLayer>();
            sortingLayerComp.SortingLayerName = sortingLayer;

            if (OnDestroyPrefab != null)
            {
                var onDestroySpawn = newLakePiece.AddComponent<OnDestroySpawn>();
                onDestroySpawn.Prefab = OnDestroyPrefab;
            }

            var breakComp = newLakePiece.AddComponent<BreakIceLakePiece>();
            breakComp.BreakTime = pieceBreakTime;
            breakComp.BuoyantPlatformDestroyTime = buoyantBreakTime;
            // bouyantObjectPrefabs needs at least one entry.
            breakComp.BuoyantPlatformPrefab = bouyantObjectPrefabs[Random.Range(0, bouyantObjectPrefabs.Count)];
            breakComp.BreakingParticlesPrefab = BreakingPrefab;

            var breakStartSoundTrigger = newLakePiece.AddComponent<SoundClipEventTrigger>();
            breakStartSoundTrigger.SoundClips = breakStartSounds;
            breakStartSoundTrigger.EventName = "BreakStarted";
            breakStartSoundTrigger.Behaviour = breakComp;

            var breakEndSoundTrigger = newLakePiece.AddComponent<SoundClipEventTrigger>();
            breakEndSoundTrigger.SoundClips = platformBrokeSounds;
            breakEndSoundTrigger.EventName = "PlatformBroke";
            breakEndSoundTrigger.Behaviour = breakComp;
            
            pieceList[i] = breakComp;
        }

        // As the lakeParent has its parent set before building the pieces they have incorrect world positions
        // This means we cannot rely on their x-coordinate ordering until all foreach pieces have been created
        // For this reason we wait until this point and then order them based on their x-coordinate
        lakePieces = pieceList.OrderByDescending(p => p.gameObject.transform.position.x).ToArray();
    }

    protected override void OnActiveChanged(bool previousActiveState)
    {
        if (IsActive)
        {
            TriggerLakeBreak();
        }
    }

    private IEnumerator TriggerPieceBreaks()
    {
        // Need to keep track of break count as breakOrder may not have enough valid entries
        int breakCount = 0;
        int breakIndex = 0;

        while (breakCount < pieceCount)
        {
            // If we still have break indices left start with that
            if (breakIndex < breakOrder.Length)
            {
                // Indices are recorded right to left not left to right (due to our mirroring) so we need to make the correction
                int index = (pieceCount - 1) - breakOrder[breakIndex];

                lakePieces[index].TriggerBreak();
                breakPieceTriggered[index] = true;

                breakCount++;
                breakIndex++;
            }
            // Otherwise just find the next right most unbroken
            else
            {
                // rightmost break should be last -> index = count - 1
                int index = breakPieceTriggered.Length - 1;

                // Searches from the leftmost piece. breakCount is below pieceCount and each break
                // flags at most one new piece, so an unbroken one remains and index never reaches
                // -1.
                while (index >= 0)
                {
                    // First unbroken is the next in line
                    if (!breakPieceTriggered[index])
                    {
                        break;
                    }

                    index--;
                }

                // Trigger the break
                lakePieces[index].TriggerBreak();
                breakCount++;
                breakPieceTriggered[index] = true;
            }

            // Wait until pieceBreakTime has passed deferring to PauseControl pause
            var timer = 0f;
            // Waits after every break, the last one included; paused frames add nothing to the
            // timer.
            while (timer < pieceBreakTime)
            {
                while (pauseControl.IsPaused)
                {
                    yield return null;
                }

                timer += Time.deltaTime;
                yield return null;
            }
        }

        breakCoroutine = null;
    }

    // Use this for initialization
    void Start ()
    {
        pauseControl = PauseControl.Instance;

        // lakePieces is not serialized, so a lake kept from the editor still has no piece list at
        // runtime.
        if (lakeParent == null)
        {
            BuildLake();
        }

        breakPieceTriggered = new bool[pieceCount];

        // ResetLake always rebuilds, which fills lakePieces and leaves the lake inactive and
        // unbroken.
        ResetLake();
	}

    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;

        var lWorldXPos = transform.position;
        lWorldXPos.x += leftXPos;
        Gizmos.DrawWireSphere(lWorldXPos, 1f);

        var rWorldXPos = transform.position;
        rWorldXPos.x += rightXPos;
        Gizmos.DrawWireSphere(rWorldXPos, 1f);
    }
}
