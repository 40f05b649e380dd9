using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Tests
{
    /// <summary>Plays the host as a player would: commands piped in, the printed log and screens read back.</summary>
    public static class Player
    {
        public static string NewHome() => Directory.CreateTempSubdirectory("game-home-").FullName;

        public static string Play(string home, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            start.Environment["HOME"] = home;
            using var host = Process.Start(start);
            host.StandardInput.Write(string.Join("\n", commands) + "\n");
            host.StandardInput.Close();
            var output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return output;
        }

        public static string Play(params string[] commands) => Play(NewHome(), commands);

        /// <summary>The Level scene for a player whose profile is the given JSON.</summary>
        public static string PlayLevel(string profile, params string[] commands)
        {
            var home = NewHome();
            WriteProfile(home, "Zed", profile);
            return Play(home, new[] { "scene Level" }.Concat(commands).ToArray());
        }

        /// <summary>The screen printed by the index-th show.</summary>
        public static string Screen(string output, int index) => Regex.Split(output, "-- scene ").Skip(1).ElementAt(index);

        /// <summary>Writes a player's profile file as the game stores it.</summary>
        public static void WriteProfile(string home, string name, string json)
        {
            var folder = Path.Combine(home, ".config", "Game", "Profiles");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name + ".json"), json);
        }
    }
}
