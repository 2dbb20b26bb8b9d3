// Stand-in for the Unity engine (UnityEngine): lightmaps, render and quality settings (values kept as set).
namespace UnityEngine
{
    public enum LightmapsMode { NonDirectional = 0, CombinedDirectional = 1, SeparateDirectional = 2, Single = 0, Dual = 1, Directional = 2 }
    public enum ShadowProjection { CloseFit = 0, StableFit = 1 }
    public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }
    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public sealed class LightmapData
    {
        public Texture2D lightmapColor, lightmapDir;
        public Texture2D lightmapFar { get => lightmapColor; set => lightmapColor = value; }
        public Texture2D lightmapNear { get => lightmapDir; set => lightmapDir = value; }
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps = new LightmapData[0];
        public static LightmapsMode lightmapsMode = LightmapsMode.NonDirectional;
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor = Color.gray, ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static float fogDensity = 0.01f, fogStartDistance, fogEndDistance = 300f;
        public static Material skybox;
    }

    public static class QualitySettings
    {
        static int s_level = 3;
        public static string[] names { get; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int GetQualityLevel() => s_level;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        /// <summary>
        /// This stub ignores applyExpensiveChanges. In Unity it decides whether costly changes,
        /// such as anti-aliasing, are applied at once.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_level = Mathf.Clamp(index, 0, names.Length - 1);
        public static int pixelLightCount = 1, masterTextureLimit, antiAliasing, shadowCascades = 1, vSyncCount = 1, maximumLODLevel, particleRaycastBudget = 256;
        public static AnisotropicFiltering anisotropicFiltering = AnisotropicFiltering.Enable;
        public static bool softVegetation;
        public static ShadowProjection shadowProjection = ShadowProjection.StableFit;
        public static float shadowDistance = 40f, lodBias = 1f;
        public static BlendWeights blendWeights = BlendWeights.TwoBones;
    }
}
