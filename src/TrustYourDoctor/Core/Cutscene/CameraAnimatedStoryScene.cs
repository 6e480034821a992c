/*
 * Story scene whose play and stop coroutines both finish at once without yielding anything, so
 * playing it takes no time.
 */
using System;
using System.Collections;
using MiteZa.Core.UI;
using UnityEngine;

namespace TrustYourDoctor.Core.Cutscene
{
    [Serializable]
    public class CameraAnimatedStoryScene : StoryScene
    {
        public override IEnumerator EPlayScene()
        {
            yield break;
        }
        public override IEnumerator EStop()
        {
            yield break;
        }
    }
}
