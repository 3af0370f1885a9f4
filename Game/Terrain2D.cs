/*
 * Holds the serialized settings for one 2D terrain piece: its Bezier shapes and grid size, surface
 * texture and colour, outline, drop shadow and black fade styling, sorting, per-player
 * restrictions, and flags for collider, secret, sticky wall and slippery surface generation with
 * their physics values and secret sounds. Every property reads or writes its backing field
 * directly, so a value set from code lands in the same field the Inspector edits. The component
 * defines no behaviour of its own; it only carries this data.
 */
using UnityEngine;
using System.Collections.Generic;

public class Terrain2D : MonoBehaviour
{
    [SerializeField] private Texture baseTexture;
    /// <summary>
    /// Without an initializer this is Color's default value, with every channel including alpha at
    /// zero, until the Inspector or BaseColour sets it.
    /// </summary>
    [SerializeField] private Color baseColour;
    /// <summary>
    /// Range only limits the Inspector slider; the TextureIntensity setter stores any float
    /// unchanged, so code can push it outside 0 to 1.
    /// </summary>
    [SerializeField, Range(0.0f, 1.0f)] private float textureIntensity;
    /// <summary>
    /// Sorting is selected by layer name as a string, paired with the integer order on the next
    /// field.
    /// </summary>
    [SerializeField] private string sortingLayer;
    [SerializeField] private int sortingOrder;
    /// <summary>
    /// The two player restrictions are separate booleans, both false unless set.
    /// </summary>
    [SerializeField] private bool playerOneOnly;
    [SerializeField] private bool playerTwoOnly;
    [SerializeField] private bool generateSecret;
    [SerializeField] private bool generateStickyWall;
    [SerializeField] private bool generateSlipperySurface;
    /// <summary>
    /// These two values have no initializer, so they stay 0 until set, even when
    /// generateSlipperySurface is enabled.
    /// </summary>
    [SerializeField] private float slipperySurfaceFriction;
    [SerializeField] private float slipperySurfaceGravityScale;

    [SerializeField] private AudioClip secretPlayerOneSound;
    [SerializeField] private AudioClip secretPlayerTwoSound;

    /// <summary>
    /// The Shapes getter hands out this same list instance, so callers adding or removing shapes
    /// change the component's serialized data directly.
    /// </summary>
    [SerializeField] List<BezierShape> shapes = new List<BezierShape>();
    [SerializeField] Vector2 gridSize = new Vector2(1.0f, 1.0f);
    [SerializeField] private float outlineSize = 1.0f;
    [SerializeField] private float edgeDarkenStrength = 1.0f;
    [SerializeField] private float edgeDarkenFalloff = 5.0f;

    // Outline parameters
    [SerializeField, Range(0.0f, 1.0f)] private float outlineGlow = 0.5f;
    [SerializeField] private Color outlineColour = Color.blue;
    [SerializeField] private float outlineFalloff = 2.0f;

    [SerializeField] private bool generateDropShadow = true;
    [SerializeField] private float dropShadowOuterWidth = 1.0f;
    [SerializeField] private float dropShadowInnerWidth = 0.5f;
    [SerializeField] private float dropShadowIntensity = 1.5f;
    [SerializeField] private float dropShadowFalloff = 2.0f;

    /// <summary>
    /// A two-axis scale, one on each axis by default; the field and its property keep the spelling
    /// Tilling.
    /// </summary>
    [SerializeField] private Vector2 tilling = Vector2.one;

    //Black Fade Parameters
    [SerializeField] private float blackFadeStartDepth = 2.0f;
    [SerializeField] private float blackFadeScale = 2.0f;
    [SerializeField] private float blackFadeMin = 0.35f;

    /// <summary>
    /// Collider, outline, black fade and drop shadow generation default to on, while secret, sticky
    /// wall and slippery surface default to off.
    /// </summary>
    [SerializeField] private bool generateCollider = true;

