// Stand-in for Unity Standard Assets image effects (PostEffectsBase, BlurOptimized, ColorCorrectionCurves): camera effects that keep their settings.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// Nothing overrides OnRenderImage, so unlike Standard Assets these effects never change the
    /// camera image.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class PostEffectsBase : MonoBehaviour
    {
    }

    public class BlurOptimized : PostEffectsBase
    {
        public int downsample = 1;
        public float blurSize = 3f;
        public int blurIterations = 2;
        public Shader blurShader;
    }

    public class ColorCorrectionCurves : PostEffectsBase
    {
        public AnimationCurve redChannel = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        public AnimationCurve greenChannel = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        public AnimationCurve blueChannel = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        public float saturation = 1f;
        public bool selectiveCc;
        public Color selectiveFromColor = Color.white;
        public Color selectiveToColor = Color.white;
    }
}
