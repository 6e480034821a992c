/*
 * Day-flow state that, on entry, selects the creatures to appear today and hands them to
 * CreaturesModule to spawn. When the module calls ActivationEnd, the day state machine advances,
 * and nextState names WorkTimeState as the state that follows.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.StorySystem;
using System.Linq;

public class CreaturesActivationState : DayState
{
    public override DayState nextState => new WorkTimeState();

    public override void Enter()
    {
        var creaturesMod = GameModulesHandler.GameModules.GetModule<CreaturesModule>();
        var storyModule = GameModulesHandler.GameModules.GetModule<GameStoryModule>();
        DayEventsContainer currentDayData = storyModule.dayCalendar.GetCurrentDayNodes();
        // A creature qualifies when today's calendar marks it Forced, or when it is Regular and
        // its own spawn conditions pass; any other availability excludes it. For example, a
        // Regular creature whose conditions fail is dropped, while a Forced one is kept without
        // its conditions being checked.
        CreatureInfo[] infos = creaturesMod.CreaturesDatabase
                                           .Where(c =>
                                           {
                                               CreatureAvailability availability = currentDayData.GetCreatureAvailability(c);
                                               return availability == CreatureAvailability.Forced || (availability == CreatureAvailability.Regular && c.EvaluateSpawnConditions());
                                           })
                                           .ToArray();

        creaturesMod.SpawnCreatures(infos, ActivationEnd);
    }

    public override void Exit()
    {
    }

    private void ActivationEnd() => GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.NextState();
}
