using System;
using System.IO;
using System.Linq;
using System.Text;

namespace FavoriteLinkChecker.Tests
{
    /// <summary>
    /// A fake home for one test: LocalApplicationData and ApplicationData point into a new folder.
    /// </summary>
    public sealed class Home : IDisposable
    {
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "flc-" + Guid.NewGuid().ToString("N"));

        public string Data => Path.Combine(Root, "share");

        public string Config => Path.Combine(Root, "config");

        public Home()
        {
            Directory.CreateDirectory(Data);
            Directory.CreateDirectory(Config);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Data);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Config);
        }

        /// <summary>
        /// Writes a Chromium user data folder: a profile folder per entry, with its Bookmarks file unless that
        /// is null, and a Local State naming each folder's user. Returns the first profile's folder.
        /// </summary>
        public string Chromium(string userData, params (string Folder, string UserName, string Bookmarks)[] profiles)
        {
            string root = Path.Combine(Data, userData);
            foreach (var profile in profiles)
            {
                Directory.CreateDirectory(Path.Combine(root, profile.Folder));
                if (profile.Bookmarks != null)
                {
                    File.WriteAllText(Path.Combine(root, profile.Folder, "Bookmarks"), profile.Bookmarks);
                }
            }
            File.WriteAllText(Path.Combine(root, "Local State"), "{\"profile\": {\"info_cache\": {"
                + string.Join(", ", profiles.Select(p => $"\"{p.Folder}\": {{\"name\": \"{p.UserName}\"}}")) + "}}}");
            return Path.Combine(root, profiles[0].Folder);
        }

        /// <summary>
        /// Writes Firefox's profiles.ini with one [ProfileN] section per entry, each with a relative Path=
        /// under Profiles/, and creates the profile folders. Returns the folders.
        /// </summary>
        public string[] FireFox(params string[] names)
        {
            string root = Path.Combine(Config, "Mozilla", "Firefox");
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "profiles.ini"), "[General]\nStartWithLastProfile=1\n\n" + string.Concat(names.Select((name, i) =>
                $"[Profile{i}]\nName={name}\nIsRelative=1\nPath=Profiles/{i}.{name}\n\n")));
            return names.Select((name, i) => Directory.CreateDirectory(Path.Combine(root, "Profiles", $"{i}.{name}")).FullName).ToArray();
        }

        /// <summary>
        /// Writes old Edge's spartan.edb in the ESENT stand-in's format (see README): one Favorites record
        /// per entry, flags as one byte, texts in UTF-16LE. Returns the database path.
        /// </summary>
        public string Edge(params (string Title, string Url, bool Deleted, bool Folder)[] favorites)
        {
            string dir = Path.Combine(Data, "Packages", "Microsoft.MicrosoftEdge_8wekyb3d8bbwe", "AC", "MicrosoftEdge", "User", "Default", "DataStore", "Data", "nouser1", "120712-0049", "DBStore");
            Directory.CreateDirectory(dir);
            static string Hex(byte[] bytes) => BitConverter.ToString(bytes).Replace("-", "");
            string database = Path.Combine(dir, "spartan.edb");
            File.WriteAllText(database, "[Favorites]\nRowId\tIsDeleted\tIsFolder\tTitle\tURL\tDateUpdated\n" + string.Concat(favorites.Select((f, i) =>
                string.Join("\t", Hex(BitConverter.GetBytes(i + 1)), f.Deleted ? "FF" : "00", f.Folder ? "FF" : "00",
                    Hex(Encoding.Unicode.GetBytes(f.Title)), Hex(Encoding.Unicode.GetBytes(f.Url)), "") + "\n")));
            return database;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            Directory.Delete(Root, true);
        }
    }
}
