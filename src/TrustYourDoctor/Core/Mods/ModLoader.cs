/*
 * Reads the Mods.dgsf file from a Mods folder under the application's data path and parses it with
 * JsonUtility into ModData.
 */
using System.IO;
using UnityEngine;

namespace TrustYourDoctor.Core.Mods
{
    public static class ModLoader
    {
        private static readonly string modsPath = Path.Combine(Application.dataPath, "Mods");
        private static readonly string fileName = "Mods.dgsf";
        public static ModData Load()
        {
            if (!Directory.Exists(modsPath))
            {
                return null;
            }
            string path = Path.Combine(modsPath, fileName);
            if (!File.Exists(path))
            {
                return null;
            }
            // A missing folder, a missing file, an unreadable file or malformed JSON all return
            // null, which ApplyMods treats as having no mods.
            try
            {
                string json = File.ReadAllText(path);
                return JsonUtility.FromJson<ModData>(json);
            }
            catch
            {
                return null;
            }
        }
    }
}
