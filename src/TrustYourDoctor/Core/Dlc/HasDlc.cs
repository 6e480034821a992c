/*
 * Serializable DLC condition: Evaluate is true when the global DlcModule reports the DLC named in
 * the serialized field as present.
 */
using System;
using MiteZa.GameModules;
using UnityEngine;

namespace TrustYourDoctor.Core.Dlc
{
    [Serializable]
    public class HasDlc : DlcConditions
    {
        [SerializeField]
        private string dlcName;

        public override bool Evaluate()
        {
            return GameModulesHandler.GlobalModules.GetModule<DlcModule>().HasDlc(dlcName);
        }
    }
}