    [SerializeField] private bool generateOutline = true;
    [SerializeField] private bool generateBlackFade = true;

    /// <summary>
    /// Each property here is a plain pass-through to its backing field with no clamping or change
    /// notification, so assigning one at runtime only stores the value.
    /// </summary>
    public List<BezierShape> Shapes { get { return shapes; } set { shapes = value; } }
    public Vector2 GridSize { get { return gridSize; } set { gridSize = value; } }
    public float OutlineSize { get { return outlineSize; } set { outlineSize = value; } }
    public Texture BaseTexture { get { return baseTexture; } set { baseTexture = value; } }
    public Color BaseColour { get { return baseColour; } set { baseColour = value; } }
    public float TextureIntensity { get { return textureIntensity; } set { textureIntensity = value; } }
    public float EdgeDarkenStrength { get { return edgeDarkenStrength; } set { edgeDarkenStrength = value; } }
    public float EdgeDarkenFalloff { get { return edgeDarkenFalloff; } set { edgeDarkenFalloff = value; } }
    public float OutlineGlow { get { return outlineGlow; } set { outlineGlow = value; } }
    public Color OutlineColour { get { return outlineColour; } set { outlineColour = value; } }
    public float OutlineFalloff { get { return outlineFalloff; } set { outlineFalloff = value; } }
    public bool GenerateDropShadow { get { return generateDropShadow; } set { generateDropShadow = value; } }
    public float DropShadowOuterWidth { get { return dropShadowOuterWidth; } set { dropShadowOuterWidth = value; } }
    public float DropShadowInnerWidth { get { return dropShadowInnerWidth; } set { dropShadowInnerWidth = value; } }
    public float DropShadowIntensity { get { return dropShadowIntensity; } set { dropShadowIntensity = value; } }
    public float DropShadowFalloff { get { return dropShadowFalloff; } set { dropShadowFalloff = value; } }
    public string SortingLayer { get { return sortingLayer; } set { sortingLayer = value; } }
    public int SortingOrder { get { return sortingOrder; } set { sortingOrder = value; } }
    public Vector2 Tilling { get { return tilling; } set { tilling = value; } }
    public bool PlayerOneOnly { get { return playerOneOnly; } set { playerOneOnly = value; } }
    public bool PlayerTwoOnly { get { return playerTwoOnly; } set { playerTwoOnly = value; } }
    public float BlackFadeStartDepth { get { return blackFadeStartDepth; } set { blackFadeStartDepth = value; } }
    public float BlackFadeScale { get { return blackFadeScale; } set { blackFadeScale = value; } }
    public float BlackFadeMin { get { return blackFadeMin; } set { blackFadeMin = value; } }

    public bool GenerateCollider { get { return generateCollider; } set { generateCollider = value; } }
    public bool GenerateSecret { get { return generateSecret; } set { generateSecret = value; } }
    public bool GenerateOutline { get { return generateOutline; } set { generateOutline = value; } }
    public bool GenerateBlackFade { get { return generateBlackFade; } set { generateBlackFade = value; } }
    public bool GenerateStickyWall { get { return generateStickyWall; } set { generateStickyWall = value; } }
    public bool GenerateSlipperySurface { get { return generateSlipperySurface; } set { generateSlipperySurface = value; } }
    public float SlipperySurfaceFriction { get { return slipperySurfaceFriction; } set { slipperySurfaceFriction = value; } }
    public float SlipperySurfaceGravityScale { get { return slipperySurfaceGravityScale; } set { slipperySurfaceGravityScale = value; } }

    /// <summary>
    /// One clip per player; both are null until assigned.
    /// </summary>
    public AudioClip SecretPlayerOneSound { get { return secretPlayerOneSound; } set { secretPlayerOneSound = value; } }
    public AudioClip SecretPlayerTwoSound { get { return secretPlayerTwoSound; } set { secretPlayerTwoSound = value; } }
}
