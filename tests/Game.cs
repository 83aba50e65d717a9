using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>Drives the real game as the start program does: scene builders, frame loop, typed commands; its own saved data and config.</summary>
    public class Game : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "minifight-" + Guid.NewGuid().ToString("N"));
        public string Prefs => Path.Combine(Dir, "prefs.txt");
        public string ResourcesDir => Path.Combine(Dir, "Resources");

        public Game(int itempay = 1)
        {
            Directory.CreateDirectory(ResourcesDir);
            File.WriteAllText(Path.Combine(ResourcesDir, "config.txt"), "itempay=" + itempay + ",monthtotal=0,cyber=0");
        }

        /// <summary>Starts (or starts again) the program on this game's saved data.</summary>
        public Game Start() { play.Program.Start(Prefs, ResourcesDir); return this; }
        public string Do(params string[] commands)
        {
            string last = "";
            foreach (var c in commands) last = play.Program.Command(c);
            return last;
        }
        public string Look() => play.Program.Look();
        public void Dispose() { try { Directory.Delete(Dir, true); } catch (IOException) { } }
    }
}
