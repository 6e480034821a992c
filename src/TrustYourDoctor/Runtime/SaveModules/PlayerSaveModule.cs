/*
 * Player profile save holding the doctor name and the tutorial-skip choice.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.SaveMap;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [Serializable]
    public class PlayerSaveModule : MiteZa.SaveSystem.SaveModule
    {
        public string doctorName;
        public bool skipTutorials;

        public override void New()
        {
            doctorName = string.Empty;
            // A new save starts with an empty name and copies this run's skip choice from the
            // global saves-map module.
            skipTutorials = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().skipTutorialsThisRun;
        }
    }
}
