/*
 * Plays the laudanum drinking sequence as one coroutine. It locks the camera and parents the
 * bottle to it, moves the bottle into view and pops the cap with a jump and a roll. It then tilts
 * the bottle and camera while the water material fades in and out. Finally it restores the camera
 * and the bottle's parent and tosses the bottle with a random spin before a break sound. Each
 * phase waits for its DOTween sequence or delay to finish before the next one starts, and
 * animTimeScaling scales most phase durations.
 */
using System.Collections;
using System.Collections.Generic;
using MiteZa.GameModules;
using DG.Tweening;
using Evdevel.Extensions;
using UnityEngine;
using UnityEngine.Playables;

namespace TrustYourDoctor.Runtime.UsableItems
{
	public class LaudanumAnimation : DoTweenAnimation
	{
		[SerializeField] Transform capTransform;
		[SerializeField] Transform bottleTransform;
		[SerializeField] MeshRenderer waterRenderer;
		[SerializeField]
		private float animTimeScaling = 0.5f;
		protected override IEnumerator EAnimation()
		{
			
			var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
			cameraModule.FocusCamera(FixedCamera.FocusPointsType.Default);
			// The camera stays locked while the bottle hangs from it and the camera is tilted, and
			// it is unlocked only after the tilt is undone.
			cameraModule.isLocked = true;
			yield return new WaitForSeconds(0.2f);
			// The original parent is saved so the bottle can be returned to it after drinking.
			Transform parent = bottleTransform.transform.parent;
			Transform cameraTransform = cameraModule.Camera.transform;
			// Once parented to the camera, the later local moves and rotations are relative to the
			// view.
			bottleTransform.transform.SetParent(cameraTransform);
			Sequence animSequence = DOTween.Sequence();
			// Moves the bottle in world space to half a unit in front of the camera and half a
			// unit below it.
			animSequence.Append(bottleTransform
				.DOMove(cameraTransform.position + cameraTransform.forward * .5f + (Vector3.down * .5f), .2f));
			yield return animSequence.WaitForCompletion();
			yield return new WaitForSeconds(.3f);
			animSequence = DOTween.Sequence();
			// The cap makes one jump of height 0.5 to a point below and to the left of this
			// object. Join runs the 180-degree roll on z at the same time.
			animSequence.Append(capTransform
				.DOJump(transform.position + (Vector3.down * 0.5f) + (Vector3.left * 0.5f), 0.5f, 1,
					1f * animTimeScaling));
			animSequence.Join(capTransform.DOLocalRotate(new Vector3(0, 0, 180), 1f * animTimeScaling));
				

			
			AudioManager.instance.PlayOneShot(AudioManager.instance.references.bottleOpen, transform.position);

			
			yield return animSequence.WaitForCompletion();
			capTransform.gameObject.SetActive(false);
			
			// Captured before the tilt so the camera can later be rotated back to exactly this
			// local angle.
			Vector3 camOgRotation = cameraTransform.localRotation.eulerAngles;
			animSequence = DOTween.Sequence();
			animSequence.Append(bottleTransform
				.DOLocalMove(new Vector3(0f, 0.0281f, 0.6459f), 1f * animTimeScaling));
			animSequence.Join(bottleTransform
				.DOLocalRotate(new Vector3(-100, 0, 0), 1f * animTimeScaling));
			// The camera tilt finishes in half the bottle's time, within the same sequence.
			animSequence.Join(cameraTransform
				.DOLocalRotate(new Vector3(-20, 0, 0), .5f * animTimeScaling));
			
			yield return animSequence.WaitForCompletion();
			
			// The water mesh is shown only while pouring, with its material set transparent by
			// EWaterOn.
			waterRenderer.gameObject.SetActive(true);
			
			// The drink sound starts only after the fade-in has completed.
			yield return EWaterOn();
			AudioManager.instance.TransitionManager.GetSound(AudioManager.instance.references.laudanumDrink, false, false, false, true).Play();

			yield return new WaitForSeconds(1f * animTimeScaling);
			
			yield return EWaterOff();
			waterRenderer.gameObject.SetActive(false);
			

			
			animSequence = DOTween.Sequence();
			animSequence.Append(bottleTransform
				.DOLocalRotate(new Vector3(0, 0, 0), .5f * animTimeScaling));
			animSequence.Join(cameraTransform
				.DOLocalRotate(camOgRotation, .5f * animTimeScaling));
			animSequence.Join(bottleTransform
				.DOLocalMove(new Vector3(0f, -0.5f, 1f), .5f * animTimeScaling));
			
			yield return animSequence.WaitForCompletion();
			yield return new WaitForSeconds(0.2f*animTimeScaling);
			
			cameraModule.FocusCamera(FixedCamera.FocusPointsType.Default);
			cameraModule.isLocked = false;
			// The bottle is unparented before the toss, so the toss's world-space moves are not
			// carried along by the camera.
			bottleTransform.transform.SetParent(parent);

			animSequence = DOTween.Sequence();
			// Jumps to world position (1,1,1) with power 2 in one unscaled second. The joined
			// rotation uses integer Random.Range, so each axis gets a whole angle from 0 to 359.
			animSequence.Append(bottleTransform
				.DOJump(Vector3.one, 2, 1, 1f));
			animSequence.Join(bottleTransform.DORotate(
				new Vector3(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360)), 1f));
			yield return animSequence.WaitForCompletion();
			
			
			AudioManager.instance.TransitionManager.GetSound(AudioManager.instance.references.laudanumBreak, false, false, false, true).Play(transform.position);


		}

