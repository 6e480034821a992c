/*
 * UI indicator that refreshes its parent codex page widget once when the indicator turns off, and
 * on every physics step while it is active.
 */
using TrustYourDoctor.Runtime.UI.CodexPageWidgets;
using UnityEngine;

public class CodexIndicator : UiIndicator
{
	private CodexPageWidget _pageWidget;
	
	protected override void Start()
	{
		base.Start();
		// A widget set beforehand is kept; otherwise the nearest CodexPageWidget among the parents
		// is used.
		if (_pageWidget == null )
		{
			_pageWidget = GetComponentInParent<CodexPageWidget>();
		}
	}

	protected override void OnIndicatorDeactivated()
	{
		base.OnIndicatorDeactivated();
		
		_pageWidget.OnUpdate();
	}

	private void FixedUpdate()
	{
		if (indicatorActive && _pageWidget)
		{
			_pageWidget.OnUpdate();
		}
	}
}
