/*
 * Carry the arguments of DialogueModel's button events. A registration holds a viewport, a
 * localized label and a completion callback; an unregistration holds a viewport and a key.
 */
using MiteZa.Core.Localization;
using System;

namespace TrustYourDoctor.Core.Dialogues
{
	public class ButtonRequestContext
	{
        /// <summary>
        /// May be null when the caller passes no viewport.
        /// </summary>
        public string viewport;
		public LocalizedField request;
        public Action onComplete;

        public ButtonRequestContext(string viewport, LocalizedField request, Action onComplete)
        {
            this.viewport = viewport;
            this.request = request;
            this.onComplete = onComplete;
        }
	}

    public class ButtonUnregisterContext
	{
        public string viewport;
        public string key;

        public ButtonUnregisterContext(string viewport, string key)
        {
            this.viewport = viewport;
            this.key = key;
        }
    }
}
