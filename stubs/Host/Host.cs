// Stand-in for the game host: builds a small level, loads the named plugin the way the mod loader
// does, then runs one engine frame per line of standard input and prints what is on screen and the
// scene's state after each frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class Host
{
    public readonly BaseUnityPlugin Plugin;
    public readonly Camera MainCamera;
    public readonly Camera TopCamera;
    public readonly EnvironmentDirector Director;
    public readonly PostProcessProfile Profile = new PostProcessProfile();
    private int frame;

    public Host(string pluginName)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        Screen.width = 1920;
        Screen.height = 1080;
        // Unity's Screen.width, Screen.height and Time.unscaledDeltaTime are read-only; this
        // stub's are set here, and Frame changes them again for screen and wait lines.
        Time.unscaledDeltaTime = 0.02f;

        MainCamera = new Camera("Main Camera");
        TopCamera = new Camera("Top Camera") { farClipPlane = 100f };
        // Camera.main is read-only in Unity, which finds the camera tagged MainCamera; here it is
        // assigned.
        Camera.main = MainCamera;
        SemiFunc.playerCameraLocal = MainCamera;

        // Unity components made with new belong to no GameObject and get no Awake or Update calls
        // from the engine; here they are made with new and handed to Engine.
        Director = new EnvironmentDirector
        {
            FogStartDistance = 10f, FogStartDistanceNew = 10f, FogEndDistance = 30f, FogEndDistanceNew = 30f,
            AmbientColor = new Color(0.1f, 0.1f, 0.2f)
        };
        Engine.Add(Director);
        Engine.Add(new CameraUpdate { cams = new List<Camera> { MainCamera, TopCamera } });
        Engine.Add(new RenderTextureMain { textureWidthLarge = 640f, textureHeightLarge = 360f });
        Engine.Add(new GraphicsManager());
        Profile.settings.AddRange(new PostProcessEffectSettings[] { new Grain(), new MotionBlur(), new LensDistortion(), new ChromaticAberration(), new Vignette() });
        Engine.Add(new PostProcessing { volume = new PostProcessVolume { profile = Profile } });
        Engine.Add(new CameraTopFade { Mesh = new Renderer() });

        Plugin = PluginLoader.Load(Assembly.Load(pluginName))[0];
    }

    /// <summary>
    /// Runs one frame with what the line says happens in it and returns the printout.
    /// </summary>
    public string Frame(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < words.Length; i++)
        {
            switch (words[i])
            {
                case "click":
                    GUI.click = string.Join(" ", words, i + 1, words.Length - i - 1);
                    i = words.Length;
                    break;
                case "slide":
                    GUI.slideIndex = int.Parse(words[++i]);
                    GUI.slideValue = float.Parse(words[++i]);
                    break;
                case "drag":
                    GUI.dragX = float.Parse(words[++i]);
                    GUI.dragY = float.Parse(words[++i]);
                    break;
                case "screen":
                    Screen.width = int.Parse(words[++i]);
                    Screen.height = int.Parse(words[++i]);
                    break;
                case "wait":
                    Time.unscaledDeltaTime = float.Parse(words[++i]);
                    break;
                default:
                    Input.keysDown.Add(Enum.Parse<KeyCode>(words[i]));
                    break;
            }
        }

        DateTime saved = File.GetLastWriteTimeUtc(Plugin.Config.ConfigFilePath);
        var text = new StringBuilder($"frame {++frame}: {line}\n");
        foreach (string drawn in Engine.RunFrame())
        {
            text.Append("  " + drawn + "\n");
        }
        Time.unscaledDeltaTime = 0.02f;

        text.Append($"  fog {(RenderSettings.fog ? "on" : "off")} {RenderSettings.fogStartDistance:0.##}-{RenderSettings.fogEndDistance:0.##} m\n");
        text.Append($"  far clip: {MainCamera.name} {MainCamera.farClipPlane:0.##}, {TopCamera.name} {TopCamera.farClipPlane:0.##}\n");
        text.Append($"  ambient {RenderSettings.ambientLight}\n");
        text.Append($"  render texture {RenderTextureMain.instance.renderTextureWidth} x {RenderTextureMain.instance.renderTextureHeight}\n");
        var effects = new List<string>();
        foreach (PostProcessEffectSettings effect in Profile.settings)
        {
            effects.Add(effect.GetType().Name + (effect.active && effect.enabled.value ? " on" : " off"));
        }
        text.Append("  effects: " + string.Join(", ", effects) + "\n");
        text.Append($"  top fade {(CameraTopFade.Instance.Mesh.enabled ? "shown" : "hidden")}\n");
        text.Append($"  cursor {Cursor.lockState}, {(Cursor.visible ? "visible" : "hidden")}\n");
        if (File.GetLastWriteTimeUtc(Plugin.Config.ConfigFilePath) != saved)
        {
            text.Append($"  config saved: {Plugin.Config.ConfigFilePath}\n");
        }
        return text.ToString();
    }

    public static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        var host = new Host(args[0]);
        foreach (ConfigEntryBase entry in host.Plugin.Config.Entries)
        {
            Console.WriteLine($"config {host.Plugin.Config.ConfigFilePath}: {entry.Section}.{entry.Key} = {entry.BoxedValue}");
        }
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.Write(host.Frame(line));
        }
    }
}
