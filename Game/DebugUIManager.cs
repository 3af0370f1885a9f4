using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Shows named values in titled columns on a screen-space canvas. Each value counts down its
/// lifetime and is removed when it reaches 0.
/// </summary>
[LinkedDocumentation("https://docs.example/debug-ui-manager")]
public class DebugUIManager : MonoBehaviour
{
    /// <summary>
    /// This is a struct, so reading it from the dictionary gives a copy. Only its reference fields,
    /// the list and the container, can be changed in place, and AddVariable relies on that.
    /// </summary>
    private struct VariableColumn
    {
        public string Name;
        public GameObject ColumnContainer;
        public List<DebugUIVariable> Variables;
    }

    public const string PlayerOneForces = "Player 1 Forces";
    public const string PlayerTwoForces = "Player 2 Forces";
    public const string PlayerOneZones = "Player 1 Zones";
    public const string PlayerTwoZones = "Player 2 Zones";
    /// <summary>
    /// The static instance of the debug UI, we expect only one instance to ever be created.
    /// </summary>
    private static DebugUIManager instance;

    [SerializeField]
    [Tooltip("Whether the debug ui should be displayed on screen")]
    private bool ShowDebugUI = true;
    [SerializeField]
    [Tooltip("The font to use for the debug ui")]
    private Font Font;
    [SerializeField]
    [Tooltip("The font size for the ui")]
    private int FontSize = 12;
    [SerializeField]
    [Tooltip("The prefab that will be instantiated for each variable text object")]
    private GameObject VariableTextPrefab;
    [SerializeField]
    [Tooltip("The amount of padding used between elements")]
    private int ElementPadding = 5;
    private GameObject columnsUiContainer;

    private Dictionary<string, VariableColumn> variableColumns = new Dictionary<string, VariableColumn>();
    private List<DebugUIVariable> removeList = new List<DebugUIVariable>();

    /// <summary>
    /// Gets the static instance of the debug ui.
    /// </summary>
    public static DebugUIManager Instance
    {
        // Returns null with a warning when no instance has run Awake, so callers must check the
        // result.
        get
        {
            if (instance == null)
            {
                Debug.LogWarning("DebugUIManager is not present in the scene, add 'DebugUiManager' component to 'Global Preferences' gameobject");
                return null;
            }

            return instance;
        }
    }

    /// <summary>
    /// Always false.
    /// </summary>
    public static bool ShowDebugInfo { get { return false; } }

    #region Public Functions
    #region Adding and removig variables
    /// <summary>
    /// Adds a variable of any type to the debug ui. 
    /// </summary>
    /// <param name="variable">The variable to add</param>
    /// <param name="variableName">An optional name for the variable, if given it will be used rather than calling to string on the variable</param>
    /// <param name="columnName">The column to add the variable to, if the column doesn't exist one will be created</param>
    public DebugUIVariable AddVariable(object variable, string variableName, string columnName, float lifetime, Color colour)
    {
        // Columns are created on first use. Without a name, the object name falls back to
        // variable.ToString(), so a null variable needs a name. A lifetime of
        // float.PositiveInfinity never expires. Text and colour are first set on the next Update.
        if (!variableColumns.ContainsKey(columnName))
        {
            AddColumn(columnName);
        }

        GameObject container = variableColumns[columnName].ColumnContainer;

        GameObject newVariableUI = Instantiate(VariableTextPrefab) as GameObject;
        newVariableUI.name = !string.IsNullOrEmpty(variableName) ? variableName : variable.ToString();
        newVariableUI.transform.SetParent(container.transform, false);
        Text uiText = newVariableUI.GetComponent<Text>();
        uiText.font = this.Font;
        uiText.fontSize = this.FontSize;

        DebugUIVariable newVariableDisplay = new DebugUIVariable(uiText, variable, variableName, lifetime, colour);
        variableColumns[columnName].Variables.Add(newVariableDisplay);

        return newVariableDisplay;
    }

    /// <summary>
    /// Removes a variable from the debug ui and destroys its ui object.
    /// </summary>
    /// <param name="variable">The variable to remove</param>
    public void RemoveVariable(DebugUIVariable variable)
    {
        //remove the variable from the dictionary so we don't attempt to update it
        foreach (var keyValueVair in variableColumns)
        {
            // A variable does not record its column, so every column is searched.
            keyValueVair.Value.Variables.Remove(variable);
        }

        //remove the variable ui
        Destroy(variable.Text.gameObject);
    }
    #endregion

