/*
 * Holds a pack's file path, fixed at construction, and a shared static list of the file names of
 * the game's own packs.
 */
using System.Collections.Generic;

namespace Common
{
    public class PackFile
    {
        // File names of the packs that ship with the game itself
        public static readonly List<string> caPackList = new List<string>
        {
            "boot.pack", "data.pack", "local_en.pack", "local_en_patch.pack", "models.pack", "models2.pack", "movies.pack",
            "movies2.pack", "patch.pack", "patch2.pack", "patch_movies.pack", "sound.pack", "terrain.pack"
        };

        public PackFile(string filepath)
        {
            Filepath = filepath;
        }

        /// <summary>
        /// Stored exactly as passed, with no check of null or path format.
        /// </summary>
        public string Filepath { get; }
    }
}
