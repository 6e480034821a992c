/*
 * Moves the camera onto a focus point's transform by interpolating position and rotation over
 * animationDuration seconds, then runs an optional callback. FocusCamera stops any running move,
 * stores the callback and starts the coroutine; the callback lives in one shared field, so a newer
 * call replaces the pending one.
 */
using System.Collections;
using Evdevel.Extensions;
using TrustYourDoctor.Runtime.InterationSystem;
using UnityEngine;

public class FixedCamera : MonoBehaviour
{
	public enum FocusPointsType
	{
		Default,
		Custom,
		Character,
		Book,
		Medicines,
		MedicalCard,
		DayConclusion,
		Totems,
		OnTable,
		Tools
	}

	public Camera unityCamera;

	[Header("Animation")]
	[SerializeField]
	private float animationDuration;

	private Coroutine animationCoroutine;

	private System.Action _cameraReachedAction;

	public void FocusCamera(CameraFocusPoint argFocusPoints, System.Action argCameraReached = null)
	{
		// Stopping the old coroutine keeps two moves from writing the transform at once; the new
		// move starts from wherever the camera was left.
		if (animationCoroutine != null)
		{
			StopCoroutine(animationCoroutine);
		}
		
		_cameraReachedAction = argCameraReached;
		animationCoroutine = StartCoroutine(EPlayFocusAnimation(argFocusPoints));
	}

	public IEnumerator EPlayFocusAnimation(CameraFocusPoint argFocusPoint)
	{
		CameraFocusPoint argFocusPoint2 = argFocusPoint;
		float startTime = Time.time;
		Transform camTransform = base.transform;
		Vector3 animationStartPosition = camTransform.position;
		Quaternion animationStartRotation = camTransform.rotation;
		while (Time.time - startTime < animationDuration)
		{
			Animate((Time.time - startTime).Normalized(0f, animationDuration));
			yield return null;
		}
		// The loop exits before t reaches 1, so this snaps exactly onto the target; with a zero
		// duration the loop is skipped and the camera jumps at once.
		Animate(1f);
		animationCoroutine = null;
		_cameraReachedAction?.Invoke();

		void Animate(float argT)
		{
			// Does nothing if the camera or the focus point was destroyed mid-move.
			if ((bool)camTransform && (bool)argFocusPoint2)
			{
				camTransform.position = Vector3.Lerp(animationStartPosition, argFocusPoint2.point.position, argT);
				camTransform.rotation = Quaternion.Lerp(animationStartRotation, argFocusPoint2.point.rotation, argT);
			}
		}
	}
}
