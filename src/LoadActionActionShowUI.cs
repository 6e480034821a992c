/*
 * Load-sequence actions that show one named widget, hide one, or hide all UI. Each reports a
 * Progress of 0 until its Start finishes and 1 afterwards.
 */
using UnityEngine;
using MiteZa.GameModules;
using MiteZa.Core.UI;
using MiteZa.SceneManagement;
using Cysharp.Threading.Tasks;

public class ShowUIAction : Action
{
    private float _progress = 0;
    public override float Progress => _progress;
    private readonly string widgetName;

    public ShowUIAction(string argWidgetName)
    {
        widgetName = argWidgetName;
    }

    public override async UniTask Start()
    {
        Widget widget;
        var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
        uiModule.ShowWidgetAtOnce(widgetName, null);
        // Fetched after showing, so the widget exists and its animator can be awaited.
        uiModule.GetWidget(widgetName, out widget);

        // Waits for the show animation, then one more frame, before reporting completion.
        if (widget.uiAnimator)
        {
            await UniTask.WaitWhile(() => widget.uiAnimator.IsPlaying);
        }

        await UniTask.Yield();
        _progress = 1;
    }
}

public class HideUIAction : Action
{
    private float _progress = 0;
    public override float Progress => _progress;
    private readonly string widgetName;

    public HideUIAction(string argWidgetName)
    {
        widgetName = argWidgetName;
    }

    public override async UniTask Start()
    {
        Widget widget;
        var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
        // Fetched before hiding and checked below, since no widget may exist under that name.
        uiModule.GetWidget(widgetName, out widget);
        
        uiModule.HideWidgetAtOnce(widgetName);

        if (widget && widget.uiAnimator)
        {
            await UniTask.WaitWhile(() => widget.uiAnimator.IsPlaying);
        }

        await UniTask.Yield();
        _progress = 1;
    }
}

public class HideAllUIAction : Action
{
    private float _progress = 0;
    public override float Progress => _progress;

    public override async UniTask Start()
    {
        UIModule uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
        // Nothing is awaited, so Start completes synchronously and Progress is already 1 when it
        // returns.
        uiModule.HideAllUI();
        _progress = 1;
    }
}
