using System;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using HarmonyLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FogHD.Tests
{
    /// <summary>
    /// Starts a plugin in the host stand-in, in a folder of its own, and takes its Harmony patches
    /// off again afterwards, so that the two plugins never patch the game at once.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;
        private readonly string home = Directory.GetCurrentDirectory();
        protected Host host;

        protected HostTest()
        {
            Directory.SetCurrentDirectory(folder);
        }

        /// <summary>
        /// Starts the plugin after writing the given lines into its config file, as a former run
        /// would have saved them.
        /// </summary>
        protected Host Start(string plugin, params string[] savedConfig)
        {
            new Harmony("tests").UnpatchAll();
            if (savedConfig.Length > 0)
            {
                Directory.CreateDirectory("config");
                string guid = plugin == "FogHDMod" ? "com.garlalix.foghd" : "com.antigravity.repovision";
                File.WriteAllLines(Path.Combine("config", guid + ".cfg"), savedConfig);
            }
            host = new Host(plugin);
            return host;
        }

        protected object Setting(string key)
        {
            return host.Plugin.Config.Entries.Single(e => e.Key == key).BoxedValue;
        }

        protected string Saved()
        {
            return File.ReadAllText(host.Plugin.Config.ConfigFilePath);
        }

        public void Dispose()
        {
            new Harmony("tests").UnpatchAll();
            Directory.SetCurrentDirectory(home);
            Directory.Delete(folder, true);
        }
    }
}
