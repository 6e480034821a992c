using System.Collections;
using TrustYourDoctor.Runtime.Audio;
using UnityEngine;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime;
using TrustYourDoctor.Runtime.EventsBus;

public class CameraZoom : MonoBehaviour
{
    /// <summary>
    /// Largest local offset reached when panning fully to a side.
    /// </summary>
    [SerializeField] private Vector2 extents;

    /// <summary>
    /// Deadzone and border are fractions of the half-screen: pan starts past the deadzone and is
    /// full at the border.
    /// </summary>
    [SerializeField] private Vector2 deadzoneFraction;

    [SerializeField] private Vector2 bordersFraction;

    [SerializeField] private float depth;

    [SerializeField] private float zoomDuration;

    private Camera gameCamera;

    private Vector3 zoomedPosition = Vector3.zero;

    private Coroutine zoomAnimation;

    private bool isZoomed;

    private void Awake()
    {
        var eventBus = GameModulesHandler.GameModules.GetModule<EventGameModule>().CameraEventBus;
        eventBus.OnCameraZoomIn += BeginZoom;
        eventBus.OnCameraExitedZoom += EndZoom;
        eventBus.OnMoveCameraPanning += DoPanCamera;
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
        var eventBus = GameModulesHandler.GameModules.GetModule<EventGameModule>().CameraEventBus;
        eventBus.OnCameraZoomIn -= BeginZoom;
        eventBus.OnCameraExitedZoom -= EndZoom;
        eventBus.OnMoveCameraPanning -= DoPanCamera;
    }

    /// <summary>
    /// Callback for the Input Action Map, called in Update. The offset is in Axis form. If it's within the
    /// deadzone, we don't pan the camera. As the camera gets closer to the border, the value goes lower.
    /// This function takes the whole screen, divides it to the equivalent border and to the deadzone both
    /// ways, vertically and horizontally, and evaluates if the resulting axis value is within range. If
    /// it is within range, the fraction will be in %, then depending on the fraction given, both sides of
    /// the camera movement limits will be extended or dragged in relation.
    /// </summary>
    /// <param name="input"></param>
    private void DoPanCamera(Vector2 input)
    {
        // Mouse input maps to a -1..1 factor from the screen centre: on a 1920 wide screen x=1440
        // gives (1440-960)/960 = 0.5.
        if (!isZoomed)
            return;
        var sizes = new Vector2
        {
            x = Screen.width,
            y = Screen.height
        } * 0.5f;
        var deltaFactors = (input - sizes) / sizes;

        // function for getting the fraction
        float GetPanFraction(float axisValue, float deadzone, float border)
        {
            var movingSign = System.Math.Sign(axisValue);
            var alterAxisValue = axisValue * movingSign;
            // With deadzone 0.2 and border 0.8, a factor of 0.5 gives (0.5-0.2)/0.6 = 0.5 of the
            // extent.
            if (alterAxisValue < deadzone)
                return 0;
            if (alterAxisValue > border)
                return 1 * movingSign;
            return ((alterAxisValue - deadzone) / (border - deadzone)) *
                   movingSign;
        }

        // store the faction in a Vector2 variable pointing in the direction
        var pos = new Vector2(
            GetPanFraction(deltaFactors.x, deadzoneFraction.x, bordersFraction.x),
            GetPanFraction(deltaFactors.y, deadzoneFraction.y, bordersFraction.y));

        // multiple those axis values to the vector3 target for both xy planes
        zoomedPosition.x = pos.x * extents.x;
        // Only x and y are overwritten, so the zoom depth in z set by the zoom-in stays.
        zoomedPosition.y = pos.y * extents.y;

        // if the zoom animation is playing, it doesn't work well overriding
        if (zoomAnimation != null)
            return;
        // While an animation runs, only the target is updated and the animation drives the
        // position.
        gameCamera.transform.localPosition = zoomedPosition;
    }


    private void BeginZoom()
    {
        // Repeated zoom-in events are ignored until a zoom-out happens.
        if (isZoomed)
            return;
        isZoomed = true;
        // The camera is fetched here, so panning is ignored before the first zoom because isZoomed
        // is still false.
        gameCamera = GameModulesHandler.GameModules.GetModule<CameraModule>().Camera;

        if (zoomAnimation != null)
        {
            StopCoroutine(zoomAnimation);
        }

        zoomAnimation = StartCoroutine(E_ZoomIn());
    }

    public void EndZoom()
    {
        if (!isZoomed)
            return;
        isZoomed = false;
        if (zoomAnimation != null)
        {
            StopCoroutine(zoomAnimation);
        }

        zoomAnimation = StartCoroutine(E_ZoomOut());
    }

    private IEnumerator E_ZoomIn()
    {
        var initialPosition = gameCamera.transform.localPosition;

        // Resets the pan offset so each zoom-in starts centred at depth.
        zoomedPosition = Vector3.forward * depth;

        // animate
        float time = 0;

        // Evaluate the duration with a speed factor associated to the speed of the camera
        var timeStep = 1 / zoomDuration;

        // Time is normalized: with zoomDuration 0.5 each second adds 2, so the move takes about
        // half a second. A zero duration gives an infinite step and finishes at once.
        while (time <= 1)
        {
            time += timeStep * Time.deltaTime;
            gameCamera.transform.localPosition = Vector3.Lerp(initialPosition, zoomedPosition, time);
            yield return null;
        }

        zoomAnimation = null;
    }

    private IEnumerator E_ZoomOut()
    {
        var initialPosition = gameCamera.transform.localPosition;
        float time = 0;

        // Evaluate the duration with a speed factor associated to the speed of the camera
        var timeStep = 1 / zoomDuration;

        while (time <= 1)
        {
            time += timeStep * Time.deltaTime;
            // Zooming out always returns to the local origin, whatever the pan offset was.
            gameCamera.transform.localPosition = Vector3.Lerp(initialPosition, Vector3.zero, time);
            yield return null;
        }

        zoomAnimation = null;
    }
}
