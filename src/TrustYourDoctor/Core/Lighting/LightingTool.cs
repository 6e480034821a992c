/*
 * Base model for a light source. Duration holds the remaining charge, and every assignment to IsOn
 * broadcasts the new state on the lighting bus, even when the value does not change. SetData seeds
 * the charge and marks the tool off without any event when that charge is zero or less; Switch
 * toggles only while charge remains. Lamps play the lights-out sound and turn off at day end, and
 * the basic lamp also spends one unit per day. The endless lamp overrides day end to do nothing,
 * so it neither plays the sound nor turns off.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Core.Lighting
{
    public abstract class LightingTool : IDisposable
    {
        public abstract LightingType Type { get; }

        public bool IsOn
        {
            get => _isOn;
            set
            {
                _isOn = value;
                GameModulesHandler.GameModules.GetModule<EventGameModule>().LightingEventBus.InvokeSwitchLight(_isOn);
            }
        }

        public float Duration { get; set; }
        public virtual bool CanSwitch => false;

        private bool _isOn = true;

        public virtual void HandleEndOfDay()
        {
            AudioManager.instance.PlayOneShot(AudioManager.instance.references.lightsOut, Vector3.zero);
        }

        public void SetData(float remainedDuration)
        {
            Duration = remainedDuration;
            if (remainedDuration <= 0)
            {
                _isOn = false;
            }
        }

        public void Switch()
        {
            if(Duration <=0)return;
            IsOn = !IsOn;
        }

        public virtual void Tick()
        {
        }

        public virtual void Init()
        {
        }

        public virtual void Dispose()
        {
        }
    }

    [Serializable]
    public abstract class Lamp : LightingTool
    {
        public override void HandleEndOfDay()
        {
            base.HandleEndOfDay();
            IsOn = false;
        }
    }

    [Serializable]
    public class BasicLamp:Lamp
    {
        public override LightingType Type=>LightingType.BasicLamp;
        public override void HandleEndOfDay()
        {
            base.HandleEndOfDay();
            // For example, a Duration of 1 drops to 0 and raises the finished event, which makes
            // LightingGameModule drop this lamp.
            Duration--;
            if (Duration <= 0)
            {
                GameModulesHandler.GameModules.GetModule<EventGameModule>().LightingEventBus.InvokeOnLightFinished();
            }
        }
    }
    [Serializable]

    public class EndlessLamp : Lamp
    {
        public override LightingType Type => LightingType.EndlessLamp;
        public override void HandleEndOfDay()
        {
          
        }
    }
}
