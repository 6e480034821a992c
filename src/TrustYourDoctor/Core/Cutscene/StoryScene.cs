/*
 * Base for cutscene scenes: a shared key, sound event and subtitle, an overridable length in
 * seconds that defaults to zero, and play and stop coroutines that each subtype implements.
 */
using System;
using System.Collections;
using MiteZa.Core;
using MiteZa.Core.Localization;
using FMODUnity;
using UnityEngine;

namespace TrustYourDoctor.Core.Cutscene
{
    [Serializable]
    public abstract class StoryScene
    {
        public string key;
        public EventReference soundEvent;
        public LocalizedField subtitle;
        public virtual float WaitTime { get; }
        public abstract IEnumerator EPlayScene();
        public abstract IEnumerator EStop();
    }
}
