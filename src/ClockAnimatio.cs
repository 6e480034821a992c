/*
 * Concrete clock alarm animations. Each class pairs a ClockAlarmType with an animation name and a
 * normalized time for the ClockAnimalAnimation base. PigAnomaly reuses the pig animation with a
 * very large loop count. It plays a repeat sound on each loop and, on stop, removes that sound and
 * plays an optional end sound.
 */
using FMODUnity;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.TimeVisuals;
using UnityEngine;

public class Bird : ClockAnimalAnimation
{
    public override ClockAlarmType Type => ClockAlarmType.Bird;
    protected override string AnimationName => "Bird";
    protected override float NormalizedTime => 0.53333336f;
}

public class Pig : ClockAnimalAnimation
{
    public override ClockAlarmType Type => ClockAlarmType.Pig;
    protected override string AnimationName => "Pig";
    protected override float NormalizedTime => 0.4031008f;
}

public class PigAnomaly : ClockAnimalAnimation
{
    [SerializeField] private EventReference repeatSound;
    [SerializeField] private EventReference endSound;
    
    public override ClockAlarmType Type => ClockAlarmType.AnomalyPig;
    protected override string AnimationName => "Pig";
    protected override float NormalizedTime => 0.4031008f;
	/// <summary>
	/// The very large loop count makes the repetition effectively unbounded.
	/// </summary>
	protected override int Loops => 9999999;

    protected override void OnRepeat()
    {
		base.OnRepeat();
        // A repeat sound is requested and played at the clock's position on every loop.
        AudioManager.instance.TransitionManager.GetSound(this.repeatSound, false, true, false, true).Play(this.transform.position, false);
    }

    protected override void OnStop()
    {
		base.OnStop();
        // The repeat sound is removed only if the transition manager still holds one for this
        // event.
        if (AudioManager.instance.TransitionManager.TryGetSound(this.repeatSound, out AudioData data))
        {
            AudioManager.instance.TransitionManager.RemoveSound(this.repeatSound);
        }

        // The end sound is optional; an unassigned EventReference is skipped.
        if (!this.endSound.IsNull)
        {
            AudioManager.instance.TransitionManager.GetSound(this.endSound, false, false, true, true).Play(this.transform.position, false);
        }
    }
}
