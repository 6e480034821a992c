/*
 * Owns the game camera and the set of registered focus points, and moves the camera between them.
 * Focus changes come from clicked-point and direction events on the camera event bus, or from
 * direct FocusCamera calls. All of them go through the CurrentFocusPoint setter, which unfocuses
 * the old point, focuses the new one, raises a change event and sets the time module's focus
 * scale. A second map lets several observers share one focus point; notifications and cycling
 * reach them only while that point is current.
 */
using MiteZa.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;
using TrustYourDoctor.Core;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.InputSystem;
using TrustYourDoctor.Runtime.ListPaper;
using UnityEngine;
using Object = UnityEngine.Object;

public class CameraModule : GameModule
{
    public Camera Camera => gameCamera.unityCamera;
    /// <summary>
    /// When true, click and direction navigation are ignored and CanFocus is false for points that
    /// don't override it. ForcedFocusCamera never checks it.
    /// </summary>
    public bool isLocked;

    public Transform FindNamedSlotOnCamera(string name) => Camera.transform.Find(name);

    /// <summary>
    /// Filled by the points' OnEnable and OnDisable. Its order decides which match First returns in
    /// the lookup methods.
    /// </summary>
    private readonly List<CameraFocusPoint> allFocusPoints = new List<CameraFocusPoint>();
    /// <summary>
    /// Keys are focus points and values are the observers sharing that point; a list is created on
    /// the first subscription.
    /// </summary>
    private Dictionary<CameraFocusPoint, List<IMultiFocusPointObserver>> _multiFocusPointObservers = new Dictionary<CameraFocusPoint, List<IMultiFocusPointObserver>>();
    private GameStateInputProfile currentInputProfile;
    
    private CameraFocusPoint _currentFocusPoint;

    public CameraFocusPoint CurrentFocusPoint
    {
        get => _currentFocusPoint;
        set
        {
            // The old point is unfocused before the new one is focused. When both are the same
            // point (possible only through ForcedFocusCamera), its collider ends up disabled and
            // the events fire again.
            var prevPoint = _currentFocusPoint;
            _currentFocusPoint = value;
            
            if (prevPoint)
            {
                prevPoint.OnUnfocus();
            }
            // OnFocus is called on the new value without a null check, and the change event and
            // time scale follow it. A timeScaleWhenFocused of -1 gives 1, and 0.25 gives 0.25.
            _currentFocusPoint.OnFocus();

            // Get firing events so other systems can be properly informed
            // camera event bus
            GameModulesHandler.GameModules.GetModule<EventGameModule>().CameraEventBus.InvokeFocusPointChanged(
                _currentFocusPoint);
            // time module
            GameModulesHandler.GameModules.GetModule<TimeGameModule>().focusPointTimeScale = _currentFocusPoint.timeScaleWhenFocused < 0
                ? 1
                : _currentFocusPoint.timeScaleWhenFocused;
        }
    }

    /// <summary>
    /// Falls back to Default while no point has been focused yet.
    /// </summary>
    public FixedCamera.FocusPointsType CurrentFocusType
    {
        get
        {
            if (CurrentFocusPoint)
            {
                return CurrentFocusPoint.cameraFocusType;
            }
            else
            {
                return FixedCamera.FocusPointsType.Default;
            }
        }
    }

    public List<IMultiFocusPointObserver> GetObservers(CameraFocusPoint focusPoint) => _multiFocusPointObservers.GetValueOrDefault(focusPoint);

    /// <summary>
    /// Checks only the first list that contains the observer. It returns false if no list contains
    /// it, and true if that list has exactly one entry.
    /// </summary>
    public bool IsOnlyObserver(IMultiFocusPointObserver observer) => _multiFocusPointObservers.Where(pair => pair.Value.Contains(observer)).Select((KeyValuePair<CameraFocusPoint, List<IMultiFocusPointObserver>> pair) => pair.Value.Count == 1).FirstOrDefault();

