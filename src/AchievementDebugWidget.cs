/*
 * Spawns short-lived text notifications. Each call clones the template under the container, sets
 * its text, and starts a coroutine that destroys the clone three seconds later.
 */
using System.Collections;
using MiteZa.Core.UI;
using TMPro;
using UnityEngine;

public class AchievementDebugWidget : Widget
{
	[SerializeField] private GameObject notificationTemplate;

	[SerializeField] private RectTransform container;

	public void ShowNotification(string s)
	{
		var notificationTransform = Instantiate(this.notificationTemplate, this.container);
		notificationTransform.gameObject.SetActive(true);
		notificationTransform.GetComponentInChildren<TMP_Text>().text = s;
		// Each notification gets its own coroutine, so several can be on screen at once and each
		// expires on its own timer.
		this.StartCoroutine(this.ENotification(notificationTransform));
	}

	private void OnDestroy()
	{
		this.StopAllCoroutines();
	}

	private IEnumerator ENotification(GameObject notificationTransform)
	{
		// WaitForSeconds counts scaled time, so a lowered Time.timeScale lengthens how long the
		// notification stays.
		yield return new WaitForSeconds(3);
		Destroy(notificationTransform.gameObject);
	}
}
