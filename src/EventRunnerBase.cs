/*
 * Base for short-lived runners that hook into game state changes, day changes and visitor arrivals
 * and departures as soon as they are constructed. They unhook themselves through End when the day
 * changes or the game enters a state other than gameplay or cutscene. Subclasses override the
 * visitor hooks and can extend End, calling the base so the handlers are removed.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;

public abstract class EventRunnerBase
{
    public EventRunnerBase()
    {
        GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.CurrentStateChanged += OnStateChanged;
        EventGameModule eventGameModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
        eventGameModule.DayFlowEventsBus.OnDayChanged += OnDayChanged;
        eventGameModule.VisitorEventBus.VisitorArrived += OnVisitorArrive;
        eventGameModule.VisitorEventBus.VisitorLeft += OnVisitorLeft;
    }

    protected virtual void End()
    {
        GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.CurrentStateChanged -= OnStateChanged;
        // TryGetModule lets End finish without the event module being registered, while the global
        // state module is still fetched with GetModule.
        if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventGameModule))
        {
            eventGameModule.DayFlowEventsBus.OnDayChanged -= OnDayChanged;
            eventGameModule.VisitorEventBus.VisitorArrived -= OnVisitorArrive;
            eventGameModule.VisitorEventBus.VisitorLeft -= OnVisitorLeft;
        }
    }
    
    protected virtual void OnDayChanged(int argNewDay) => End();
    
    protected virtual void OnStateChanged(GameState argNewState)
    {
        // The runner stays subscribed through gameplay and cutscene states; any other state ends
        // it.
        if (argNewState is GameplayState or CutsceneState)
            return;
        
        End();
    }
    
    protected virtual void OnVisitorArrive(IVisitor argVisitor) { }
    protected virtual void OnVisitorLeft(IVisitor obj) { }
}