    /// <summary>
    /// The first observer for a point starts a new list. Later ones go through AddSorted, called
    /// with true.
    /// </summary>
    public void SubscribeToMultiFocusPoint(CameraFocusPoint argFocusPoint, IMultiFocusPointObserver observer)
    {
        if (_multiFocusPointObservers.TryGetValue(argFocusPoint, out var observersList))
        {
            observersList.AddSorted(observer, true);
            return;
        }
        else
        {
            _multiFocusPointObservers[argFocusPoint] = new List<IMultiFocusPointObserver>() { observer };
        }
    }

    /// <summary>
    /// UnFocus runs before removal, and only when the point has an observer list at all.
    /// </summary>
    public void UnSubscribeToMultiFocusPoint(CameraFocusPoint argFocusPoint, IMultiFocusPointObserver observer)
    {
        if (_multiFocusPointObservers.TryGetValue(argFocusPoint, out var observersList))
        {
            observer.UnFocus();
            observersList.Remove(observer);
        }
    }

    /// <summary>
    /// Each observer on the current point, the sender included, is passed the sender.
    /// </summary>
    public void NotifyMultiFocusPointObservers(CameraFocusPoint argFocusPoint, IMultiFocusPointObserver observer)
    {
        if (argFocusPoint != CurrentFocusPoint) 
            return;
        if (_multiFocusPointObservers.TryGetValue(argFocusPoint, out var observersList))
        {
            observersList.ForEach((IMultiFocusPointObserver o) =>
            {
                o.OnNotified(observer);
            });
        }
    }

    public void FocusNextObserver(CameraFocusPoint argFocusPoint)
    {
        if (argFocusPoint != CurrentFocusPoint || !_multiFocusPointObservers.TryGetValue(argFocusPoint, out var observersList) || observersList.IsNullOrEmpty())
            return;

        // Cycles the focus: with 3 observers and index 2 focused, Mathf.Repeat(3, 3) gives 0, so
        // the first observer is chosen. With none focused, index 0 is chosen.
        int focusedIndex = observersList.FindIndex(o => o.IsFocused);
        IMultiFocusPointObserver focusedObserver = observersList[focusedIndex < 0 ? 0 : (int)Mathf.Repeat(focusedIndex + 1, observersList.Count)];
        foreach (var observer in observersList)
        {
            observer.OnNotified(focusedObserver);
        }
    }

    /// <summary>
    /// The first list entry is treated as the default, and every observer is told it is now the
    /// one.
    /// </summary>
    public void FocusDefaultObserver(CameraFocusPoint argFocusPoint)
    {
        if (argFocusPoint != CurrentFocusPoint || !_multiFocusPointObservers.TryGetValue(argFocusPoint, out var observersList) || observersList.IsNullOrEmpty())
            return;

        foreach (var observer in observersList)
        {
            observer.OnNotified(observersList[0]);
        }
    }

    private FixedCamera gameCamera;

    /// <summary>
    /// The direction handler is attached before the camera exists; the click handler is attached
    /// after it.
    /// </summary>
    public override void Start()
    {
        SubscribeInputProfileEvents();

        CreateCamera();

        var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();

        var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
        eventModule.CameraEventBus.FocusPointClicked += OnFocusPointClick;
    }

    public override void End()
    {
        UnsubscribeInputProfileEvents();

        // Destroys the prefab instance's parent object, which holds the FixedCamera.
        Object.Destroy(gameCamera.transform.parent.gameObject);

        var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();

        var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
        eventModule.CameraEventBus.FocusPointClicked -= OnFocusPointClick;
    }

    /// <summary>
    /// Create the camera from the resources
    /// </summary>
    private void CreateCamera()
    {
        // Loaded from Resources and kept across scene loads with DontDestroyOnLoad; the
        // FixedCamera is taken from the instance's children.
        var camera = Object.Instantiate(Resources.Load<GameObject>("Prefabs/GameCamera"));
        Object.DontDestroyOnLoad(camera);
        gameCamera = camera.GetComponentInChildren<FixedCamera>();
    }

