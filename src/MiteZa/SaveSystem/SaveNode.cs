/*
 * Metadata for one save slot, built either live from the running game or from its stored
 * SaveNodeDto. The live constructor reads coins and the doctor's name from current modules. The
 * DTO constructor parses the stored text back and records SaveError entries, rather than throwing,
 * for a missing file, another version or unparsable dates. parentId links a slot to the one it was
 * made from, with -1 meaning none.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MiteZa.Common.Miscellaneous.Version;
using Version = MiteZa.Common.Miscellaneous.Version.Version;

namespace MiteZa.SaveSystem
{
    [Serializable]
    public class SaveNode : IGetId
    {
        
        public int id;
        public string fileName;
        public int day;
        public Version version;
        public DateTime updateTime;
        public DateTime createTime;
        public GameMode gameMode;
        public string  doctorName;

        public int Id
        {
            get => id;
            set => id = value;
        }

        public int parentId = -1;

        public int money = -1;
        public List<SaveError> saveErrors = new List<SaveError>();


        public enum GameMode
        {
            ClassicMode,
            ChillMode,
            TimeRushMode,
            InfinityMode,
            DoNoHarmMode,
            Nightmare
        }
        
        public class SaveError
        {
            public string errorKey;
            public bool isCritical;

            /// <summary>
            /// Errors are critical unless stated otherwise; of the errors added below, only the
            /// date error is non-critical.
            /// </summary>
            public SaveError(string argErrorKey, bool argIsCritical = true)
            {
                errorKey = argErrorKey;
                isCritical = argIsCritical;
            }
        }

        public SaveNode(SaveNode argParentNode)
        {
            // Every live node is stamped with the one version the DTO constructor accepts without
            // error.
            version = new Version("v.1.1");

            if (argParentNode != null)
            {
                parentId = argParentNode.id;
            }

            // Needs a GlobalGameVariablesModule in the gameplay container; GetModule returns null
            // when there is none, and the GetCoins call below then throws.
            var globalGameVariablesModule = GameModules.GameModulesHandler.GameModules
                .GetModule<global::TrustYourDoctor.Core.GameVariables.GlobalGameVariablesModule>();

            var save = SaveUtils.SaveData.GetModule<global::TrustYourDoctor.Runtime.SaveModules.PlayerSaveModule>();

            money = globalGameVariablesModule.GetCoins();
            doctorName = save.doctorName;
        }

        public SaveNode(SaveNodeDto argSaveNodeDto)
        {
            fileName = argSaveNodeDto.fileName;
            day = argSaveNodeDto.day;
            // A date not in round-trip "O" form leaves the field at DateTime's default, year 1,
            // which the check below reports.
            DateTime.TryParseExact(argSaveNodeDto.createTime, "O", CultureInfo.InvariantCulture, DateTimeStyles.None, out createTime);
            DateTime.TryParseExact(argSaveNodeDto.updateTime, "O", CultureInfo.InvariantCulture, DateTimeStyles.None, out updateTime);
            // A version string not in "v.x.y" form makes the Version constructor throw here
            // instead of adding an error.
            version = new Version(argSaveNodeDto.version);
            id = argSaveNodeDto.id;
            parentId = argSaveNodeDto.parentId;

            // The stored fileName has no extension; CheckSaveFile appends it and looks in the
            // current profile's folder.
            if (!SaveUtils.CheckSaveFile(argSaveNodeDto.fileName))
            {
                saveErrors.Add(new SaveError("SaveErrors/File error"));
            }

            if (version != new Version("v.1.1"))
            {
                saveErrors.Add(new SaveError("SaveErrors/Version error"));
            }

            if (createTime.Year == 1 || updateTime.Year == 1)
            {
                saveErrors.Add(new SaveError("SaveErrors/Date parse error", false));
            }
            
            var tempGameMode = SaveNode.GameMode.ClassicMode;

            // Enum.TryParse is case-sensitive here and also accepts a numeric string. Anything it
            // rejects, including null, leaves ClassicMode.
            var parseResult = Enum.TryParse(argSaveNodeDto.mode, out GameMode parsedResult);

            if (parseResult)
            {
                tempGameMode = parsedResult;
            }

            gameMode = tempGameMode;

            money = argSaveNodeDto.money;
            doctorName = argSaveNodeDto.doctorName;
        }

        public void UpdateSlot()
        {
            // Needs the same GlobalGameVariablesModule as the live constructor; both time stamps
            // are reset to now.
            day = GameModules.GameModulesHandler.GameModules
                .GetModule<global::TrustYourDoctor.Core.GameVariables.GlobalGameVariablesModule>().GetCurrentDay();
            createTime = DateTime.Now;
            updateTime = DateTime.Now;
        }
    }
}
