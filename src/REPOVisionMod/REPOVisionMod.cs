/*
 * Adjusts the game's visuals through a BepInEx plugin, Harmony patches and a settings window. The
 * plugin binds config entries when it loads. Hotkeys and the window change those entries.
 * LateUpdate and the static Apply methods push them into RenderSettings, the cameras and the
 * render texture. The patch classes read the same static entries whenever the game runs its fog,
 * ambient light, camera, resolution and post-processing methods, and then override or extend what
 * those methods set. All of these parts share the static ConfigEntry fields, so each one sees a
 * change right away, but only Config.Save writes the changes to disk.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace REPOVisionMod
{
    [BepInPlugin("com.antigravity.repovision", "Fog HD", "1.0.2")]
    public class REPOVisionPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Set in Awake; the patch classes read the static entries below directly, not through this
        /// reference.
        /// </summary>
        public static REPOVisionPlugin Instance;
        public static ConfigEntry<bool> DisableFog;
        public static ConfigEntry<bool> ExtendedFog;
        public static ConfigEntry<float> FogMultiplier;
        public static ConfigEntry<float> RenderDistance;
        public static ConfigEntry<bool> NativeResolution;
        public static ConfigEntry<float> BrightnessBoost;
        
        public static ConfigEntry<bool> DisableGrain;
        public static ConfigEntry<bool> DisableMotionBlur;
        public static ConfigEntry<bool> DisableVignette;
        public static ConfigEntry<bool> DisableChromaticAberration;
        public static ConfigEntry<bool> DisableLensDistortion;
        public static ConfigEntry<bool> DisableTopFade;

        private void Awake()
        {
            Instance = this;

            // The Bind calls run before PatchAll, so every entry exists before any patch can read
            // it; a patch firing first would dereference a null field.
            DisableFog = Config.Bind("Vision", "DisableFog", true, "Completely disable fog / Полное отключение тумана");
            ExtendedFog = Config.Bind("Vision", "ExtendedFog", false, "Extend fog distance if fog is not disabled / Увеличить дистанцию тумана");
            FogMultiplier = Config.Bind("Vision", "FogMultiplier", 2.5f, "Fog distance multiplier (1.5x - 5.0x) / Множитель дальности тумана");
            RenderDistance = Config.Bind("Vision", "RenderDistance", 180f, "Camera view distance (optimal 120-250m for high FPS) / Дальность прорисовки (метры)");
            
            NativeResolution = Config.Bind("Graphics", "NativeResolution", true, "Force native monitor resolution instead of retro pixelation / Родное HD-разрешение");
            BrightnessBoost = Config.Bind("Graphics", "BrightnessBoost", 0.12f, "Ambient brightness boost (0.0 to 0.35) / Подсветка теней и темных зон");
            
            DisableGrain = Config.Bind("PostProcessing", "DisableGrain", true, "Disable film grain noise / Отключить шум зернистости");
            DisableMotionBlur = Config.Bind("PostProcessing", "DisableMotionBlur", true, "Disable camera motion blur / Отключить размытие в движении");
            DisableVignette = Config.Bind("PostProcessing", "DisableVignette", true, "Disable dark vignette corners / Отключить темную виньетку по краям");
            DisableChromaticAberration = Config.Bind("PostProcessing", "DisableChromaticAberration", true, "Disable chromatic aberration / Отключить хроматическую аберрацию");
            DisableLensDistortion = Config.Bind("PostProcessing", "DisableLensDistortion", true, "Disable lens distortion / Отключить искажение линзы");
            DisableTopFade = Config.Bind("PostProcessing", "DisableTopFade", true, "Disable camera top fade gradient / Отключить затемнение сверху");

            var harmony = new Harmony("com.antigravity.repovision");
            harmony.PatchAll();
            
            Logger.LogInfo("Fog HD v1.0.2 loaded successfully!");
        }

        private bool showMenu = false;
        /// <summary>
        /// Window position and size in screen pixels; GUI.Window returns the dragged rect each
        /// frame, and OnGUI stores it back here.
        /// </summary>
        private Rect windowRect = new Rect(50, 50, 440, 560);
        /// <summary>
        /// Cursor state captured when the menu opens, so that closing the menu (by key or by
        /// button) restores exactly what the game had.
        /// </summary>
        private CursorLockMode previousLockMode = CursorLockMode.None;
        private bool previousCursorVisible = true;

        private string notificationMessage = "";
        /// <summary>
        /// Seconds left for the on-screen message; Update counts it down and OnGUI uses it both as
        /// the visibility test and as the fade alpha.
        /// </summary>
        private float notificationTimer = 0f;

        private void Update()
        {
            // Opening saves the game's cursor lock and visibility, then frees the cursor for the
            // window. Closing restores them and saves the config, so changes made in the window
            // reach disk only when the menu closes.
            if (Input.GetKeyDown(KeyCode.F1) || Input.GetKeyDown(KeyCode.Insert))
            {
                showMenu = !showMenu;
                if (showMenu)
                {
                    previousLockMode = Cursor.lockState;
                    previousCursorVisible = Cursor.visible;
                    Cursor.lockState = CursorLockMode.None;
                    Cursor.visible = true;
                }
                else
                {
                    Cursor.lockState = previousLockMode;
                    Cursor.visible = previousCursorVisible;
                    Config.Save();
                }
            }

            if (Input.GetKeyDown(KeyCode.F2))
            {
                // Unlike the window toggles, each hotkey saves the config at once.
                DisableFog.Value = !DisableFog.Value;
                ApplyFogState();
                ShowNotification("Туман: " + (DisableFog.Value ? "ОТКЛЮЧЕН" : "ВКЛЮЧЕН (Ванильный)") + " [F2]");
                Config.Save();
            }

            if (Input.GetKeyDown(KeyCode.F3))
            {
                NativeResolution.Value = !NativeResolution.Value;
                ApplyResolution(NativeResolution.Value);
                ShowNotification("Разрешение: " + (NativeResolution.Value ? "HD NATIVE" : "RETRO PIXEL (Vanilla)") + " [F3]");
                Config.Save();
            }

            if (Input.GetKeyDown(KeyCode.F4))
            {
                // A two-state toggle over a continuous value. Anything above 0.02 counts as on and
                // drops to 0. Anything at or below it jumps to 0.15; for example, 0.12 goes to 0
                // and 0.01 goes to 0.15.
                if (BrightnessBoost.Value > 0.02f)
                {
                    BrightnessBoost.Value = 0.0f;
                    ShowNotification("Подсветка теней: ВЫКЛ [F4]");
                }
                else
                {
                    BrightnessBoost.Value = 0.15f;
                    ShowNotification("Подсветка теней: ВКЛ (+15%) [F4]");
                }
                Config.Save();
            }

            if (Input.GetKeyDown(KeyCode.F6))
            {
                // All six flags are driven from the grain flag alone, so a mixed set becomes
                // uniform. For example, grain disabled with vignette enabled gives fxActive false,
                // and then every effect flag turns false.
                bool fxActive = !DisableGrain.Value;
                DisableGrain.Value = fxActive;
                DisableMotionBlur.Value = fxActive;
                DisableVignette.Value = fxActive;
                DisableChromaticAberration.Value = fxActive;
                DisableLensDistortion.Value = fxActive;
                DisableTopFade.Value = fxActive;
                ShowNotification("Очистка экрана: " + (fxActive ? "ВКЛЮЧЕНА" : "ВЫКЛЮЧЕНА") + " [F6]");
                Config.Save();
            }

            if (notificationTimer > 0)
            {
                // Uses unscaled time, so the message still counts down while the game's time scale
                // is slowed or zero.
                notificationTimer -= Time.unscaledDeltaTime;
            }
        }

        /// <summary>
        /// Runs every frame after Update, so it reapplies the no-fog state over any game code that
        /// turned fog back on or shortened the camera range during the frame.
        /// </summary>
        private void LateUpdate()
        {
            if (DisableFog.Value)
            {
                RenderSettings.fog = false;
                float range = RenderDistance.Value;
                // With fog off these distances do not show, but they are set anyway: for a 180 m
                // range, fog would span 144 m to 180 m if it were enabled again.
                RenderSettings.fogStartDistance = range * 0.8f;
                RenderSettings.fogEndDistance = range;

                // Far clip is only raised to the range and never lowered here, so a camera that
                // already sees farther keeps its distance.
                if (Camera.main != null && Camera.main.farClipPlane < range)
                {
                    Camera.main.farClipPlane = range;
                }

                // Reads the static field playerCameraLocal of SemiFunc by reflection, covering the
                // player camera in case it is not the one tagged as Camera.main.
                Camera cam = Traverse.Create(typeof(SemiFunc)).Field<Camera>("playerCameraLocal").Value;
                if (cam != null && cam.farClipPlane < range)
                {
                    cam.farClipPlane = range;
                }
            }
            else
            {
                // When fog is allowed, only the flag is forced; the distances are left to the game
                // and to the FogLogic patch.
                RenderSettings.fog = true;
            }

            if (CameraTopFade.Instance != null && CameraTopFade.Instance.Mesh != null)
            {
                // The mesh is switched on or off every frame, so turning the setting back off
                // brings the top fade back.
                CameraTopFade.Instance.Mesh.enabled = !DisableTopFade.Value;
            }
        }

        /// <summary>
        /// Immediate counterpart to the per-frame logic, called when a setting changes. The no-fog
        /// branch sets far clip to the range outright, even lowering it; LateUpdate by contrast
        /// only raises it.
        /// </summary>
        public static void ApplyFogState()
        {
            if (DisableFog.Value)
            {
                RenderSettings.fog = false;
                float range = RenderDistance.Value;
                RenderSettings.fogStartDistance = range * 0.8f;
                RenderSettings.fogEndDistance = range;
                if (Camera.main != null) Camera.main.farClipPlane = range;
            }
            else
            {
                RenderSettings.fog = true;
                // Fog goes back to a 0–30 m band. Far clip is cut to 35 m only when it exceeds 50
                // m, so a clip between 35 and 50 m is left alone.
                RenderSettings.fogStartDistance = 0f;
                RenderSettings.fogEndDistance = 30f;
                if (Camera.main != null && Camera.main.farClipPlane > 50f)
                {
                    Camera.main.farClipPlane = 35f; // Vanilla clipping
                }
            }
        }

        /// <summary>
        /// Native mode writes the screen size into the private original-size fields and rebuilds
        /// through ResetResolution, whose patched prefix writes the same values. Otherwise the
        /// game's GraphicsManager recomputes the size. Its prefix patch passes this call through
        /// only while NativeResolution is false, and it calls back here only with true, which never
        /// reaches UpdateRenderSize again, so the two do not recurse.
        /// </summary>
        public static void ApplyResolution(bool nativeHD)
        {
            RenderTextureMain rtm = RenderTextureMain.instance;
            // Nothing is done before the render texture object exists, so a toggle made then takes
            // effect only when the game next resets the resolution.
            if (rtm == null) return;

            if (nativeHD)
            {
                // The fields hold floats, so the int screen size is cast first; for example,
                // 1920×1080 becomes 1920f and 1080f.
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
                    // Without a GraphicsManager, the large texture size stands in as the
                    // non-native resolution.
                    Traverse.Create(rtm).Field("textureWidthOriginal").SetValue(rtm.textureWidthLarge);
                    Traverse.Create(rtm).Field("textureHeightOriginal").SetValue(rtm.textureHeightLarge);
                    rtm.ResetResolution();
                }
            }
        }

        public void ShowNotification(string msg)
        {
            notificationMessage = msg;
            // Three seconds total. OnGUI clamps the timer to 0–1 for alpha, so the message stays
            // fully opaque for two seconds and fades over the last one.
            notificationTimer = 3f; // 3 seconds
        }

        private GUIStyle windowStyle, headerStyle, labelStyle, subLabelStyle, toggleStyle, buttonStyle;
        private GUIStyle notificationStyle;
        private Texture2D windowBgTexture, notifyBgTexture;
        private bool stylesInitialized = false;

        /// <summary>
        /// Called from OnGUI because GUI.skin can only be read inside OnGUI. The flag makes the
        /// textures and styles get built once instead of every GUI event.
        /// </summary>
        private void InitStyles()
        {
            if (stylesInitialized) return;

            // One-pixel textures stretched as flat, mostly opaque backgrounds for the window and
            // the notification box.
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
            headerStyle.normal.textColor = new Color(0.35f, 0.85f, 1f);

            labelStyle = new GUIStyle(GUI.skin.label);
            labelStyle.fontSize = 12;
            labelStyle.normal.textColor = Color.white;

            subLabelStyle = new GUIStyle(GUI.skin.label);
            subLabelStyle.fontSize = 11;
            subLabelStyle.normal.textColor = new Color(0.72f, 0.75f, 0.8f);

            toggleStyle = new GUIStyle(GUI.skin.toggle);
            toggleStyle.fontSize = 12;
            toggleStyle.normal.textColor = Color.white;
            toggleStyle.onNormal.textColor = new Color(0.4f, 1f, 0.5f);

            buttonStyle = new GUIStyle(GUI.skin.button);
            buttonStyle.fontSize = 12;
            buttonStyle.fontStyle = FontStyle.Bold;
            buttonStyle.normal.textColor = Color.white;

            notificationStyle = new GUIStyle(GUI.skin.box);
            notificationStyle.normal.background = notifyBgTexture;
            notificationStyle.normal.textColor = new Color(0.4f, 1f, 0.5f);
            notificationStyle.fontSize = 14;
            notificationStyle.fontStyle = FontStyle.Bold;
            notificationStyle.alignment = TextAnchor.MiddleCenter;

            stylesInitialized = true;
        }

        private void OnGUI()
        {
            InitStyles();

            // Notification HUD
            if (notificationTimer > 0 && !string.IsNullOrEmpty(notificationMessage))
            {
                // As the timer goes from 1 to 0, alpha falls with it. GUI.color is restored
                // afterwards so the tint does not carry over to the window drawn next.
                float alpha = Mathf.Clamp01(notificationTimer);
                Color origColor = GUI.color;
                GUI.color = new Color(1f, 1f, 1f, alpha);
                // Centered horizontally, 440 px wide, 25 px from the top. For a 1920 px screen the
                // x position is (1920 − 440) / 2 = 740.
                GUI.Box(new Rect((Screen.width - 440) / 2, 25, 440, 36), notificationMessage, notificationStyle);
                GUI.color = origColor;
            }

            // The notification is drawn even when the menu is closed; only the window depends on
            // showMenu.
            if (!showMenu) return;

            windowRect = GUI.Window(987654, windowRect, DrawWindow, "Fog HD v1.0.2", windowStyle);
        }

        /// <summary>
        /// Window callback that GUI.Window calls with the given ID. Toggles that change fog or
        /// resolution call the matching Apply method at once. Sliders and post-effect toggles only
        /// change the entry and leave it to the per-frame code and the patches to pick up.
        /// </summary>
        private void DrawWindow(int windowID)
        {
            GUILayout.BeginVertical();
            GUILayout.Space(6);

            GUILayout.Label("── ТУМАН И ДАЛЬНОСТЬ ОБЗОРА ──", headerStyle);
            bool newDisableFog = GUILayout.Toggle(DisableFog.Value, " Полностью отключить туман (No Fog) [F2]", toggleStyle);
            if (newDisableFog != DisableFog.Value)
            {
                DisableFog.Value = newDisableFog;
                ApplyFogState();
            }

            // Extended fog and its multiplier are shown only while fog is enabled, because the
            // FogLogic patch reads them only in that case.
            if (!DisableFog.Value)
            {
                bool newExtendedFog = GUILayout.Toggle(ExtendedFog.Value, " Увеличенная дальность тумана (Extended Fog)", toggleStyle);
                if (newExtendedFog != ExtendedFog.Value)
                {
                    ExtendedFog.Value = newExtendedFog;
                    ApplyFogState();
                }

                if (ExtendedFog.Value)
                {
                    GUILayout.Label("Множитель тумана: " + FogMultiplier.Value.ToString("F1") + "x", subLabelStyle);
                    // The slider limits the multiplier to 1.5–5.0, but a value typed into the
                    // config file is not clamped here.
                    FogMultiplier.Value = GUILayout.HorizontalSlider(FogMultiplier.Value, 1.5f, 5.0f);
                }
            }

            GUILayout.Label("Дальность обзора (FPS Оптимально: 120-200м): " + (int)RenderDistance.Value + " м", subLabelStyle);
            float newDist = GUILayout.HorizontalSlider(RenderDistance.Value, 80f, 350f);
            // Slider moves of 1 m or less are dropped, so RenderDistance and the fog update only
            // on larger steps.
            if (Mathf.Abs(newDist - RenderDistance.Value) > 1f)
            {
                RenderDistance.Value = newDist;
                ApplyFogState();
            }

            GUILayout.Space(10);
            GUILayout.Label("── ГРАФИКА И ЧЕТКОСТЬ ──", headerStyle);

            bool newNative = GUILayout.Toggle(NativeResolution.Value, " Родное HD-разрешение экрана (Native Screen Res) [F3]", toggleStyle);
            if (newNative != NativeResolution.Value)
            {
                NativeResolution.Value = newNative;
                ApplyResolution(newNative);
            }
            GUILayout.Label("Если мало FPS на слабой видеокарте — выключите эту опцию [F3].", subLabelStyle);

            GUILayout.Space(4);
            // The shown percent is the boost times 200, so the default 0.12 reads as 24% and the
            // 0.35 maximum as 70%.
            GUILayout.Label("Подсветка теней / Яркость (Brightness Boost) [F4]: " + (int)(BrightnessBoost.Value * 200) + "%", subLabelStyle);
            BrightnessBoost.Value = GUILayout.HorizontalSlider(BrightnessBoost.Value, 0f, 0.35f);

            GUILayout.Space(10);
            GUILayout.Label("── ОЧИСТКА ЭКРАНА (ПОСТ-ЭФФЕКТЫ) [F6] ──", headerStyle);

            DisableGrain.Value = GUILayout.Toggle(DisableGrain.Value, " Без зернистости (No Film Grain)", toggleStyle);
            DisableMotionBlur.Value = GUILayout.Toggle(DisableMotionBlur.Value, " Без смазывания движения (No Motion Blur)", toggleStyle);
            DisableVignette.Value = GUILayout.Toggle(DisableVignette.Value, " Без затемнения по углам (No Vignette)", toggleStyle);
            DisableChromaticAberration.Value = GUILayout.Toggle(DisableChromaticAberration.Value, " Без хроматической аберрации", toggleStyle);
            DisableLensDistortion.Value = GUILayout.Toggle(DisableLensDistortion.Value, " Без искажения краев экрана (No Lens Distortion)", toggleStyle);
            DisableTopFade.Value = GUILayout.Toggle(DisableTopFade.Value, " Без затемнения сверху (No Top Fade)", toggleStyle);

            GUILayout.Space(14);
            GUILayout.BeginHorizontal();

            // Restores the values bound in Awake for most entries, but ExtendedFog and
            // FogMultiplier are not touched. It then applies fog and native resolution directly,
            // and the changes are saved when the menu closes.
            if (GUILayout.Button("Сброс (Рекомендуемое)", buttonStyle, GUILayout.Height(28)))
            {
                DisableFog.Value = true;
                RenderDistance.Value = 180f;
                NativeResolution.Value = true;
                BrightnessBoost.Value = 0.12f;
                DisableGrain.Value = true;
                DisableMotionBlur.Value = true;
                DisableVignette.Value = true;
                DisableChromaticAberration.Value = true;
                DisableLensDistortion.Value = true;
                DisableTopFade.Value = true;
                ApplyFogState();
                ApplyResolution(true);
            }

            if (GUILayout.Button("Закрыть меню (F1)", buttonStyle, GUILayout.Height(28)))
            {
                showMenu = false;
                Cursor.lockState = previousLockMode;
                Cursor.visible = previousCursorVisible;
                Config.Save();
            }

            GUILayout.EndHorizontal();
            GUILayout.Space(4);
            GUILayout.Label("Горячие клавиши: F1 (Меню) | F2 (Туман) | F3 (HD) | F4 (Яркость) | F6 (Эффекты)", subLabelStyle);

            GUILayout.EndVertical();
            // Only a 30 px strip at the top acts as a drag handle; the large width just covers the
            // whole window.
            GUI.DragWindow(new Rect(0, 0, 10000, 30));
        }
    }

    [HarmonyPatch(typeof(EnvironmentDirector), "FogLogic")]
    public static class Patch_EnvironmentDirector_FogLogic
    {
        /// <summary>
        /// Runs after the game's FogLogic, so it overrides whatever fog that method set. The camera
        /// comes from the director's private MainCamera field by reflection, with Camera.main as
        /// the fallback.
        /// </summary>
        public static void Postfix(EnvironmentDirector __instance)
        {
            if (__instance == null) return;

            Camera cam = Traverse.Create(__instance).Field<Camera>("MainCamera").Value;
            if (cam == null) cam = Camera.main;

            if (REPOVisionPlugin.DisableFog.Value)
            {
                RenderSettings.fog = false;
                float range = REPOVisionPlugin.RenderDistance.Value;
                RenderSettings.fogStartDistance = range * 0.8f;
                RenderSettings.fogEndDistance = range;

                if (cam != null)
                {
                    // Unlike LateUpdate, this sets far clip to the range directly, which can also
                    // shorten it.
                    cam.farClipPlane = range;
                }
            }
            else
            {
                RenderSettings.fog = true;
                if (REPOVisionPlugin.ExtendedFog.Value)
                {
                    // Scales the distances the original method just wrote, with lower limits. For
                    // example, start 10 and end 30 with a multiplier of 2.5 give 25 and 75. Far
                    // clip then becomes at least 80, so the fog fades out before the geometry is
                    // cut off.
                    float mult = REPOVisionPlugin.FogMultiplier.Value;
                    RenderSettings.fogStartDistance = Mathf.Max(RenderSettings.fogStartDistance * mult, 20f);
                    RenderSettings.fogEndDistance = Mathf.Max(RenderSettings.fogEndDistance * mult, 70f);

                    if (cam != null)
                    {
                        cam.farClipPlane = Mathf.Max(cam.farClipPlane, RenderSettings.fogEndDistance + 5f);
                    }
                }
            }
        }
    }

    [HarmonyPatch(typeof(EnvironmentDirector), "AmbientLightLogic")]
    public static class Patch_EnvironmentDirector_AmbientLight
    {
        /// <summary>
        /// Adds the boost to each color channel of the ambient light that AmbientLightLogic just
        /// set, clamping each channel to 1 and forcing alpha to 1. For example, r 0.1 with a boost
        /// of 0.12 gives 0.22, and r 0.95 gives 1. Boosts of 0.001 or less are treated as off.
        /// </summary>
        public static void Postfix(EnvironmentDirector __instance)
        {
            float boost = REPOVisionPlugin.BrightnessBoost.Value;
            if (boost > 0.001f)
            {
                Color c = RenderSettings.ambientLight;
                RenderSettings.ambientLight = new Color(
                    Mathf.Clamp01(c.r + boost),
                    Mathf.Clamp01(c.g + boost),
                    Mathf.Clamp01(c.b + boost),
                    1.0f
                );
            }
        }
    }

    [HarmonyPatch(typeof(CameraUpdate), "LateUpdate")]
    public static class Patch_CameraUpdate_LateUpdate
    {
        /// <summary>
        /// Raises the component's ambientLight field in the same way as the AmbientLightLogic
        /// patch. It runs as a prefix, so the original LateUpdate sees the raised color.
        /// </summary>
        public static void Prefix(CameraUpdate __instance)
        {
            if (__instance == null) return;
            
            float boost = REPOVisionPlugin.BrightnessBoost.Value;
            if (boost > 0.001f)
            {
                Color c = __instance.ambientLight;
                __instance.ambientLight = new Color(
                    Mathf.Clamp01(c.r + boost),
                    Mathf.Clamp01(c.g + boost),
                    Mathf.Clamp01(c.b + boost),
                    1.0f
                );
            }
        }
    }

    [HarmonyPatch(typeof(RenderTextureMain), "ResetResolution")]
    public static class Patch_RenderTextureMain_ResetResolution
    {
        /// <summary>
        /// Runs before every ResetResolution, including the game's own calls, so native mode
        /// persists even when the game rebuilds the texture itself. When NativeResolution is false,
        /// the fields are left as the game set them.
        /// </summary>
        public static void Prefix(RenderTextureMain __instance)
        {
            if (__instance == null) return;
            
            if (REPOVisionPlugin.NativeResolution.Value)
            {
                Traverse.Create(__instance).Field("textureWidthOriginal").SetValue((float)Screen.width);
                Traverse.Create(__instance).Field("textureHeightOriginal").SetValue((float)Screen.height);
            }
        }
    }

    [HarmonyPatch(typeof(GraphicsManager), "UpdateRenderSize")]
    public static class Patch_GraphicsManager_UpdateRenderSize
    {
        /// <summary>
        /// Returning false skips the game's UpdateRenderSize and applies native resolution instead.
        /// This only happens when native mode is on and the render texture exists; otherwise the
        /// original runs.
        /// </summary>
        public static bool Prefix()
        {
            if (REPOVisionPlugin.NativeResolution.Value && RenderTextureMain.instance != null)
            {
                REPOVisionPlugin.ApplyResolution(true);
                return false;
            }
            return true;
        }
    }

    [HarmonyPatch(typeof(PostProcessing), "Update")]
    public static class Patch_PostProcessing_Update
    {
        /// <summary>
        /// Runs after each PostProcessing Update. For each effect flagged off that the profile
        /// contains, it clears both the settings' active flag and its enabled parameter. It only
        /// turns effects off, and a profile without a given effect is skipped through
        /// TryGetSettings.
        /// </summary>
        public static void Postfix(PostProcessing __instance)
        {
            if (__instance == null || __instance.volume == null || __instance.volume.profile == null) return;
            var profile = __instance.volume.profile;

            if (REPOVisionPlugin.DisableGrain.Value)
            {
                if (profile.TryGetSettings(out Grain g))
                {
                    g.active = false;
                    g.enabled.value = false;
                }
            }

            if (REPOVisionPlugin.DisableMotionBlur.Value)
            {
                if (profile.TryGetSettings(out MotionBlur m))
                {
                    m.active = false;
                    m.enabled.value = false;
                }
            }

            if (REPOVisionPlugin.DisableLensDistortion.Value)
            {
                if (profile.TryGetSettings(out LensDistortion ld))
                {
                    ld.active = false;
                    ld.enabled.value = false;
                }
            }

            if (REPOVisionPlugin.DisableChromaticAberration.Value)
            {
                if (profile.TryGetSettings(out ChromaticAberration ca))
                {
                    ca.active = false;
                    ca.enabled.value = false;
                }
            }

            if (REPOVisionPlugin.DisableVignette.Value)
            {
                if (profile.TryGetSettings(out Vignette v))
                {
                    v.active = false;
                    v.enabled.value = false;
                }
            }
        }
    }
}
