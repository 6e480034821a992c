/*
 * Game module that owns one instance of each event bus and exposes it through a read-only
 * property, so systems share a bus through this module. Most buses are built by field initializers
 * when the module is constructed. The day-flow, interactable, dialogue and minigame buses are
 * created only in Start, so their properties return null until Start has run.
 */
using MiteZa.GameModules;

using System;

namespace TrustYourDoctor.Runtime.EventsBus
{
	[Serializable]
	public class EventGameModule : GameModule
	{
		/// <summary>
		/// Stays null until Start assigns it, as do the interactable, dialogue and minigame buses.
		/// </summary>
		private DayFlowEventsBus _dayFlowEventsBus;
		public DayFlowEventsBus DayFlowEventsBus => _dayFlowEventsBus;

		private InteractableEventBus _interactableEventBus;
		public InteractableEventBus InteractableEventBus => _interactableEventBus;

		/// <summary>
		/// Initialized at construction, so it is available before Start.
		/// </summary>
		private ProcessGenerationEventBus _processGenerationEventBus = new ProcessGenerationEventBus();
		public ProcessGenerationEventBus ProcessGenerationEventBus => _processGenerationEventBus;

		private DialogueEventsBus _dialogueEventBus;
		public DialogueEventsBus DialogueEventBus => _dialogueEventBus;
		
		private MinigameEventsBus _minigameEventBus;
		public MinigameEventsBus MinigameEventBus => _minigameEventBus;

		private VisitorEventBus _visitorEventBus = new VisitorEventBus();
		public VisitorEventBus VisitorEventBus => _visitorEventBus;

		private CameraEventBus _cameraEventBus = new CameraEventBus();
		public CameraEventBus CameraEventBus => _cameraEventBus;

		private NewspaperEventBus _newspaperEventBus = new NewspaperEventBus();
		public NewspaperEventBus NewspaperEventBus => _newspaperEventBus;

		private CreaturesEventBus _creaturesEventBus = new CreaturesEventBus();
		public CreaturesEventBus CreaturesEventBus => _creaturesEventBus;

		private CodexBookEventBus _codexBookEventBus = new CodexBookEventBus();
		public CodexBookEventBus CodexBookEventBus => _codexBookEventBus;

		private LightingEventBus _lightingEventBus = new LightingEventBus();
		public LightingEventBus LightingEventBus => _lightingEventBus;

		private TimeEventBus _timeEventBus = new TimeEventBus();
		public TimeEventBus TimeEventBus => _timeEventBus;
		
		private UIEventBus _uiEventBus = new UIEventBus();
		public UIEventBus UIEventBus => _uiEventBus;

		private SanityEventBus _sanityEventBus = new SanityEventBus();
		public SanityEventBus SanityEventBus => _sanityEventBus;
		
		private InputsEventBus _inputsEventBus = new InputsEventBus();
		public InputsEventBus InputsEventBus => _inputsEventBus;

		private FishmanEventBus _fishmanEventBus = new FishmanEventBus();
		public FishmanEventBus FishmanEventBus => _fishmanEventBus;
		
		private SyringeEventBus _syringeEventBus = new SyringeEventBus();
		public SyringeEventBus SyringeEventBus => _syringeEventBus;

		private EndingEventBus _endingEventBus = new EndingEventBus();
		public EndingEventBus EndingEventBus => _endingEventBus;

		/// <summary>
		/// Each call creates fresh instances of these four buses. Handlers attached to earlier
		/// instances are not carried over, so subscribe to these buses after Start.
		/// </summary>
		public override void Start()
		{
			_dayFlowEventsBus = new DayFlowEventsBus();
			_interactableEventBus = new InteractableEventBus();
			_dialogueEventBus = new DialogueEventsBus();
			_minigameEventBus = new MinigameEventsBus();
		}
	}
}
