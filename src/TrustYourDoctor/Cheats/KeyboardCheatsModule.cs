/*
 * Polls the keyboard on every module tick and routes key presses to debug actions. The backquote
 * key toggles the cheats window. Single keys drive the clock alarm, treatment score, illness
 * printout, lamp, drunk effect and coin balance. Setting Pause skips all key handling. The clock
 * action lives in its own field and is reached here through the U key.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using UnityEngine;
using MiteZa.Extensions;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MiteZa.TrustYourDoctor.Shaders.DrunkEffect;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.UI;

namespace TrustYourDoctor.Cheats
{
    public class KeyboardCheatsModule : MiteZa.GameModules.GameModule
    {
        public bool Pause { get; set; }

        public Cheat[] cheats = {
            new CreatureCheat("Manipulator"),
            new CreatureCheat("Fishman"),
            new CreatureCheat("Killer"),
            new TotemCheat("Manipulator"),
            new TotemCheat("Fishman"),
            new TotemCheat("Killer"),
            new CassandraWishlistCheat(),
            new LaudanumCheat(),
            new PanaceaCheat(), 
            new LightCarouselCheat(),
        };

        private Cheat clockCheat = new ClockAnomalyCheat();

        public override void Tick()
        {
            base.Tick();
            // Checked after base.Tick, so the base module still updates while key handling is
            // suspended.
            if (Pause) return;

            CheatsMenu();
            IllnessCheats();
            LightingCheats();
            DrunkEffectCheats();
            MoneyCheats();
        }

        private void CheatsMenu()
        {
            // Acts as a toggle. If the widget is found it is hidden; otherwise it is shown, with
            // the current Time.timeScale stored in its context.
            if (Input.GetKeyDown(KeyCode.BackQuote))
            {
                var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
                if (uiModule.GetWidget("_cheatsMenu", out CheatsWindowWidget widget))
                {
                    uiModule.HideWidgetAtOnce("_cheatsMenu");
                }
                else
                {
                    uiModule.ShowWidgetAtOnce("_cheatsMenu", new CheatsWindowWidget.Context{cachedTimeScale = Time.timeScale});
                }
            }
            if (Input.GetKeyDown(KeyCode.U)) clockCheat.ExecuteCheat();
        }

        private void LightingCheats()
        {
            if (Input.GetKeyDown(KeyCode.T))
            {
                var lightingModule = GameModulesHandler.GameModules.GetModule<LightingGameModule>();
                var currLight = lightingModule.CurrentLighting;
                // T flips the current light on or off; when there is no current lighting it
                // restocks a basic lamp instead.
                if (currLight != null) currLight.IsOn = !currLight.IsOn;
                else lightingModule.RestockLightingManual(LightingType.BasicLamp);
            }
        }

        private void IllnessCheats()
        {
            if (Input.GetKeyDown(KeyCode.Equals))
                AddTreatmentScore(1);

            if (Input.GetKeyDown(KeyCode.Minus))
                AddTreatmentScore(-1);

            if (Input.GetKeyDown(KeyCode.P))
                PrintIllness();

            // Adds to the treatment score of the patient in the current visit process, and does
            // nothing when no patient visit is inside.
            void AddTreatmentScore(float score)
            {
                if (GameModulesHandler.GameModules.GetModule<VisitorModule>()
                    .TryGetInsideProcess<PatientVisitProcess>(out var process))
                    process.Patient.TreatmentModel.Editor_AddScore(score);
            }

            void PrintIllness()
            {
                // Unlike AddTreatmentScore, this tolerates a missing visitor module by using
                // TryGetModule.
                if (GameModulesHandler.GameModules.TryGetModule<VisitorModule>(out var visitor) &&
                    visitor.TryGetInsideProcess<PatientVisitProcess>(out var process))
                    process.Patient.TreatmentModel.Editor_PrintIllness();
            }
        }

        private void DrunkEffectCheats()
        {
            if (Input.GetKeyDown(KeyCode.O))
            {
                // O toggles the effect. An active controller found in the scene ends its effect.
                // Otherwise a dev controller is loaded from Resources, instantiated and started.
                var controller = FindObjectOfType<DrunkEffectController>(false);

                if (controller)
                {
                    controller.EndEffect();
                }
                else
                {
                    controller = Instantiate(Resources.Load<DrunkEffectController>("DrunkEffectController_Dev"));
                    controller.StartEffect();
                }
            }
        }

        private void MoneyCheats()
        {
            if (Input.GetKeyDown(KeyCode.N))
            {
                var moneyModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
                // N adds 5 coins with no upper limit.
                var newCoins = moneyModule.GetCoins() + 5;
                
                moneyModule.SetCoins(newCoins);
            }
            
            if (Input.GetKeyDown(KeyCode.M))
            {
                var moneyModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
                var newCoins = moneyModule.GetCoins() - 5;

                // M subtracts 5 but clamps at zero, so 3 coins become 0 rather than -2.
                if (newCoins < 0)
                    newCoins = 0;
                
                moneyModule.SetCoins(newCoins);
            }
        }
        
    }
}
