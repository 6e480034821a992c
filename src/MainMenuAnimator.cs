/*
 * Animates a menu queue of people walking along a path to a door. Awake spawns maxQueueCount
 * random prefabs spaced along the path's 0–1 range with the front one at DistanceToDoor, then a
 * coroutine loops: open the door, start everyone walking, interpolate each person from currentDist
 * to NextDist over moveDuration, advance those values and wait. A person heading for 1 is
 * reparented behind the door partway through the door animation, and whoever has reached 1 is sent
 * back to the path start when the door animation completes.
 */
using MiteZa.Extensions;
using PathCreation;
using Spine;
using Spine.Unity;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using TrackEntryDelegate = Spine.AnimationState.TrackEntryDelegate;

public class MainMenuAnimator : MonoBehaviour
{
	[SerializeField]
	[Header("Spawn")]
	private Transform spawnTransform;
	[SerializeField]
	private Transform behindDoorTransform;
	[SerializeField]
	private MainMenuPerson[] personPrefabs;
	[SerializeField]
	private int maxQueueCount;

	[SerializeField]
	[Header("Door Animation")]
	private string doorOpenAnim = "animation";
	[SerializeField]
	private SkeletonGraphic doorSkeleton;
	[SerializeField]
	private float waitBeforeLayeringPerson = 0.61f;

	[SerializeField]
	[Header("Moving")]
	private PathCreator path;
	[SerializeField]
	private float lastDistanceFromDoor;
	[SerializeField]
	private int walkCycles = 3;
	[SerializeField]
	private float initialMoveDelay;
	[SerializeField]
	private float moveDelay;
	[SerializeField]
	private float moveDuration;
	[SerializeField]
	private float minPersonSize;
	[SerializeField]
	private float maxPersonSize;

	/// <summary>
	/// Path z is divided by this to pick a scale: z 0 gives maxPersonSize, z 1 gives minPersonSize.
	/// </summary>
	private float worldPointMaxZ = 1f;

	private MainMenuPerson[] personsQueue;

	private Spine.Animation doorAnim;
	/// <summary>
	/// Needs maxQueueCount above 1. With lastDistanceFromDoor 0.2 and five people, spacing is 0.8 /
	/// 4 = 0.2, so people spawn at 0, 0.2, 0.4, 0.6 and the front one at 0.8.
	/// </summary>
	private float SocialDistance => (1f - lastDistanceFromDoor) / (maxQueueCount - 1);
	private float DistanceToDoor => 1f - lastDistanceFromDoor;


	private void Awake()
	{
		// OnDoorClose runs on each completion of the door animation and recycles whoever stands at
		// 1.
		doorSkeleton.AnimationState.Complete += OnDoorClose;
		doorAnim = doorSkeleton.SkeletonData.FindAnimation(doorOpenAnim);
		SpawnPatients();
		StartCoroutine(E_AnimateScene());
	}

	private System.Collections.IEnumerator E_AnimateScene()
	{
		yield return new WaitForSeconds(initialMoveDelay);
		while (true)
		{
			OpenDoor();
			BeginMoveAnimation();

			float t = 0f;
			// t grows with unscaled time, so the queue keeps moving whatever the time scale; Lerp
			// clamps t, so the last frame lands everyone exactly on NextDist.
			float delta = 1f / moveDuration;
			while (true)
			{
				foreach (MainMenuPerson person in personsQueue)
				{
					SetPersonPositionAndScale(person, Mathf.Lerp(person.currentDist, person.NextDist, t));
				}
				if (t >= 1f)
				{
					break;
				}
				t += delta * Time.unscaledDeltaTime;
				yield return null;
			}
			UpdatePersonPositionValues();
			yield return new WaitForSeconds(moveDelay);
		}
	}

