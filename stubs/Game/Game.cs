// Stand-in for the game that the plugins patch: each class does the plainest work that the plugins'
// calls and patches imply, so that the patches' effect can be seen. Patched methods are kept from
// being inlined so that Harmony's patches always run.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class EnvironmentDirector : MonoBehaviour
{
    public float FogStartDistance;
    public float FogStartDistanceNew;
    public float FogEndDistance;
    public float FogEndDistanceNew;
    public Color AmbientColor;
    private float farClipPlaneOverride;
    private float farClipPlaneOverrideTimer;
    private Camera MainCamera;

    private void Awake()
    {
        MainCamera = Camera.main;
    }

    private void Update()
    {
        FogLogic();
        AmbientLightLogic();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void FogLogic()
    {
        FogStartDistance = FogStartDistanceNew;
        FogEndDistance = FogEndDistanceNew;
        RenderSettings.fog = true;
        RenderSettings.fogStartDistance = FogStartDistance;
        RenderSettings.fogEndDistance = FogEndDistance;
        if (farClipPlaneOverrideTimer > 0f)
        {
            farClipPlaneOverrideTimer -= Time.unscaledDeltaTime;
            MainCamera.farClipPlane = farClipPlaneOverride;
        }
        else
        {
            MainCamera.farClipPlane = FogEndDistance + 5f;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AmbientLightLogic()
    {
        RenderSettings.ambientLight = AmbientColor;
        CameraUpdate.instance.ambientLight = AmbientColor;
    }
}

public class CameraUpdate : MonoBehaviour
{
    public static CameraUpdate instance;
    public Color ambientLight;
    public List<Camera> cams = new List<Camera>();

    private void Awake()
    {
        instance = this;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LateUpdate()
    {
        RenderSettings.ambientLight = ambientLight;
    }
}

public class RenderTextureMain : MonoBehaviour
{
    public static RenderTextureMain instance;
    public float textureWidthLarge;
    public float textureHeightLarge;
    public int renderTextureWidth;
    public int renderTextureHeight;
    private float textureWidthOriginal;
    private float textureHeightOriginal;
    private List<Camera> cameras;

    private void Awake()
    {
        instance = this;
        cameras = new List<Camera>(Camera.allCameras);
        SetRenderSize(textureWidthLarge, textureHeightLarge);
    }

    public void SetRenderSize(float width, float height)
    {
        textureWidthOriginal = width;
        textureHeightOriginal = height;
        ResetResolution();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ResetResolution()
    {
        renderTextureWidth = (int)textureWidthOriginal;
        renderTextureHeight = (int)textureHeightOriginal;
    }
}

public class GraphicsManager : MonoBehaviour
{
    public static GraphicsManager instance;
    private int screenWidth;
    private int screenHeight;

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        // The game sets its render size at the start and whenever the screen size changes.
        if (Screen.width != screenWidth || Screen.height != screenHeight)
        {
            screenWidth = Screen.width;
            screenHeight = Screen.height;
            UpdateRenderSize();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateRenderSize()
    {
        RenderTextureMain rtm = RenderTextureMain.instance;
        rtm.SetRenderSize(rtm.textureWidthLarge, rtm.textureHeightLarge);
    }
}

public class PostProcessing : MonoBehaviour
{
    public PostProcessVolume volume;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        foreach (PostProcessEffectSettings effect in volume.profile.settings)
        {
            effect.active = true;
            effect.enabled.value = true;
        }
    }
}

public class CameraTopFade : MonoBehaviour
{
    public static CameraTopFade Instance;
    public Renderer Mesh;

    private void Awake()
    {
        Instance = this;
    }
}

public static class SemiFunc
{
    public static Camera playerCameraLocal;
}
