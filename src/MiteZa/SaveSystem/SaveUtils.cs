/*
 * Static file layer for saves. Every path sits under persistentDataPath in a folder named after
 * the current profile, recomputed on each call. Game saves are stored as "slot_N" or named files
 * with the dgsf extension, and the global settings file lives in a Config subfolder. SaveData
 * holds the current game and GlobalSave the cross-game data; the load methods replace them and the
 * save methods write them out as JSON text. All reads and writes go through the private helpers at
 * the bottom, which take the cryptography branch only when that field is set.
 */
using System;
using System.IO;
using MiteZa.Common.Profile;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace MiteZa.SaveSystem
{
    public static class SaveUtils
    {
        /// <summary>
        /// Null until LoadGlobal or other code assigns it; AddGlobalModules, OnGUI and SaveGlobal
        /// all dereference it.
        /// </summary>
        public static SaveData GlobalSave;
        public static SaveData SaveData { get; private set; } = new SaveData();

        /// <summary>
        /// Needs ProfileModule in the global container. Every path goes through this, so a profile
        /// change moves later saves and loads to a new folder.
        /// </summary>
        private static string ProfileName =>
            GameModulesHandler.GlobalModules
                .GetModule<ProfileModule>().Profile
                .ProfileName;
        
        public const int DefaultSlot = 0;
        /// <summary>
        /// For profile name "123" this is persistentDataPath/Profile_123.
        /// </summary>
        private static string BaseDirectory => Path.Combine(Application.persistentDataPath, "Profile_" + ProfileName);

        public static string FileExtension => "dgsf";
        /// <summary>
        /// Null here, so each read and write below takes its plain-text branch.
        /// </summary>
        private static readonly ICryptography _cryptographyAlgorithm = null;
        
        public static string ConfigPath => Path.Combine(BaseDirectory, "Config");

        public static void AddRequiredModules(bool @continue = false)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Requires GlobalSave to be set first; adds the three modules in this order.
        /// </summary>
        public static void AddGlobalModules(bool @continue = false)
        {
            GlobalSave.AddModule<SavesMapSaveModule>(@continue);
            GlobalSave.AddModule<SettingsSaveModule>(@continue);
            GlobalSave.AddModule<AnalyticsSaveModule>(@continue);
        }

        public static void OnGUI()
        {
            SaveData.OnGUI();
            GlobalSave.OnGUI();
        }

        /// <summary>
        /// Writes the current SaveData's JSON; slot 3 goes to slot_3.dgsf in the profile folder.
        /// </summary>
        public static void SaveToSlot(int slot)
        {
            string path = BaseDirectory;
            string fileName = $"slot_{slot}.{FileExtension}";

            // The slot number is recorded before the write, so it is stored even if the write then
            // throws.
            PlayerPrefs.SetInt("current_slot", slot);

            CreateFile(SaveData.GetJsonSaveData(), path, fileName);
        }

        public static void DeleteSlot(int slot)
        {
            string path = BaseDirectory;
            string fileName = $"slot_{slot}.{FileExtension}";
            DeleteFile(path, fileName);
        }

        public static SaveData LoadFromSlot(int slot)
        {
            // Replaces SaveData with the loaded slot; GetSlotById throws if the file is missing.
            SaveData = GetSlotById(slot);
            return SaveData;
        }

        public static void Load(SaveData argSaveData)
        {
            SaveData = argSaveData;
        }
        
        /// <summary>
        /// Throws through ReadFile when the folder or file is missing, unlike GetSlotByName, which
        /// returns null.
        /// </summary>
        public static SaveData GetSlotById(int slot)
        {
            string path = BaseDirectory;
            string fileName = $"slot_{slot}.{FileExtension}";
            string file = ReadFile(path, fileName);

            var saveData = new SaveData();
            saveData.LoadSaveData(file);

            return saveData;
        }

        public static void SaveToSlot(string name, bool autoSave = false)
        {
            // An autosave ignores the given name and always writes AutoSave.dgsf, replacing the
            // previous one.
            if (autoSave)
            {
                name = "AutoSave";
            }
            string path = BaseDirectory;
            string fileName = $"{name}.{FileExtension}";

            PlayerPrefs.SetString("current_slot_name", name);

            CreateFile(SaveData.GetJsonSaveData(), path, fileName);
        }

        /// <summary>
        /// Tests for existence by reading: it returns TryReadFile's result, so the whole file is
        /// read and then discarded.
        /// </summary>
        public static bool CheckSaveFile(string name)
        {
            string path = BaseDirectory;
            string fileName = $"{name}.{FileExtension}";
            var readResult = TryReadFile(path, fileName, out var file);
            return readResult;
        }

        public static void DeleteSlot(string name)
        {
            string path = BaseDirectory;
            string fileName = $"{name}.{FileExtension}";
            DeleteFile(path, fileName);
        }

        /// <summary>
        /// Ends the current SaveData first. If the named file is missing, SaveData becomes null,
        /// which the ?. in later replacements tolerates.
        /// </summary>
        public static void LoadFromSlot(string name)
        {
            SaveData?.End();
            SaveData = GetSlotByName(name);
        }

        public static SaveData GetSlotByName(string name)
        {
            string path = BaseDirectory;
            string fileName = $"{name}.{FileExtension}";

            var readResult = TryReadFile(path, fileName, out var file);

            if (!readResult)
            {
                return null;
            }

            var saveData = new SaveData();
            saveData.LoadSaveData(file);

            return saveData;
        }

        /// <summary>
        /// Uses the asset's text directly, without going through the cryptography field.
        /// </summary>
        public static SaveData GetSlotByTextFile(TextAsset textAsset)
        {
            string file = textAsset.text;

            var saveData = new SaveData();
            saveData.LoadSaveData(file);

            return saveData;
        }

        public static SaveData GetSlotByPath(string fullPath)
        {
            string file = ReadFile(fullPath);

            var saveData = new SaveData();
            saveData.LoadSaveData(file);

            return saveData;
        }

        public static void DeleteSlotByPath(string fullPath)
        {
            DeleteFile(fullPath);
        }

        /// <summary>
        /// fileName is used as given inside the profile folder, with no extension added.
        /// </summary>
        public static void SaveSlotByPath(SaveData saveData, string fileName)
        {
            CreateFile(saveData.GetJsonSaveData(), BaseDirectory, fileName);
        }

        /// <summary>
        /// Ends the current save, if any, before swapping in a fresh one; LoadByData does the same
        /// with supplied data.
        /// </summary>
        public static void NewSave()
        {
            SaveData?.End();
            SaveData = new SaveData();
        }

        public static void LoadByData(SaveData data)
        {
            SaveData?.End();
            SaveData = data;
        }

        public static void SaveGlobal()
        {
            string fileName = $"settings.{FileExtension}";
            CreateFile(GlobalSave.GetJsonSaveData(), ConfigPath, fileName);
        }

        public static void DeleteGlobal()
        {
            string fileName = $"settings.{FileExtension}";
            DeleteFile(ConfigPath, fileName);
        }

        /// <summary>
        /// Throws when the Config folder or settings.dgsf is missing, so GlobalExist can be checked
        /// first. GlobalSave is assigned only after the read succeeds.
        /// </summary>
        public static void LoadGlobal()
        {
            string fileName = $"settings.{FileExtension}";
            string file = ReadFile(ConfigPath, fileName);
            GlobalSave = new SaveData();
            GlobalSave.LoadSaveData(file);
        }

        public static bool GlobalExist()
        {
            string fileName = $"settings.{FileExtension}";
            var path = Path.Combine(ConfigPath, fileName);
            return File.Exists(path);
        }

        public static string[] GetSlotsPaths()
        {
            // Lists top-level files only, so the Config settings file is excluded while AutoSave
            // and named saves are included. Throws if the profile folder does not exist yet.
            var files = Directory.GetFiles(BaseDirectory, $"*.{FileExtension}");
            return files;
        }

        /// <summary>
        /// Returns null rather than throwing when slot_N.dgsf is absent.
        /// </summary>
        public static string TryGetSaveSlotPath(int slotID)
        {
            string path = BaseDirectory;
            string fileName = $"slot_{slotID}.{FileExtension}";
            string fullPath = Path.Combine(path, fileName);
            // Normalises separators to the platform's own, so the returned path matches the OS.
            fullPath = fullPath.Replace('/', Path.DirectorySeparatorChar);
            if (!File.Exists(fullPath))
            {
                return null;
            }

            return fullPath;
        }

        public static bool TryReadFile(string path, string fileName, out string contents)
        {
            string fullPath = Path.Combine(path, fileName);

            // A missing folder or file gives false with empty contents instead of an exception.
            if (!Directory.Exists(path) || !File.Exists(fullPath))
            {
                contents = string.Empty;
                return false;
            }

            contents = _cryptographyAlgorithm != null
                ? _cryptographyAlgorithm.Decrypt(File.ReadAllBytes(fullPath))
                : File.ReadAllText(fullPath);

            return true;
        }

        /// <summary>
        /// Throws a plain Exception naming the missing folder or file.
        /// </summary>
        private static string ReadFile(string path, string fileName)
        {
            string fullPath = Path.Combine(path, fileName);

            if (!Directory.Exists(path))
            {
                throw new Exception($"Directory: {path}  does not exist");                
            }
            
            if (!File.Exists(fullPath))
            {
                throw new Exception($"File: {fullPath}  does not exist");
            }

            return _cryptographyAlgorithm != null
                ? _cryptographyAlgorithm.Decrypt(File.ReadAllBytes(fullPath))
                : File.ReadAllText(fullPath);
        }

        private static string ReadFile(string fullPath)
        {
            if (!File.Exists(fullPath))
            {
                throw new Exception($"File: {fullPath}  does not exist");
            }

            return _cryptographyAlgorithm != null
                ? _cryptographyAlgorithm.Decrypt(File.ReadAllBytes(fullPath))
                : File.ReadAllText(fullPath);
        }

        private static string ReadFile(TextAsset textAsset)
        {
            if (!textAsset)
            {
                throw new Exception("TextAsset is null!");
            }

            return _cryptographyAlgorithm != null
                ? _cryptographyAlgorithm.Decrypt(textAsset.bytes)
                : textAsset.text;
        }

        private static void CreateFile(string content, string path, string fileName)
        {
            string fullPath = Path.Combine(path, fileName);

            // Creates the profile or Config folder on the first save.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            if (_cryptographyAlgorithm != null)
            {
                // FileMode.Create replaces an existing file. BinaryWriter.Write(byte[]) writes the
                // raw encrypted bytes with no length prefix, matching the ReadAllBytes path in the
                // readers.
                using (var file =
                    new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.Read))
                using (var writer = new BinaryWriter(file))
                {
                    var data = _cryptographyAlgorithm.Encrypt(content);
                    writer.Write(data);
                }
            }
            else
            {
                using (var file =
                    new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.Read))
                using (var writer = new StreamWriter(file))
                {
                    writer.Write(content);
                }
            }
        }

        private static void DeleteFile(string path, string fileName)
        {
            string fullPath = Path.Combine(path, fileName);

            // Does nothing when the folder or file is absent, so deleting a slot that never
            // existed is not an error.
            if (!Directory.Exists(path))
            {
                return;
            }

            if (!File.Exists(fullPath))
            {
                return;
            }

            File.Delete(fullPath);
        }

        /// <summary>
        /// Passes straight to File.Delete, which does not throw for a missing file but does for a
        /// missing folder.
        /// </summary>
        private static void DeleteFile(string fullPath)
        {
            File.Delete(fullPath);
        }

        /// <summary>
        /// Removes every folder under persistentDataPath, other than the current profile's own,
        /// whose last "_" part is not the current profile name, including folders not made by this code.
        /// </summary>
        public static void DeleteOldDirectories()
        {
            string persistentDataPath = Application.persistentDataPath;

            if (!Directory.Exists(persistentDataPath))
            {
                return;
            }

            var directories = Directory.GetDirectories(persistentDataPath);

            foreach (var directory in directories)
            {
                var splittedDirectory = directory.Split(Path.DirectorySeparatorChar);
                var folderNameParts = splittedDirectory[^1].Split("_");
                // A folder is kept when the last underscore part of its name equals the profile
                // name, as "Cache_123" is for profile "123". The second check covers names that
                // contain underscores: for profile "a_b", "Profile_a_b" splits to a last part of
                // "b", so only the full-name match keeps it.
                if (folderNameParts[^1] != ProfileName && splittedDirectory[^1] != "Profile_" + ProfileName)
                {
                    Directory.Delete(directory, true);
                }
            }
        }

        /// <summary>
        /// Deletes every dgsf file that GetSlotsPaths lists, autosaves included; the global
        /// settings file in Config is left.
        /// </summary>
        public static void ClearSaves()
        {
            var saveSlotsPaths = GetSlotsPaths();
            foreach (var saveSlotsPath in saveSlotsPaths)
            {
                DeleteSlotByPath(saveSlotsPath);
            }
        }
    }
}
