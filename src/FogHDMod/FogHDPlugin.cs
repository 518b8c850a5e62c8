/*
 * A BepInEx plugin that removes or stretches the game's fog and raises the camera draw distance.
 * It also forces the main render texture to screen resolution, lifts ambient light and switches
 * off post-processing effects. Awake binds the settings to static config entries and only then
 * calls PatchAll, so the Harmony patch classes below can read those entries directly. The
 * F1/Insert window and the F2–F6 hotkeys write the entries. Update and LateUpdate reapply
 * resolution, fog and far clip planes every frame, while the patches reapply the same values
 * inside the game's own update methods.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using System.Collections.Generic;

namespace FogHDMod
{
    [BepInPlugin("com.garlalix.foghd", "Fog HD", "1.0.0")]
    public class FogHDPlugin : BaseUnityPlugin
    {
        public static FogHDPlugin Instance;

        /// <summary>
        /// Fog settings. DisableFog wins over ExtendedFog: in both the window and the FogLogic
        /// patches, the extended branch runs only while DisableFog is false.
        /// </summary>
        public static ConfigEntry<bool> DisableFog;
        public static ConfigEntry<bool> ExtendedFog;
        public static ConfigEntry<float> FogMultiplier;
        /// <summary>
        /// RenderDistance is a floor for far clip planes: a camera whose far plane is already
        /// larger is left alone. With fog disabled, it also becomes the fog end distance. The
        /// window slider spans 200–1500, but a value typed into the config file is used as is.
        /// </summary>
        public static ConfigEntry<float> RenderDistance;

        public static ConfigEntry<bool> NativeResolution;
        /// <summary>
        /// Added to each RGB channel of ambient light by two patches. The window slider spans 0–0.4
        /// and its label shows the value times 200, so the default 0.15 reads as 30%.
        /// </summary>
        public static ConfigEntry<float> BrightnessBoost;

        /// <summary>
        /// The first five flags are read every frame by Patch_PostProcessing_Update. DisableTopFade
        /// is read by LateUpdate.
        /// </summary>
        public static ConfigEntry<bool> DisableGrain;
        public static ConfigEntry<bool> DisableMotionBlur;
        public static ConfigEntry<bool> DisableVignette;
        public static ConfigEntry<bool> DisableChromaticAberration;
        public static ConfigEntry<bool> DisableLensDistortion;
        public static ConfigEntry<bool> DisableTopFade;

        /// <summary>
        /// The cursor state is captured when the menu opens and restored when it closes, whether it
        /// is closed by hotkey or by the Close button.
        /// </summary>
        private bool showMenu = false;
        private Rect windowRect = new Rect(50, 50, 430, 600);
        private CursorLockMode previousLockMode = CursorLockMode.None;
        private bool previousCursorVisible = true;

        private string notificationMessage = "";
        /// <summary>
        /// Seconds the notification has left to show. Update counts it down with unscaled time, so
        /// it still runs out while the time scale is zero.
        /// </summary>
        private float notificationTimer = 0f;

        /// <summary>
        /// Styles are built lazily from GUI.skin, which Unity only allows inside OnGUI;
        /// stylesInitialized makes this happen once.
        /// </summary>
        private GUIStyle windowStyle;
        private GUIStyle headerStyle;
        private GUIStyle labelStyle;
        private GUIStyle subLabelStyle;
        private GUIStyle toggleStyle;
        private GUIStyle buttonStyle;
        private GUIStyle notificationStyle;
        private Texture2D windowBgTexture;
        private Texture2D notifyBgTexture;
        private bool stylesInitialized = false;

        void Awake()
        {
            Instance = this;

            // Config.Bind returns the value already stored in the config file if there is one,
            // otherwise the given default.
            DisableFog = Config.Bind("Vision", "DisableFog", true, "Completely disable fog / Полное отключение тумана");
            ExtendedFog = Config.Bind("Vision", "ExtendedFog", false, "Extend fog distance if fog is not disabled / Увеличить дистанцию тумана");
            FogMultiplier = Config.Bind("Vision", "FogMultiplier", 3.0f, "Fog distance multiplier (1.5x - 6.0x) / Множитель дальности тумана");
            RenderDistance = Config.Bind("Vision", "RenderDistance", 1000.0f, "Camera far clip plane distance / Дальность прорисовки (метры)");

            NativeResolution = Config.Bind("Graphics", "NativeResolution", true, "Force native monitor resolution instead of retro pixelation / Родное HD-разрешение");
            BrightnessBoost = Config.Bind("Graphics", "BrightnessBoost", 0.15f, "Ambient brightness boost (0.0 to 0.4) / Подсветка теней и темных зон");

            DisableGrain = Config.Bind("PostProcessing", "DisableGrain", true, "Disable film grain noise / Отключить шум зернистости");
            DisableMotionBlur = Config.Bind("PostProcessing", "DisableMotionBlur", true, "Disable camera motion blur / Отключить размытие в движении");
            DisableVignette = Config.Bind("PostProcessing", "DisableVignette", true, "Disable dark vignette corners / Отключить темную виньетку по краям");
            DisableChromaticAberration = Config.Bind("PostProcessing", "DisableChromaticAberration", true, "Disable chromatic aberration / Отключить хроматическую аберрацию");
            DisableLensDistortion = Config.Bind("PostProcessing", "DisableLensDistortion", true, "Disable lens distortion / Отключить искажение линзы");
            DisableTopFade = Config.Bind("PostProcessing", "DisableTopFade", true, "Disable camera top fade gradient / Отключить затемнение сверху");

            // PatchAll installs every [HarmonyPatch] class in this assembly. It runs after all
            // entries are bound, so no patch ever reads a null entry.
            Harmony harmony = new Harmony("com.garlalix.foghd");
            harmony.PatchAll();

            Logger.LogInfo("Fog HD v1.0.0 loaded successfully!");
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.F1) || Input.GetKeyDown(KeyCode.Insert))
            {
                showMenu = !showMenu;
                if (showMenu)
                {
                    // Saves the game's cursor mode before unlocking it, so closing the menu gives
                    // back whatever lock the game had.
                    previousLockMode = Cursor.lockState;
                    previousCursorVisible = Cursor.visible;
                    Cursor.lockState = CursorLockMode.None;
                    Cursor.visible = true;
                }
                else
                {
                    Cursor.lockState = previousLockMode;
                    Cursor.visible = previousCursorVisible;
                    // The window's toggles and sliders never save on their own; closing the menu
                    // persists them.
                    Config.Save();
                }
            }

            if (Input.GetKeyDown(KeyCode.F2))
            {
                DisableFog.Value = !DisableFog.Value;
                ShowNotification("Туман: " + (DisableFog.Value ? "ОТКЛЮЧЕН" : "ВКЛЮЧЕН") + " [F2]");
                Config.Save();
            }

            if (Input.GetKeyDown(KeyCode.F3))
            {
                NativeResolution.Value = !NativeResolution.Value;
                ApplyResolution(NativeResolution.Value);
                ShowNotification("Разрешение: " + (NativeResolution.Value ? "HD NATIVE" : "RETRO PIXEL") + " [F3]");
                Config.Save();
            }

            if (Input.GetKeyDown(KeyCode.F4))
            {
                // F4 has two states. Any value above 0.02 goes to 0, anything else goes to 0.20.
                // For example, the default 0.15 becomes 0, and a second press gives 0.20.
                if (BrightnessBoost.Value > 0.02f)
                {
                    BrightnessBoost.Value = 0.0f;
                    ShowNotification("Подсветка теней: ВЫКЛ [F4]");
                }
                else
                {
                    BrightnessBoost.Value = 0.20f;
                    ShowNotification("Подсветка теней: ВКЛ (+20%) [F4]");
                }
                Config.Save();
            }

            if (Input.GetKeyDown(KeyCode.F6))
            {
                // DisableGrain acts as the master flag: all six flags take its inverse, so a mixed
                // set of flags becomes uniform after one press.
                bool newVal = !DisableGrain.Value;
                DisableGrain.Value = newVal;
                DisableMotionBlur.Value = newVal;
                DisableVignette.Value = newVal;
                DisableChromaticAberration.Value = newVal;
                DisableLensDistortion.Value = newVal;
                DisableTopFade.Value = newVal;
                ShowNotification("Очистка эффектов: " + (newVal ? "ВКЛЮЧЕНА" : "ВЫКЛЮЧЕНА") + " [F6]");
                Config.Save();
            }

            if (notificationTimer > 0)
            {
                notificationTimer -= Time.unscaledDeltaTime;
            }

            // Catches screen size changes while in native mode. If the window goes from 1920×1080
            // to 1280×720, the stored width no longer matches and the texture is rebuilt. Once the
            // values match, the check stops firing.
            if (NativeResolution.Value && RenderTextureMain.instance != null)
            {
                float width = Traverse.Create(RenderTextureMain.instance).Field("textureWidthOriginal").GetValue<float>();
                float height = Traverse.Create(RenderTextureMain.instance).Field("textureHeightOriginal").GetValue<float>();

                if (width != Screen.width || height != Screen.height)
                {
                    ApplyResolution(true);
                }
            }
        }

        void LateUpdate()
        {
            // LateUpdate runs after every Update in the frame, so the fog and clip values written
            // here override those set in Update.
            float dist = RenderDistance.Value;

            if (DisableFog.Value)
            {
                // Fog is switched off and its range pushed out to 500 m up to the render distance.
                RenderSettings.fog = false;
                RenderSettings.fogStartDistance = 500f;
                RenderSettings.fogEndDistance = dist;
            }

            // Camera.allCameras lists only enabled cameras. Each far plane is raised to the render
            // distance, never lowered.
            Camera[] cams = Camera.allCameras;
            for (int i = 0; i < cams.Length; i++)
            {
                Camera c = cams[i];
                if (c != null && c.farClipPlane < dist)
                {
                    c.farClipPlane = dist;
                }
            }

            if (RenderTextureMain.instance != null)
            {
                // The render texture's private camera list is read through Traverse. This covers
                // cameras held there whether or not they appear in allCameras.
                var rtmCams = Traverse.Create(RenderTextureMain.instance).Field<List<Camera>>("cameras").Value;
                if (rtmCams != null)
                {
                    foreach (Camera c in rtmCams)
                    {
                        if (c != null && c.farClipPlane < dist)
                        {
                            c.farClipPlane = dist;
                        }
                    }
                }
            }

            // The top-fade mesh follows the flag every frame. If the instance or its Mesh is null,
            // neither branch runs.
            if (DisableTopFade.Value && CameraTopFade.Instance != null && CameraTopFade.Instance.Mesh != null)
            {
                CameraTopFade.Instance.Mesh.enabled = false;
            }
            else if (!DisableTopFade.Value && CameraTopFade.Instance != null && CameraTopFade.Instance.Mesh != null)
            {
                CameraTopFade.Instance.Mesh.enabled = true;
            }
        }

        /// <summary>
        /// Native mode writes the screen size into the texture's original width and height fields,
        /// then rebuilds it. The ResetResolution prefix writes the same values again while
        /// NativeResolution is true. Retro mode calls the game's UpdateRenderSize. Its prefix lets
        /// the game's own code run only while NativeResolution is false, so callers must set the
        /// entry before calling this. Without a GraphicsManager, the texture's large size is used
        /// as a fallback.
        /// </summary>
        public static void ApplyResolution(bool nativeHD)
        {
            RenderTextureMain rtm = RenderTextureMain.instance;
            if (rtm == null) return;

            if (nativeHD)
            {
                Traverse.Create(rtm).Field("textureWidthOriginal").SetValue((float)Screen.width);
                Traverse.Create(rtm).Field("textureHeightOriginal").SetValue((float)Screen.height);
                rtm.ResetResolution();
            }
            else
            {
                if (GraphicsManager.instance != null)
                {
                    GraphicsManager.instance.UpdateRenderSize();
                }
                else
                {
                    Traverse.Create(rtm).Field("textureWidthOriginal").SetValue(rtm.textureWidthLarge);
                    Traverse.Create(rtm).Field("textureHeightOriginal").SetValue(rtm.textureHeightLarge);
                    rtm.ResetResolution();
                }
            }
        }

        /// <summary>
        /// Sets a 3.5-second timer. OnGUI uses the timer, clamped to 0–1, as alpha, so the message
        /// is fully opaque for 2.5 seconds and then fades over the last second.
        /// </summary>
        public void ShowNotification(string msg)
        {
            notificationMessage = msg;
            notificationTimer = 3.5f;
        }

        private void InitStyles()
        {
            if (stylesInitialized) return;

            // 1×1 textures serve as solid, semi-transparent fills for the window and notification
            // backgrounds.
            windowBgTexture = new Texture2D(1, 1);
            windowBgTexture.SetPixel(0, 0, new Color(0.08f, 0.09f, 0.13f, 0.95f));
            windowBgTexture.Apply();

            notifyBgTexture = new Texture2D(1, 1);
            notifyBgTexture.SetPixel(0, 0, new Color(0.05f, 0.06f, 0.1f, 0.9f));
            notifyBgTexture.Apply();

            windowStyle = new GUIStyle(GUI.skin.window);
            windowStyle.normal.background = windowBgTexture;
            windowStyle.onNormal.background = windowBgTexture;
            windowStyle.normal.textColor = Color.white;
            windowStyle.padding = new RectOffset(16, 16, 16, 16);

            headerStyle = new GUIStyle(GUI.skin.label);
            headerStyle.fontSize = 15;
            headerStyle.fontStyle = FontStyle.Bold;
            headerStyle.normal.textColor = new Color(0.35f, 0.85f, 1.0f);

            labelStyle = new GUIStyle(GUI.skin.label);
            labelStyle.fontSize = 12;
            labelStyle.normal.textColor = Color.white;

            subLabelStyle = new GUIStyle(GUI.skin.label);
            subLabelStyle.fontSize = 11;
            subLabelStyle.normal.textColor = new Color(0.72f, 0.75f, 0.8f);

            toggleStyle = new GUIStyle(GUI.skin.toggle);
            toggleStyle.fontSize = 12;
            toggleStyle.normal.textColor = Color.white;
            toggleStyle.onNormal.textColor = new Color(0.4f, 1.0f, 0.5f);

            buttonStyle = new GUIStyle(GUI.skin.button);
            buttonStyle.fontSize = 12;
            buttonStyle.fontStyle = FontStyle.Bold;
            buttonStyle.normal.textColor = Color.white;

            notificationStyle = new GUIStyle(GUI.skin.box);
            notificationStyle.normal.background = notifyBgTexture;
            notificationStyle.normal.textColor = new Color(0.4f, 1.0f, 0.5f);
            notificationStyle.fontSize = 14;
            notificationStyle.fontStyle = FontStyle.Bold;
            notificationStyle.alignment = TextAnchor.MiddleCenter;

            stylesInitialized = true;
        }

        void OnGUI()
        {
            InitStyles();

            if (notificationTimer > 0 && !string.IsNullOrEmpty(notificationMessage))
            {
                // Alpha is the remaining time clamped to 0–1. With 0.4 s left, the box is drawn at
                // 40% opacity.
                float alpha = Mathf.Clamp01(notificationTimer);
                Color oldColor = GUI.color;
                GUI.color = new Color(1f, 1f, 1f, alpha);
                // Centred with integer division: on a 1920-pixel-wide screen, x = (1920 − 500) / 2
                // = 710.
                GUI.Box(new Rect((Screen.width - 500) / 2, 25, 500, 38), notificationMessage, notificationStyle);
                GUI.color = oldColor;
            }

            if (showMenu)
            {
                // GUI.Window returns the rectangle after any drag. Storing it back keeps the
                // window where the user moved it.
                windowRect = GUI.Window(987654, windowRect, DrawWindow, "Fog HD v1.0", windowStyle);
            }
        }

        private void DrawWindow(int windowID)
        {
            GUILayout.BeginVertical();
            GUILayout.Space(6);

            GUILayout.Label("── ТУМАН И ДАЛЬНОСТЬ ОБЗОРА ──", headerStyle);
            // The value is written only when the toggle actually changed, so the entry is not
            // reassigned on every GUI pass.
            bool newDisableFog = GUILayout.Toggle(DisableFog.Value, " Полностью отключить туман (No Fog) [F2]", toggleStyle);
            if (newDisableFog != DisableFog.Value) DisableFog.Value = newDisableFog;

            // Extended-fog options are hidden while fog is disabled, since the patches ignore them
            // in that case.
            if (!DisableFog.Value)
            {
                bool newExtended = GUILayout.Toggle(ExtendedFog.Value, " Увеличенная дальность тумана (Extended Fog)", toggleStyle);
                if (newExtended != ExtendedFog.Value) ExtendedFog.Value = newExtended;

                if (ExtendedFog.Value)
                {
                    GUILayout.Label($"Множитель тумана: {FogMultiplier.Value:F1}x", subLabelStyle);
                    // The slider's result is written back on every GUI pass while these options
                    // are visible.
                    FogMultiplier.Value = GUILayout.HorizontalSlider(FogMultiplier.Value, 1.5f, 6.0f);
                }
            }

            GUILayout.Label($"Дальность прорисовки (Draw Distance): {(int)RenderDistance.Value} м", subLabelStyle);
            RenderDistance.Value = GUILayout.HorizontalSlider(RenderDistance.Value, 200.0f, 1500.0f);

            GUILayout.Space(10);
            GUILayout.Label("── ГРАФИКА И ЧЕТКОСТЬ ──", headerStyle);

            bool newNativeRes = GUILayout.Toggle(NativeResolution.Value, " Родное HD-разрешение экрана (Native Screen Res) [F3]", toggleStyle);
            // ApplyResolution rebuilds the render texture, so it runs only on a real change, not
            // on every GUI pass.
            if (newNativeRes != NativeResolution.Value)
            {
                NativeResolution.Value = newNativeRes;
                ApplyResolution(newNativeRes);
            }
            GUILayout.Label("Убирает пикселизацию 3D-мира, делает картинку четкой.", subLabelStyle);

            GUILayout.Space(4);
            // The percentage shown is the value times 200. The maximum 0.40 displays as 80%.
            GUILayout.Label($"Подсветка теней / Яркость (Brightness Boost) [F4]: {(int)(BrightnessBoost.Value * 200f)}%", subLabelStyle);
            BrightnessBoost.Value = GUILayout.HorizontalSlider(BrightnessBoost.Value, 0.0f, 0.40f);

            GUILayout.Space(10);
            GUILayout.Label("── ОЧИСТКА ЭКРАНА (ПОСТ-ЭФФЕКТЫ) [F6] ──", headerStyle);

            DisableGrain.Value = GUILayout.Toggle(DisableGrain.Value, " Без зернистости (No Film Grain)", toggleStyle);
            DisableMotionBlur.Value = GUILayout.Toggle(DisableMotionBlur.Value, " Без смазывания движения (No Motion Blur)", toggleStyle);
            DisableVignette.Value = GUILayout.Toggle(DisableVignette.Value, " Без затемнения по углам (No Vignette)", toggleStyle);
            DisableChromaticAberration.Value = GUILayout.Toggle(DisableChromaticAberration.Value, " Без хроматической аберрации", toggleStyle);
            DisableLensDistortion.Value = GUILayout.Toggle(DisableLensDistortion.Value, " Без искажения краев экрана (No Lens Distortion)", toggleStyle);
            DisableTopFade.Value = GUILayout.Toggle(DisableTopFade.Value, " Без затемнения сверху (No Top Fade)", toggleStyle);

            GUILayout.Space(12);
            GUILayout.BeginHorizontal();
            // Clear All resets the fog, resolution, brightness and effect flags. ExtendedFog,
            // FogMultiplier and RenderDistance are left untouched. Nothing is saved until the menu
            // closes.
            if (GUILayout.Button("Очистить всё (Clear All)", buttonStyle, GUILayout.Height(28)))
            {
                DisableFog.Value = true;
                NativeResolution.Value = true;
                BrightnessBoost.Value = 0.15f;
                DisableGrain.Value = true;
                DisableMotionBlur.Value = true;
                DisableVignette.Value = true;
                DisableChromaticAberration.Value = true;
                DisableLensDistortion.Value = true;
                DisableTopFade.Value = true;
                ApplyResolution(true);
            }
            // Same restore-and-save path as closing with F1.
            if (GUILayout.Button("Закрыть меню (F1)", buttonStyle, GUILayout.Height(28)))
            {
                showMenu = false;
                Cursor.lockState = previousLockMode;
                Cursor.visible = previousCursorVisible;
                Config.Save();
            }
            GUILayout.EndHorizontal();

            GUILayout.EndVertical();
            // Only the top 30 pixels drag the window; the large width covers the whole title bar.
            GUI.DragWindow(new Rect(0, 0, 10000, 30));
        }
    }

    // EnvironmentDirector.FogLogic prefix/postfix
    [HarmonyPatch(typeof(EnvironmentDirector), "FogLogic")]
    public static class Patch_EnvironmentDirector_FogLogic
    {
        /// <summary>
        /// Runs before the game's FogLogic. It sets the director's far-clip override to the render
        /// distance and its override timer to a large value. With fog disabled, both the current
        /// and the New fog fields get the same values, so FogLogic has nothing to move between.
        /// With extended fog, the New targets are scaled and written to the current fields, with
        /// floors of 25 and 120. For example, a target of 10–40 with a multiplier of 3 gives
        /// 30–120, and an end of 30 gives 90, which is raised to 120.
        /// </summary>
        public static void Prefix(EnvironmentDirector __instance)
        {
            if (__instance == null) return;

            float renderDist = FogHDPlugin.RenderDistance.Value;

            var traverse = Traverse.Create(__instance);
            traverse.Field("farClipPlaneOverride").SetValue(renderDist);
            traverse.Field("farClipPlaneOverrideTimer").SetValue(99999f);

            if (FogHDPlugin.DisableFog.Value)
            {
                traverse.Field("FogStartDistance").SetValue(500.0f);
                traverse.Field("FogStartDistanceNew").SetValue(500.0f);
                traverse.Field("FogEndDistance").SetValue(renderDist);
                traverse.Field("FogEndDistanceNew").SetValue(renderDist);
            }
            else if (FogHDPlugin.ExtendedFog.Value)
            {
                float mult = FogHDPlugin.FogMultiplier.Value;
                float targetStart = traverse.Field<float>("FogStartDistanceNew").Value;
                float targetEnd = traverse.Field<float>("FogEndDistanceNew").Value;

                traverse.Field("FogStartDistance").SetValue(Mathf.Max(targetStart * mult, 25.0f));
                traverse.Field("FogEndDistance").SetValue(Mathf.Max(targetEnd * mult, 120.0f));
            }
        }

        /// <summary>
        /// Runs after FogLogic has written RenderSettings and overwrites its result. Extended mode
        /// turns fog on and multiplies the distances FogLogic just set, with the same floors: a
        /// start of 20 at 3× becomes 60. Far clip planes are then raised as in LateUpdate.
        /// </summary>
        public static void Postfix(EnvironmentDirector __instance)
        {
            if (__instance == null) return;

            float renderDist = FogHDPlugin.RenderDistance.Value;

            if (FogHDPlugin.DisableFog.Value)
            {
                RenderSettings.fog = false;
                RenderSettings.fogStartDistance = 500f;
                RenderSettings.fogEndDistance = renderDist;
            }
            else
            {
                if (FogHDPlugin.ExtendedFog.Value)
                {
                    RenderSettings.fog = true;
                    float mult = FogHDPlugin.FogMultiplier.Value;
                    RenderSettings.fogStartDistance = Mathf.Max(RenderSettings.fogStartDistance * mult, 25.0f);
                    RenderSettings.fogEndDistance = Mathf.Max(RenderSettings.fogEndDistance * mult, 120.0f);
                }
            }

            Camera[] cams = Camera.allCameras;
            for (int i = 0; i < cams.Length; i++)
            {
                Camera c = cams[i];
                if (c != null && c.farClipPlane < renderDist)
                {
                    c.farClipPlane = renderDist;
                }
            }
        }
    }

    // EnvironmentDirector.AmbientLightLogic postfix
    [HarmonyPatch(typeof(EnvironmentDirector), "AmbientLightLogic")]
    public static class Patch_EnvironmentDirector_AmbientLight
    {
        /// <summary>
        /// Runs after the game sets ambient light. It adds the boost to each channel, clamps to 1
        /// and forces alpha to 1. With a boost of 0.15, (0.1, 0.1, 0.2) becomes (0.25, 0.25, 0.35).
        /// A boost of 0.001 or less changes nothing.
        /// </summary>
        public static void Postfix(EnvironmentDirector __instance)
        {
            float boost = FogHDPlugin.BrightnessBoost.Value;
            if (boost > 0.001f)
            {
                Color current = RenderSettings.ambientLight;
                RenderSettings.ambientLight = new Color(
                    Mathf.Clamp01(current.r + boost),
                    Mathf.Clamp01(current.g + boost),
                    Mathf.Clamp01(current.b + boost),
                    1.0f
                );
            }
        }
    }

    // CameraUpdate.LateUpdate prefix
    [HarmonyPatch(typeof(CameraUpdate), "LateUpdate")]
    public static class Patch_CameraUpdate_LateUpdate
    {
        /// <summary>
        /// A prefix, so CameraUpdate's LateUpdate already sees the boosted ambientLight field and
        /// the raised far planes of its own cameras. The boost uses the same per-channel clamp as
        /// the ambient-light patch.
        /// </summary>
        public static void Prefix(CameraUpdate __instance)
        {
            if (__instance == null) return;

            float boost = FogHDPlugin.BrightnessBoost.Value;
            if (boost > 0.001f)
            {
                Color current = __instance.ambientLight;
                __instance.ambientLight = new Color(
                    Mathf.Clamp01(current.r + boost),
                    Mathf.Clamp01(current.g + boost),
                    Mathf.Clamp01(current.b + boost),
                    1.0f
                );
            }

            float dist = FogHDPlugin.RenderDistance.Value;
            if (__instance.cams != null)
            {
                foreach (Camera c in __instance.cams)
                {
                    if (c != null && c.farClipPlane < dist)
                    {
                        c.farClipPlane = dist;
                    }
                }
            }
        }
    }

    // RenderTextureMain.ResetResolution
    [HarmonyPatch(typeof(RenderTextureMain), "ResetResolution")]
    public static class Patch_RenderTextureMain_ResetResolution
    {
        /// <summary>
        /// Whatever path calls ResetResolution, native mode makes it rebuild at the current screen
        /// size.
        /// </summary>
        public static void Prefix(RenderTextureMain __instance)
        {
            if (__instance == null) return;

            if (FogHDPlugin.NativeResolution.Value)
            {
                Traverse.Create(__instance).Field("textureWidthOriginal").SetValue((float)Screen.width);
                Traverse.Create(__instance).Field("textureHeightOriginal").SetValue((float)Screen.height);
            }
        }
    }

    // GraphicsManager.UpdateRenderSize
    [HarmonyPatch(typeof(GraphicsManager), "UpdateRenderSize")]
    public static class Patch_GraphicsManager_UpdateRenderSize
    {
        /// <summary>
        /// Returning false skips the game's UpdateRenderSize and applies screen-size resolution
        /// instead. This happens only in native mode with a render texture present; otherwise the
        /// game's method runs.
        /// </summary>
        public static bool Prefix()
        {
            if (FogHDPlugin.NativeResolution.Value && RenderTextureMain.instance != null)
            {
                FogHDPlugin.ApplyResolution(true);
                return false;
            }
            return true;
        }
    }

    // PostProcessing.Update postfix
    [HarmonyPatch(typeof(PostProcessing), "Update")]
    public static class Patch_PostProcessing_Update
    {
        /// <summary>
        /// Runs after each PostProcessing.Update. For every flag that is set, it clears both the
        /// effect's active state and its enabled parameter. TryGetSettings returns false when the
        /// profile lacks that effect, and the effect is then skipped. With a flag false, the effect
        /// is left as the game set it.
        /// </summary>
        public static void Postfix(PostProcessing __instance)
        {
            if (__instance == null || __instance.volume == null || __instance.volume.profile == null) return;
            var profile = __instance.volume.profile;

            if (FogHDPlugin.DisableGrain.Value)
            {
                if (profile.TryGetSettings(out Grain grain))
                {
                    grain.active = false;
                    grain.enabled.value = false;
                }
            }

            if (FogHDPlugin.DisableMotionBlur.Value)
            {
                if (profile.TryGetSettings(out MotionBlur motionBlur))
                {
                    motionBlur.active = false;
                    motionBlur.enabled.value = false;
                }
            }

            if (FogHDPlugin.DisableLensDistortion.Value)
            {
                if (profile.TryGetSettings(out LensDistortion lens))
                {
                    lens.active = false;
                    lens.enabled.value = false;
                }
            }

            if (FogHDPlugin.DisableChromaticAberration.Value)
            {
                if (profile.TryGetSettings(out ChromaticAberration chromatic))
                {
                    chromatic.active = false;
                    chromatic.enabled.value = false;
                }
            }

            if (FogHDPlugin.DisableVignette.Value)
            {
                if (profile.TryGetSettings(out Vignette vignette))
                {
                    vignette.active = false;
                    vignette.enabled.value = false;
                }
            }
        }
    }
}
