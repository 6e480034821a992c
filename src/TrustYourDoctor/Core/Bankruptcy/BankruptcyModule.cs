/*
 * Tracks the game's bankruptcy state, re-evaluating it each time the day state changes or a
 * visitor leaves. Start loads the configuration asset and subscribes to both event buses, End
 * unsubscribes, and StartBankruptcyEndingEvent hands the configured ending visitor process to the
 * visitor module. A bankruptcy is set only while medicine stock is at or below the threshold, and
 * its severity comes from comparing coins with the main medicine's cost.
 */
namespace TrustYourDoctor.Core.Bankruptcy
{
    using MiteZa.Core;
    using MiteZa.GameModules;
    using GameModules = MiteZa.GameModules;
    using System.Linq;
    using TrustYourDoctor.Core.DayConclusion;
    using TrustYourDoctor.Core.DayTime;
    using TrustYourDoctor.Core.GameItems;
    using TrustYourDoctor.Core.GameVariables;
    using TrustYourDoctor.Core.PatientAcceptance;
    using TrustYourDoctor.Core.TimeModule;
    using TrustYourDoctor.Runtime.EventsBus;
    using UnityEngine;

    public class BankruptcyModule : GameModule
    {
        public enum BankruptcyType
        {
            /// <summary>
            /// None is 0, so a new module reports no bankruptcy until an update sets a type.
            /// </summary>
            None = 0,
            Bankruptcy_1,
            Bankruptcy_2
        }

        private const string BankruptcyInfoPath = "BankruptcyInfo";

        public BankruptcyType bankruptcyType;
        public int bankruptcyStartTime;
        private BankruptcyInfo _bankruptcyInfo;

        public BankruptcyInfo BankruptcyInfo => _bankruptcyInfo;

        public override void Start()
        {
            // StartBankruptcyEndingEvent and UpdateBankruptcy both read this loaded asset, so
            // Start must run before either.
            _bankruptcyInfo = Resources.Load<BankruptcyInfo>(BankruptcyInfoPath);

            EventGameModule eventGameModule = GameModules.GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventGameModule.VisitorEventBus.VisitorLeft += OnVisitorLeft;
            eventGameModule.DayFlowEventsBus.OnDayStateChanged += OnDayStateChange;
        }

        public override void End()
        {
            EventGameModule eventGameModule = GameModules.GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventGameModule.VisitorEventBus.VisitorLeft -= OnVisitorLeft;
            eventGameModule.DayFlowEventsBus.OnDayStateChanged -= OnDayStateChange;
        }

        public void StartBankruptcyEndingEvent()
        {
            VisitorProcess visitorProcess = _bankruptcyInfo.bankruptcyEndingEvent.VisitorProcess;

            VisitorModule visitorModule = GameModules.GameModulesHandler.GameModules.GetModule<VisitorModule>();
            visitorModule.StartProcess(visitorProcess);
        }

        private void OnDayStateChange(DayState argDayState)
        {
            UpdateBankruptcy();
        }

        private void OnVisitorLeft(IVisitor argVisitor)
        {
            UpdateBankruptcy();
        }

        private void UpdateBankruptcy()
        {
            // A fill percentage strictly above the threshold clears the bankruptcy; one equal to
            // the threshold goes on to the cost check.
            if (Singleton<GameInventories>.Instance.medicines.FillPercentage() > _bankruptcyInfo.medicineBankruptcyThreshold)
            {
                bankruptcyType = BankruptcyType.None;
                return;
            }

            GlobalGameVariablesModule globalData = GameModules.GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();

            DoctorExpenditureData.SimplifiedCostReference mainMedicineCost = GameModules.GameModulesHandler.GameModules.
                GetModule<DayConclusionGameModule>().ExpenditureData.simplifiedCosts
                    .FirstOrDefault(sr => sr.key == "MainMedicine");

            // When the cost entry is missing the error is logged and bankruptcyType keeps the
            // value the previous update left.
            if (mainMedicineCost == null)
            {
                Debug.LogError("Can not access MainMedicine simplified cost from DoctorExpendituresDatabase!");
                return;
            }

            int coins = globalData.GetCoins();

            TimeGameModule timeGameModule = GameModules.GameModulesHandler.GameModules.GetModule<TimeGameModule>();
            // Rewritten on every update that gets this far, so it holds the elapsed time of the
            // latest check, not of the first one below the threshold.
            bankruptcyStartTime = timeGameModule.ElapsedGameTime.Item1;
            // With a main medicine cost of 50, 30 coins give Bankruptcy_2, while exactly 50 coins
            // give Bankruptcy_1 because the test is strictly less than.
            bankruptcyType = coins < mainMedicineCost.cost ? BankruptcyType.Bankruptcy_2 : BankruptcyType.Bankruptcy_1;
        }
    }
}
