/*
 * Carries codex book events: bookmarks added, removed or clicked by page number, page updates,
 * dynamic pages added, indicator changes and humor circle scrolling. Raising any of them with no
 * subscribers does nothing.
 */
using System;

namespace TrustYourDoctor.Runtime.EventsBus
{
	public class CodexBookEventBus
	{
		public event Action<int> OnBookmarkClicked;
		public event Action<int> OnPageUpdated;
		public event Action OnDynamicPageAdded;
		public event Action<string[]> OnIndicatorChanged;
		public event Action OnHumorCircleScroll;
		/// <summary>
		/// Pairs a page number with an icon string; removal carries only the page.
		/// </summary>
		public event Action<int, string> OnBookmarkAdded;
		public event Action<int> OnBookmarkRemoved;
		

		public void InvokeBookmarkRemoved(int argPage) => OnBookmarkRemoved?.Invoke(argPage);
		public void InvokeBookmarkAdded(int argPage, string argIcon) => OnBookmarkAdded?.Invoke(argPage, argIcon);
		
		public void InvokeBookmarkClicked(int argPage) => OnBookmarkClicked?.Invoke(argPage);
		public void InvokePageUpdated(int argPage) => OnPageUpdated?.Invoke(argPage);
		public void InvokeDynamicPageAdded() => OnDynamicPageAdded?.Invoke();
		/// <summary>
		/// params lets callers pass any number of indicators, including none, which sends an empty
		/// array.
		/// </summary>
		public void InvokeIndicatorChanged(params string[] argIndicators) => OnIndicatorChanged?.Invoke(argIndicators);
		public void InvokeHumorCircleScroll() => OnHumorCircleScroll?.Invoke();
	}
}
