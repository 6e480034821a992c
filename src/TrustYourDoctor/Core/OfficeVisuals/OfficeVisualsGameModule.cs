/*
 * Sends insects running across the office now and then, and holds shared office visuals.
 * Skittering objects add and remove themselves through Register and Remove. Once a random delay
 * has passed, Tick picks one enabled, idle skitter that has a free path whose dependency objects
 * are all active, and starts its run on that path.
 */
namespace TrustYourDoctor.Core.OfficeVisuals
{
    using System.Collections.Generic;
    using System.Linq;
    using MiteZa.Extensions;
    using MiteZa.GameModules;
    using TrustYourDoctor.Runtime.TimeVisuals;
    using UnityEngine;

    public class OfficeVisualsGameModule : GameModule
    {
        private List<SkitteringObject> skitterObjects;
        private float skitterDelay;
        private float lastSkitterTime;
        /// <summary>
        /// Float Random.Range makes the gap between attempts 10 to 30 seconds. With Start at time 5
        /// and a roll of 17.3, the first attempt comes at 22.3.
        /// </summary>
        private readonly float minSkitterDelay = 10f;
        private readonly float maxSkitterDelay = 30f;

        public ClockVisual clockVisual;
        public InfestationManager infestationManager;
        public List<Furniture> furniture = new List<Furniture>();

        private void SetSkitterTime()
        {
            lastSkitterTime = Time.time;
            skitterDelay = Random.Range(minSkitterDelay, maxSkitterDelay);
        }

        public override void Start()
        {
            // The list exists only after Start, so Register and Remove need Start to have run
            // first.
            skitterObjects = new List<SkitteringObject>();

            SetSkitterTime();
            base.Start();
        }

        public override void Tick()
        {
            base.Tick();
            if (Time.time >= lastSkitterTime + skitterDelay)
            {
                ShowSkitterObject();
            }
        }

        private void ShowSkitterObject()
        {
            // The timer restarts before the search, so a round that finds no usable skitter still
            // waits a full new delay.
            SetSkitterTime();

            Path path = null;

            var skitter = skitterObjects
                .RandomFirstOrDefault(s => s.Enabled && !s.IsMoving && s.traversiblePaths.RandomFirstOrDefault(p =>
                    {
                        // The inner predicate records each tested path here as a side effect, and
                        // that recorded path is the one handed to BeginMove.
                        path = p;
                        return !p.occupied && p.pathDependency.All(obj => obj.activeInHierarchy);
                    }) != null);

            if (!skitter)
                return;

            skitter.BeginMove(path);
        }

        public void Register(SkitteringObject visual)
        {
            skitterObjects.Add(visual);
        }

        public void Remove(SkitteringObject visual)
        {
            skitterObjects.Remove(visual);
        }
    }
}