		/// <summary>
		/// Fades both transparency properties from 0 to 1 over animTimeScaling seconds, one step
		/// per frame, measuring elapsed time with Time.time.
		/// </summary>
		IEnumerator EWaterOn()
		{
			waterRenderer.material.SetFloat("_Transparency", 0f);
			waterRenderer.material.SetFloat("_TransparencyBaseAmount", 0f);
			
			
			float totalTime = 1f * animTimeScaling;
			float startTime = Time.time;
			while (true)
			{
				float lerpTime = (Time.time - startTime).Normalized(0f, totalTime);
				waterRenderer.material.SetFloat("_Transparency", Mathf.Lerp(0, 1f, lerpTime));
				waterRenderer.material.SetFloat("_TransparencyBaseAmount", Mathf.Lerp(0, 1, lerpTime));

				// The check comes after the write, so the frame that reaches 1 is applied before
				// the loop exits.
				if (lerpTime >= 1f) break;
				yield return null;
			}

			// Writes the end values explicitly, so the final state does not depend on the last
			// frame's value.
			waterRenderer.material.SetFloat("_Transparency", 1f);
			waterRenderer.material.SetFloat("_TransparencyBaseAmount", 1);

		}
		
		/// <summary>
		/// Mirrors EWaterOn, fading both properties from 1 back to 0 over the same duration.
		/// </summary>
		IEnumerator EWaterOff()
		{
			waterRenderer.material.SetFloat("_Transparency", 1f);
			waterRenderer.material.SetFloat("_TransparencyBaseAmount", 1f);
			
			
			float totalTime = 1f * animTimeScaling;
			float startTime = Time.time;
			while (true)
			{
				float lerpTime = (Time.time - startTime).Normalized(0f, totalTime);
				waterRenderer.material.SetFloat("_Transparency", Mathf.Lerp(1f, 0, lerpTime));
				waterRenderer.material.SetFloat("_TransparencyBaseAmount", Mathf.Lerp(1f, 0, lerpTime));

				if (lerpTime >= 1f) break;
				yield return null;
			}

			waterRenderer.material.SetFloat("_Transparency", 0f);
			waterRenderer.material.SetFloat("_TransparencyBaseAmount", 0);
		}
	}
}
