using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the debug panel. The manager updates it every frame and removes it once LifeTime is
/// 0 or below, e.g. a 2 s lifetime lasts about 120 frames at 60 fps.
/// </summary>
public class DebugUIVariable
{
    private string variableName;
    /// <summary>
    /// The variable to display, this is passed in as a 'System.object' so we can display any type.
    /// </summary>
    public object Variable { get; set; }
    public Color Colour { get; set; }
    public Text Text { get; private set; }
    public float LifeTime { get; private set; }

    public DebugUIVariable(Text textDisplay, object variable, string variableName, float lifetime, Color colour)
    {
        this.Variable = variable;
        this.variableName = variableName;
        this.LifeTime = lifetime;
        this.Colour = colour;
        this.Text = textDisplay;
    }

    public void RemoveVariable()
    {
        DebugUIManager.Instance.RemoveVariable(this);
    }

    public void Update(float dt)
    {
        // Infinite lifetimes are never counted down, so they never expire.
        if (LifeTime != float.PositiveInfinity)
        {
            LifeTime -= dt;
        }

        //set the colour and text of the variable
        Text.color = Colour;
        // The text is rebuilt every frame, so a changed Variable shows at once. Without a name, a
        // null Variable throws here.
        Text.text = !string.IsNullOrEmpty(variableName) ? string.Format("{0} : {1}", variableName, Variable) : Variable.ToString();
    }
}
