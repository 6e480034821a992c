/*
 * Spawns pooled walkers that travel between randomly chosen endpoints while an infestation runs.
 * BeginInfestation starts a coroutine that spawns one walker and then waits a randomized delay
 * around averageDelay, repeating until EndInfestation stops it. Each walker gets a randomized wave
 * copy and speed, and returns itself to the pool on arrival. After the routine has ended and no
 * walker is in use, the free walkers are destroyed and the pool is emptied. The manager registers
 * itself with OfficeVisualsGameModule in Start.
 */
using System.Collections;
using com.MiteZa.Misc;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.OfficeVisuals;
using UnityEngine;
using Random = UnityEngine.Random;

public class InfestationManager : MonoBehaviour
{
    #region members

    [SerializeField]
    private Transform[] aPoints;

    [SerializeField]
    private Transform[] bPoints;

    [SerializeField]
    private DistortedSineWave waveSample;

    [SerializeField]
    private float averageMoveSpeed;

    [SerializeField]
    private float averageDelay;

    [SerializeField]
    private Pool<DistortedPathWalker> walkersPool;

    private Coroutine infestationRoutine;

    #endregion


    #region Unity events

    private void Start() => GameModulesHandler.GameModules.GetModule<OfficeVisualsGameModule>().infestationManager = this;

    #endregion


    #region privates

    private void SetValues(DistortedPathWalker walker, Transform a, Transform b)
    {
        float moveSpeed = averageMoveSpeed.RandomAround();
        walker.InitWalker(a, b, waveSample.Randomize(), moveSpeed, () =>
        {
            walkersPool.Release(walker);
            // Cleanup waits until EndInfestation has cleared the routine and the last active
            // walker has arrived, so walkers already moving finish their path.
            if (infestationRoutine == null && walkersPool.used.Count == 0)
            {
                foreach (DistortedPathWalker _walker in walkersPool.free)
                    Destroy(_walker.gameObject);
                walkersPool.free.Clear();
            }
        });
    }

    public void BeginInfestation()
    {
        if (infestationRoutine != null)
            return;

        infestationRoutine = StartCoroutine(E_Infestation());
    }

    public void EndInfestation()
    {
        // The this check skips StopCoroutine once the component has been destroyed, which Unity's
        // object bool conversion reports as false.
        if (infestationRoutine != null && this)
            StopCoroutine(infestationRoutine);

        infestationRoutine = null;
    }

    private Transform GetPointAndShuffle(Transform[] arr)
    {
        if (arr.Length == 1)
        {
          return arr[0];
        }

        // For arrays of two or more, the pick comes from index 1 onward and is then swapped to
        // index 0, so the point just used is not chosen twice in a row. Example: from [P,Q,R],
        // picking R leaves [R,Q,P].
        int randomIndex = Random.Range(1, arr.Length);
        Transform val = arr[randomIndex];
        arr[randomIndex] = arr[0];
        arr[0] = val;
        return val;
    }

    private IEnumerator E_Infestation()
    {
        while (true)
        {
            SpawnOne();
            yield return new WaitForSeconds(averageDelay.RandomAround());
        }
    }

    private void SpawnOne()
    {
        Transform a = GetPointAndShuffle(aPoints);
        Transform b = GetPointAndShuffle(bPoints);
        // Random.Range(0,100) returns 0..99, of which exactly half are even, so walkers travel in
        // either direction with equal odds.
        if (Random.Range(0, 100) % 2 == 0)
        {
            Transform swapTemp = b;
            b = a;
            a = swapTemp;
        }
        DistortedPathWalker walker = walkersPool.GetNext();
        SetValues(walker, a, b);
    }

    #endregion
}