    public void RegisterFocusPoint(CameraFocusPoint argFocusPoint)
    {
        allFocusPoints.Add(argFocusPoint);
    }

    public void UnregisterFocusPoint(CameraFocusPoint argFocusPoint)
    {
        allFocusPoints.Remove(argFocusPoint);
    }

    #region Input related
    
    public void SubscribeInputProfileEvents()
    {
        GameModulesHandler.GameModules.GetModule<EventGameModule>().CameraEventBus.OnDirectionSet += OnDirectionSet;
    }

    public void UnsubscribeInputProfileEvents()
    {
        GameModulesHandler.GameModules.GetModule<EventGameModule>().CameraEventBus.OnDirectionSet -= OnDirectionSet;
    }
    private void OnFocusPointClick(CameraFocusPoint argFocusPoint)
    {
        if (isLocked)
            return;

        FocusCamera(argFocusPoint, null);           
    }

    /// <summary>
    /// Reads _currentFocusPoint directly, so some point must be focused before any direction event
    /// arrives. The neighbour is resolved before the lock check.
    /// </summary>
    private void OnDirectionSet(Vector2Int argDirection)
    {
        if (_currentFocusPoint.TryGetNext(argDirection, out var newFocusPoint))
        {
            if (isLocked)
                return;

            FocusCamera(newFocusPoint, null);
        }
    }
    #endregion

    /// <summary>
    /// Moves the camera to the closest focus point of given type.
    /// </summary>
    /// <param name="argFocusPoint"></param>
    public void FocusCamera(FixedCamera.FocusPointsType argFocusPoint = FixedCamera.FocusPointsType.Default, Action argCameraReached = null)
    {
        // Throws InvalidOperationException when no registered point has this type.
        CameraFocusPoint focusPoint = allFocusPoints.First(x => x.cameraFocusType == argFocusPoint);
        FocusCamera(focusPoint, argCameraReached);
    }

    /// <summary>
    /// Moves the camera to the closest focus point with given key
    /// </summary>
    /// <param name="argKey"></param>
    public void FocusCamera(string argKey, Action argCameraReached = null)
    {
        // Throws InvalidOperationException when no registered point has this key.
        CameraFocusPoint focusPoint = allFocusPoints.First(x => x.key == argKey);
        FocusCamera(focusPoint, argCameraReached);
    }

    public CameraFocusPoint GetFocusPoint(FixedCamera.FocusPointsType focusType)
    {
        return allFocusPoints.First(x => x.cameraFocusType == focusType);
    }

    public CameraFocusPoint GetFocusPoint(string argKey)
    {
        return allFocusPoints.First(x => x.key == argKey);
    }

    /// <summary>
    /// Moves camera to given focus point.
    /// </summary>
    /// <param name="argFocusPoint"></param>
    public void FocusCamera(CameraFocusPoint argFocusPoint, Action argCameraReached = null)
    {
        // Points that refuse focus are skipped silently, and the callback never runs.
        if (!argFocusPoint.CanFocus)
        {
            return;
        }

        // Refocusing the current point invokes the callback at once, without moving the camera.
        if (CurrentFocusPoint == argFocusPoint)
        {
            argCameraReached?.Invoke();
            return;
        }
        // The state changes and events happen before the camera starts moving, so listeners see
        // the new point first.
        CurrentFocusPoint = argFocusPoint;
        
        gameCamera.FocusCamera(argFocusPoint, argCameraReached);
    }

    /// <summary>
    /// Skips both CanFocus and the same-point check, so it works while locked and always moves the
    /// camera and re-fires events.
    /// </summary>
    public void ForcedFocusCamera(CameraFocusPoint argFocusPoint, Action argCameraReached = null)
    {
        CurrentFocusPoint = argFocusPoint;
        gameCamera.FocusCamera(argFocusPoint, argCameraReached);
    }
}
