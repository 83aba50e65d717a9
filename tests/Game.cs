using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
        readonly Action<string> log = Engine.Log;   // a test may catch the log; it is given back at the end

        public Game(int itempay = 1)
        {
            Directory.CreateDirectory(ResourcesDir);
            File.WriteAllText(Path.Combine(ResourcesDir, "config.txt"), "itempay=" + itempay + ",monthtotal=0,cyber=0");
        }

        /// <summary>Starts (or starts again) the program on this game's saved data.</summary>
        public Game Start() { ResetStatics(typeof(minifight.GameManager).Assembly); play.Program.Start(Prefs, ResourcesDir); return this; }

        /// <summary>A real start is a new process; tests start again in this one, so the game's static fields go back to
        /// their first values (taken at the first start).</summary>
        static Dictionary<FieldInfo, object> firstValues;
        static void ResetStatics(Assembly game)
        {
            var all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            if (firstValues == null)
            {
                firstValues = game.GetTypes().Where(t => !t.IsGenericTypeDefinition).SelectMany(t => t.GetFields(all))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
                return;
            }
            foreach (var kv in firstValues) kv.Key.SetValue(null, Fresh(kv.Value, game));
        }
        static object Fresh(object v, Assembly game)
        {
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) copy.Add(e);
                return copy;
            }
            if (v is IDictionary || v != null && v.GetType().Assembly == game && !(v is Delegate))
                return Activator.CreateInstance(v.GetType(), true);
            return v;
        }
        public string Do(params string[] commands)
        {
            string last = "";
            foreach (var c in commands) last = play.Program.Command(c);
            return last;
        }
        public string Look() => play.Program.Look();
        public void Dispose() { Engine.Log = log; try { Directory.Delete(Dir, true); } catch (IOException) { } }
    }
}
