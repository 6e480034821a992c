/*
 * Abstract description of a game mode. Each subclass builds the game and save modules it needs and
 * names its shared data assets, starting day state and title key. It also tags itself with a
 * save-system mode type. The cutscene, lighting and the Init and End hooks are optional and do
 * nothing by default.
 */
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using static MiteZa.SaveSystem.SaveNode;
using TrustYourDoctor.Core.Cutscene;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.Lighting;
using UnityEngine;

namespace TrustYourDoctor.Core.GameModes
{
    public abstract class GameMode
    {
        public abstract GameModule[] GenerateGameModules();
        public abstract SaveModule[] GenerateSaveModules();
        public abstract GameModeCommonData GameDataReferences { get; }
        public abstract DayState GetInitialState();
        public abstract string GetModeTitleKey();

        public virtual CutsceneInfo GetInitialCutscene() => null;
        public virtual LightingType InitialLighting => LightingType.None;
        public abstract MiteZa.SaveSystem.SaveNode.GameMode GameModeType { get; }

        public virtual void Init(){}
        
        public virtual void End(){}
    }
}