	private void SpawnPatients()
	{
		personsQueue = new MainMenuPerson[maxQueueCount];
		var dists = GetSpawnIndices();
		float socialDistance = SocialDistance;
		for (int i = 0; i < maxQueueCount; i++)
		{
			// Each slot gets an independently random prefab, so the same one can repeat.
			var spawnedPatient = Instantiate(personPrefabs[dists[i]], spawnTransform);
			spawnedPatient.SetTimeScaleToDuration(moveDuration, walkCycles);
			personsQueue[i] = spawnedPatient;
			// The last index is the front of the queue: in the example above it starts at 0.8 and
			// heads for 1, the door.
			if (i == maxQueueCount - 1)
			{
				spawnedPatient.currentDist = DistanceToDoor;
				spawnedPatient.NextDist = 1f;
				SetPersonPositionAndScale(spawnedPatient, spawnedPatient.currentDist);
				continue;
			}
			// Example: index 2 starts at 0.4 and heads for 0.6.
			spawnedPatient.currentDist = socialDistance * i;
			spawnedPatient.NextDist = spawnedPatient.currentDist + socialDistance;
			SetPersonPositionAndScale(spawnedPatient, spawnedPatient.currentDist);
		}
	}


	private int[] GetSpawnIndices()
	{
		var dists = new int[maxQueueCount];
		for (int i = 0; i < maxQueueCount; i++)
		{
			dists[i] = personPrefabs.RandomIndex();
		}
		return dists;
	}

	private void SetPersonPositionAndScale(MainMenuPerson person, float distToDoor)
	{
		// distToDoor is used as path time in 0–1; Stop holds values beyond the ends at the end
		// point.
		var evaluatedPoint = path.path.GetPointAtTime(distToDoor, EndOfPathInstruction.Stop);
		var position2d = new Vector3(evaluatedPoint.x, evaluatedPoint.y);
		// Example: z 0.5 with max size 1 and min size 0.6 gives scale 0.8.
		var scale = Vector3.one * Mathf.Lerp(maxPersonSize, minPersonSize, evaluatedPoint.z / worldPointMaxZ);
		person.rectTransform.localScale = scale;
		person.rectTransform.anchoredPosition = position2d;
	}

	private void UpdatePersonPositionValues()
	{
		float socialDistance = SocialDistance;
		foreach (MainMenuPerson person in personsQueue)
		{
			person.currentDist = person.NextDist;
			// The sum is compared before the choice. With lastDistanceFromDoor 0.2, someone now at
			// 0.8 gets 1 and someone at 0.6 gets 0.8; someone already at 1 stays at 1 until
			// OnDoorClose resets them.
			person.NextDist = person.currentDist + lastDistanceFromDoor >= 1f ? 1f : person.currentDist + socialDistance;
		}
	}

	private void BeginMoveAnimation()
	{
		foreach (MainMenuPerson person in personsQueue)
		{
			person.Walk();
		}
	}

	private void OpenDoor()
	{
		// Queues the door animation on track 0 after whatever is playing, with no extra delay.
		doorSkeleton.AnimationState.AddAnimation(0, doorAnim, false, 0f);

		this.DoAfterTime(waitBeforeLayeringPerson, PatientGoInside);
	}

	private void PatientGoInside()
	{
		foreach (MainMenuPerson person in personsQueue)
		{
			// Only the first person bound for the door is moved behind it, then the loop returns.
			if (person.NextDist >= 1f)
			{
				person.rectTransform.SetParent(behindDoorTransform);
				return;
			}
		}
	}

	private void OnDoorClose(TrackEntry trackEntry)
	{
		foreach (MainMenuPerson person in personsQueue)
		{
			if (person.currentDist >= 1f)
			{
				// The recycled person restarts at the path start with the first spacing step as
				// target; one person is recycled per completion.
				person.currentDist = 0f;
				person.NextDist = SocialDistance;
				person.rectTransform.SetParent(spawnTransform);
				SetPersonPositionAndScale(person, 0f);
				return;
			}
		}
	}
}
