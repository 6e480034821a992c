/*
 * On Start, reads every DLC that Steam reports for the app into a name-to-flag map, and HasDlc
 * answers from that map. A name Steam did not report counts as false, and so does any query made
 * before Start has filled the map.
 */
using System.Collections.Generic;
using MiteZa.GameModules;
using Steamworks;
using UnityEngine;

namespace TrustYourDoctor.Core.Dlc
{
    public class DlcModule : GameModule
    {
        private readonly Dictionary<string, bool> _dlcDictionary = new();

        public override void Start()
        {
            int dlcCount = SteamApps.GetDLCCount();
            for (int i = 0; i < dlcCount; i++)
            {
                // A 256-character buffer whose length is passed to Steam as the size limit it may
                // write into.
                string dlcName = new string('\0', 256);
                if (SteamApps.BGetDLCDataByIndex(i, out AppId_t appId, out bool isInstalled, out dlcName, dlcName.Length))
                {
                    // Keys are trimmed names; Dictionary.Add throws if two DLCs yield the same
                    // trimmed name.
                    _dlcDictionary.Add(dlcName.Trim(), isInstalled);
            
                    // Выводим информацию
                    Debug.Log($"DLC: {dlcName.Trim()} (ID: {appId}) - {(isInstalled ? "Установлен" : "Не куплен")}");
                }
                
            }
        }

        /// <summary>
        /// Takes DLC name from DlcTable on Steam 
        /// </summary>
        /// <param name="argDlcName"></param>
        /// <returns></returns>
        public bool HasDlc(string argDlcName)
        {
            // The lookup is exact and case-sensitive against the trimmed names stored at Start.
            if (_dlcDictionary.TryGetValue(argDlcName, out bool argResult))
            {
                return argResult;
            }

            return false;
        }
    }
}
