/*
 * Pulses a button to remind the player to use the medicine once the syringe's fill has not changed
 * for a set time. It waits until the syringe module has an active syringe and then listens to fill
 * changes. Each fill change restarts the idle timer or stops a running pulse. An empty syringe
 * pauses the reminder until the next fill change.
 */
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI.MedicineUI
{
	public class MedicineUseReminder : MonoBehaviour
	{
		[SerializeField] private Button animatedButton;

		[SerializeField] private int fullLoopsCount = 3;
		[SerializeField] private float fullLoopDuration = 1f;
		[SerializeField] private float grownScale = 1.5f;
		[SerializeField] private float timeBeforeReminder = 10f;

		/// <summary>
		/// This is the time from which the idle delay is counted. It is moved into the future while
		/// a pulse runs.
		/// </summary>
		private float lastActionTime;

		private bool reminderAnimating;
		private bool active;

		private Syringe registeredSyringe;

		private void OnEnable()
		{
			reminderAnimating = false;
			SyringeModule syringeModule = GameModulesHandler.GameModules.GetModule<SyringeModule>();
			Syringe syringe = syringeModule.ActiveSyringe;

			if (syringe)
			{
				SetSyringe();
				return;
			}

			// When no syringe exists yet, setup waits until the module reports one.
			this.DoAfterConditionIsTrue(() => syringeModule.ActiveSyringe != null, SetSyringe);
		}

		private void OnDisable()
		{
			if (registeredSyringe)
			{
				registeredSyringe.OnFillValueChanged -= OnSyringeFillChanged;
				active = false;
			}
		}

		private void OnDestroy()
		{
			// Killing the tweens keeps their callbacks from running on a destroyed button.
			animatedButton.transform.DOKill();
		}

		private void SetSyringe()
		{
			Syringe syringe = GameModulesHandler.GameModules.GetModule<SyringeModule>().ActiveSyringe;
			lastActionTime = Time.time;
			active = true;
			syringe.OnFillValueChanged += OnSyringeFillChanged;
			registeredSyringe = syringe;
		}

		private void Update()
		{
			if (!active)
			{
				return;
			}

			if (Time.time >= lastActionTime + timeBeforeReminder)
			{
				BeginReminderAnimation();
			}
		}

		private void BeginReminderAnimation()
		{
			reminderAnimating = true;
			// With the defaults, the tween makes 6 half-steps of 0.5 s, 3 s in all, and the timer
			// is pushed 6 s ahead so Update cannot restart it meanwhile. OnComplete later resets
			// the timer to the completion time.
			lastActionTime = Time.time + fullLoopsCount * fullLoopDuration * 2f;
			int loops = 0;
			Vector3 scale = animatedButton.transform.localScale;
			animatedButton.transform.DOScale(grownScale, fullLoopDuration * 0.5f)
			              .SetLoops(fullLoopsCount * 2, LoopType.Yoyo).SetEase(Ease.Linear)
			              .OnStepComplete(() =>
			              {
				              loops++;

				              // Every second step ends one grow-and-shrink with the button back at
				              // its start size. If a fill change cleared the flag, the tween stops
				              // there, the scale is restored and the idle timer restarts.
				              if (loops % 2 == 0 && !reminderAnimating)
				              {
					              animatedButton.transform.DOKill();
					              animatedButton.transform.localScale = scale;
					              lastActionTime = Time.time;
				              }
			              })
			              .OnComplete(() =>
			              {
				              // An interrupted pulse has already reset its state in
				              // OnStepComplete, so this only runs after a full, uninterrupted
				              // pulse.
				              if (reminderAnimating)
				              {
					              reminderAnimating = false;
					              lastActionTime = Time.time;
				              }
			              });
		}

		private void OnSyringeFillChanged(int argFillDelta)
		{
			// An empty syringe turns the reminder off until the next fill change with a dose.
			if (registeredSyringe.SyringeMedicine.TotalDose == 0)
			{
				active = false;
				return;
			}
			active = true;

			// During a pulse, a fill change only flags it to stop. The timer is reset once the
			// tween halts at the next even step.
			if (reminderAnimating)
			{
				reminderAnimating = false;
				return;
			}

			lastActionTime = Time.time;
		}
	}
}
