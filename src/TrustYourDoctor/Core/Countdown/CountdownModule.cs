/*
 * Game-module countdown: StartTimer arms it, and each Tick while it is active subtracts the
 * frame's delta time and raises a tick event with the seconds left. Reaching zero raises a single
 * finish event. AddTime, also bound to keypad plus and minus, shifts the remaining time by any
 * amount and reports the change. PauseTimer only toggles the active flag.
 */
using System;
using MiteZa.GameModules;
using UnityEngine;

namespace TrustYourDoctor.Core.Countdown
{
    public class CountdownModule : GameModule
    {
        private float countdownSeconds;
        private bool isActive = false;
        public event Action OnCountdownFinished;
        public event Action<float> OnCountdownTick;
        public event Action<float, float> OnCountdownTimeAdded;
        public float Time => countdownSeconds;
        public override void Start()
        {
        }
        public override void Tick()
        {
            if (!isActive)
            {
                return;
            }
            if (Input.GetKeyDown(KeyCode.KeypadPlus))
            {
                AddTime(10);
            }
            else if (Input.GetKeyDown(KeyCode.KeypadMinus))
            {
                AddTime(-10);
            }
            countdownSeconds -= UnityEngine.Time.deltaTime;
            // A tick of 0 is sent before finishing, so listeners never see a negative remainder;
            // for example, 0.01 left minus a 0.02 delta reports 0.
            if (countdownSeconds <= 0)
            {
                OnCountdownTick?.Invoke(0);
                EndCountDown();
                return;
            }
            OnCountdownTick?.Invoke(countdownSeconds);
        }
        public void StartTimer(float seconds)
        {
            if (seconds <= 0)
            {
                EndCountDown();
                return;
            }
            isActive = true;
            countdownSeconds = seconds;
            OnCountdownTick?.Invoke(countdownSeconds);
        }
        public void AddTime(float extraSeconds)
        {
            countdownSeconds += extraSeconds;
            if (countdownSeconds <= 0)
            {
                EndCountDown();
            }
            OnCountdownTimeAdded?.Invoke(extraSeconds, countdownSeconds);
            OnCountdownTick?.Invoke(countdownSeconds);
        }
        public void PauseTimer(bool paused)
        {
            isActive = !paused;
        }
        private void EndCountDown()
        {
            // This guard makes the finish event fire at most once per run; StartTimer with zero or
            // less on an already inactive timer therefore raises nothing.
            if (!isActive)
            {
                return;
            }
            isActive = false;
            countdownSeconds = 0;
            OnCountdownFinished?.Invoke();
        }
    }
}