    /// <summary>
    /// Adds a new column to the ui.
    /// </summary>
    /// <param name="columnName">The title of the column</param>
    public void AddColumn(string columnName)
    {
        //create a new game object and add a vertical layout group
        GameObject newColumn = new GameObject(columnName);
        // The column is parented under columnsUiContainer, which CreateUICanvas creates, so
        // CreateUICanvas must have run first. AddVariable only calls this for names not yet
        // present.
        newColumn.AddComponent<RectTransform>();
        newColumn.transform.SetParent(columnsUiContainer.transform, false);
        VerticalLayoutGroup columnLayout = newColumn.AddComponent<VerticalLayoutGroup>();
        columnLayout.spacing = this.ElementPadding;
        columnLayout.padding = new RectOffset(this.ElementPadding, 0, this.ElementPadding, 0);
        columnLayout.childForceExpandHeight = false;

        //instantiate the column title and place it in the column
        GameObject columnTitle = Instantiate(VariableTextPrefab) as GameObject;
        columnTitle.name = columnName + " Title";
        columnTitle.transform.SetParent(newColumn.transform, false);
        Text uiText = columnTitle.GetComponent<Text>();
        uiText.text = columnName;
        // Titles are always black, while each variable uses its own colour.
        uiText.color = new Color(0, 0, 0, 1);
        uiText.font = this.Font;
        uiText.fontSize = this.FontSize;
        uiText.fontStyle = FontStyle.BoldAndItalic;

        variableColumns[columnName] = new VariableColumn()
        {
            Name = columnName,
            ColumnContainer = newColumn,
            Variables = new List<DebugUIVariable>()
        };
    }


    /// <summary>
    /// Removes a column.
    /// </summary>
    /// <param name="columnName"></param>
    public void RemoveColumn(string columnName)
    {
        // Throws KeyNotFoundException for an unknown name. Destroying the container also destroys
        // the title and every variable text under it.
        Destroy(variableColumns[columnName].ColumnContainer);

        variableColumns.Remove(columnName);
    }

    #endregion

    private void Awake()
    {
        //set the single instance of the debug ui
        instance = this;

        // Overrides the value set in the inspector, so Update skips ticking and expiry while this
        // stays false.
        ShowDebugUI = false;
    }

    private void Update()
    {
        if (ShowDebugUI)
        {
            foreach (var columnKeyValue in variableColumns)
            {
                foreach (DebugUIVariable variable in columnKeyValue.Value.Variables)
                {
                    variable.Update(Time.deltaTime);

                    if (variable.LifeTime <= 0)
                    {
                        // Removal waits until both loops finish, because RemoveVariable changes
                        // the lists being iterated.
                        this.removeList.Add(variable);
                    }
                }
            }

            foreach (DebugUIVariable removeVariable in this.removeList)
            {
                RemoveVariable(removeVariable);
            }

            this.removeList.Clear();
        }
    }

    #region UI setup
    private void CreateUICanvas()
    {
        //create a new debug ui object, parent it to the GlobalPreferences gameobject
        GameObject debugUICanvasObject = new GameObject("Debug UI");
        debugUICanvasObject.transform.parent = transform.parent;

        //create the rect transform and fetch it, we will link the container rect transforms to this so all containers have the same size
        //as the screen
        RectTransform debugUIRect = debugUICanvasObject.AddComponent<RectTransform>();

        //create the canvas and render it in screen space through the main camera - we are rendering the debug ui on top of the game
        Canvas debugUICanvas = debugUICanvasObject.AddComponent<Canvas>();
        debugUICanvas.renderMode = RenderMode.ScreenSpaceCamera;
        // Here we set the main camera as the camera for the ui, because the render mode above is
        // EXTREMELY NPR and messes with multiple ui cameras or overlay render modes
        debugUICanvas.worldCamera = Camera.main;
        debugUICanvas.sortingLayerName = "UI";

        //instantiate the columns ui container, make sure to link its transform rect to the debug ui transform
        columnsUiContainer = new GameObject("Variable Columns");
        columnsUiContainer.transform.parent = debugUICanvasObject.transform;
        RectTransform columnsRectTransform = columnsUiContainer.AddComponent<RectTransform>();
        columnsRectTransform.sizeDelta = debugUIRect.sizeDelta;
        // Anchors spanning 0 to 1 with zero offsets stretch the container to fill the canvas.
        columnsRectTransform.anchorMin = Vector2.zero;
        columnsRectTransform.anchorMax = Vector2.one;
        columnsRectTransform.offsetMin = Vector2.zero;
        columnsRectTransform.offsetMax = Vector2.zero;

        //add a row layout group to the columns
        HorizontalLayoutGroup columnsLayoutGroup = columnsUiContainer.AddComponent<HorizontalLayoutGroup>();
        columnsLayoutGroup.spacing = this.ElementPadding;
        columnsLayoutGroup.padding = new RectOffset(this.ElementPadding, 0, this.ElementPadding, 0);
    }
    #endregion
}
