// Stand-in for Unity Standard Assets' camera image effects: BlurOptimized and
// VignetteAndChromaticAberration in UnityStandardAssets.ImageEffects, and Blur in the global namespace,
// where its caller finds it. Nothing is drawn; each keeps the settings the callers give it and is
// switched on and off through enabled.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>The callers only switch it on and off.</summary>
    public class BlurOptimized : MonoBehaviour { }

    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float intensity;
        public float blur;
        public float blurSpread;
    }
}

public class Blur : MonoBehaviour
{
    public int downsample = 1;
    public float blurSize = 3f;
    public int blurIterations = 2;
}
