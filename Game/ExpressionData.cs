using UnityEngine;

// Class for an expression
public class ExpressionData : ScriptableObject
{
    // The facial expression name
    [SerializeField]
    private string eyeName;

    // The mouth expression name
    [SerializeField]
    private string mouthName;

    // How much the character should track other players
    [SerializeField]
    [Tooltip("How intensily the mouth tracks the target object, 0 - not at all, 1 - full tracking")]
    [Range(0, 1)]
    private float eyeTrackingIntensity;

    // How much the character should track other players
    [SerializeField]
    [Tooltip("How intensily the mouth tracks the target object, 0 - not at all, 1 - full tracking")]
    [Range(0, 1)]
    private float mouthTrackingIntensity;

    /// <summary>
    /// These names are the keys passed to GetEyeData and GetMouthData. An unmatched name logs a
    /// warning in SetEmotion.
    /// </summary>
    public string EyeName { get { return eyeName; } }
    public string MouthName { get { return mouthName; } }

    /// <summary>
    /// These scale the tracking offset. At 0 with a target, the eyes sit on their plain offset
    /// rather than on the resting position.
    /// </summary>
    public float EyeTrackingIntensity { get { return eyeTrackingIntensity; } }
    public float MouthTrackingIntensity { get { return mouthTrackingIntensity; } }
}
