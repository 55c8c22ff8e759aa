/*
 * Drives a creature along a road network in three legs: from its home waypoint to a route's start,
 * from start to end, and back home. StartDriveMission builds the three point lists, totals their
 * length and sets the first target. Update, while patrolling, calls SetNextWayPoint once the
 * target is within 2 units; that steps through points, pauses 3 s between legs, and after the last
 * leg snaps the vehicle home and raises OnRouteComplete. GetCurrentRouteProgress and
 * SetCurrentRouteProgress read and restore the position along the route as a fraction or as leg,
 * waypoint and elapsed time.
 */
using System.Collections.Generic;
using UnityEngine;
using model.vo.island;
using System;
using System.Linq;

namespace view.components.island
{
    public class Vehicle : Creature
    {
        public delegate void VehicleEvent(Vehicle vehicle);
        public event VehicleEvent OnRouteComplete;

        // Subroute ids
        private const int START = 0;
        private const int END = 1;
        private const int HOME = 2;

        public VehicleEnum.VEHICLE_CLASS VehicleClass { get; set; }
        public string CurrentRoute { get; set; }
        public float CurrentRouteLength { get; set; }
        public List<Vector3> CurrentSubRoute
        {
            get
            {
                return subRoutes[CurrentSubRouteIndex];
            }
        }
        public int CurrentSubRouteIndex { get; set; }
        public int CurrentTargetIndex { get; set; }

        protected Dictionary<int, List<Vector3>> subRoutes;
        protected Vector3 currentTarget;
        protected float distanceToComplete = 2f;
        protected bool checkRoutesForPhysics;

        public override void Awake()
        {
            base.Awake();
            if (!modelAnimation)
            {
                return;
            }
            string name = this.name.Substring(0, this.name.LastIndexOf("_"));

            if (modelAnimation.GetClip(animMoveName) == null)
            {
                Debug.LogError("Vehicle (" + gameObject.name + ") missing animation Move:" + animMoveName);
            }
            if (modelAnimation.GetClip(animIdleName) == null)
            {
                Debug.LogError("Vehicle (" + gameObject.name + ") missing animation Idle");
            }

            // Move animation is played only when the clip exists; a missing clip is logged above
            // and disables animation.
            canAnimate = canAnimate && modelAnimation.GetClip(animMoveName) != null;
        }

        public override void DoAction(CreatureAction action, string target, Obstacle obstac = null)
        {
            switch (action)
            {
                // Vehicles ignore the attend action; every other action goes to the base creature.
                case CreatureAction.ATTEND:
                    return;
            }

            base.DoAction(action, target, obstac);
        }

        public override void GoHome()
        {
            CurrentRoute = string.Empty;
            subRoutes = null;
            // -1 marks that no leg is active after the route data is cleared.
            CurrentSubRouteIndex = -1;
            CurrentRouteLength = 0f;
            base.GoHome();
        }

        public virtual void StartDriveMission(RoadNetwork roadNetwork, RouteData routeData)
        {
            CurrentRoute = routeData.id;
            // The mask holds one bit, so the agent may walk only the area named by the route.
            this.NavMeshAgent.areaMask = 1 << NavMesh.GetAreaFromName(routeData.navMeshLayerName);
            subRoutes = new Dictionary<int, List<Vector3>>();

            // Calculating start, end and home routes.
            WayPoint homeWayPoint = roadNetwork.GetClosestWayPoint(ParentBuildSlot.transform.position);

            subRoutes.Add(START, roadNetwork.FindRoute(homeWayPoint.id, routeData.start, checkRoutesForPhysics).Select(w => w.transform.position).ToList());
            // The home waypoint itself is made the first point of the outward leg.
            subRoutes[START].Insert(0, homeWayPoint.transform.position);
            subRoutes.Add(END, roadNetwork.FindRoute(routeData.start, routeData.end, checkRoutesForPhysics).Select(w => w.transform.position).ToList());
            subRoutes.Add(HOME, roadNetwork.FindRoute(routeData.end, homeWayPoint.id, checkRoutesForPhysics).Select(w => w.transform.position).ToList());
            // The return leg ends on the build slot, not only at the nearest waypoint.
            subRoutes[HOME].Add(ParentBuildSlot.transform.position);

            CurrentSubRouteIndex = START;
            // -1 so the first SetNextWayPoint call advances to index 0.
            CurrentTargetIndex = -1;

            // The total starts with the hop from the build slot to the first point, then adds
            // every segment inside each leg.
            CurrentRouteLength = Vector3.Distance(ParentBuildSlot.transform.position, subRoutes[START][0]);
            foreach (KeyValuePair<int, List<Vector3>> kvp in subRoutes)
            {
                int routeCount = kvp.Value.Count();
                for (int index = 0; index < routeCount - 1; index++)
                {
                    CurrentRouteLength += Vector3.Distance(kvp.Value[index], kvp.Value[index + 1]);
                }
            }

            SetNextWayPoint();
        }

        protected bool SetNextWayPoint()
        {
            // Returns true only when a new target within the current leg was set.
            CurrentTargetIndex++;
            if (subRoutes[CurrentSubRouteIndex].Count > CurrentTargetIndex)
            {
                State = CreatureState.PATROL;
                currentTarget = subRoutes[CurrentSubRouteIndex][CurrentTargetIndex];
                SetDestination(currentTarget);

                return true;
            }

            CurrentSubRouteIndex++;

            if (subRoutes.Count > CurrentSubRouteIndex)
            {
                State = CreatureState.WAITING;
                Stop();

                CurrentTargetIndex = -1;
                // Invoke calls this method again after 3 s, which advances from index -1 to the
                // first point of the next leg.
                Invoke("SetNextWayPoint", 3f);
            }
            else
            {
                State = CreatureState.IDLE;
                // StopMission puts the vehicle back on its build slot before listeners are told
                // the route is done.
                StopMission();

                if (OnRouteComplete != null)
                {
                    OnRouteComplete(this);
                }
            }

            return false;
        }

        public float GetCurrentRouteProgress()
        {
            float progress = 0f;

            Vector3 lastPos = ParentBuildSlot.transform.position;
            for (int routeIndex = 0; routeIndex <= CurrentSubRouteIndex; routeIndex++)
            {
                // Finished legs count all their points; the current leg counts up to and including
                // the current target.
                int waypointIndex = routeIndex < CurrentSubRouteIndex ? subRoutes[routeIndex].Count - 1 : CurrentTargetIndex;
                for (int index = 0; index <= waypointIndex; index++)
                {
                    progress += Vector3.Distance(lastPos, subRoutes[routeIndex][index]);
                    lastPos = subRoutes[routeIndex][index];
                }
            }

            // The straight distance still to the target is removed, so for a total of 100, 40
            // summed to the target and 10 left, the result is 0.3.
            progress -= Vector3.Distance(transform.position, currentTarget);

            // Normalize progress
            float normalizedProgress = progress / CurrentRouteLength;

            return normalizedProgress;
        }

        public void SetCurrentRouteProgress(int subRoute, int subWaypoint, float time = 0)
        {
            this.CurrentSubRouteIndex = subRoute;
            // Negative waypoints are raised to 0.
            this.CurrentTargetIndex = Mathf.Max(subWaypoint, 0);

            if (CurrentTargetIndex >= 0)
            {
                Vector3 newPosition = this.transform.position;
                currentTarget = subRoutes[CurrentSubRouteIndex][CurrentTargetIndex];
                int repeater = 0;
                // Time is spent walking point to point at agent speed; with speed 5, a point 10
                // away costs 2 s, so 1 s moves halfway and uses up the time.
                while (time > 0f && repeater < 100)
                {
                    repeater++;
                    currentTarget = subRoutes[CurrentSubRouteIndex][CurrentTargetIndex];
                    float distance = Vector3.Distance(newPosition, currentTarget);
                    float convertedTime = distance / this.NavMeshAgent.speed;
                    float normalizedTime = Math.Min(1f, time / convertedTime);
                    newPosition = Vector3.Lerp(newPosition, currentTarget, normalizedTime);
                    time -= convertedTime * normalizedTime;
                    if (normalizedTime >= 1f)
                    {
                        if (subRoutes[CurrentSubRouteIndex].Count() - 1 > CurrentTargetIndex)
                        {
                            CurrentTargetIndex++;
                        }
                        else if (subRoutes.Count() - 1 > CurrentSubRouteIndex)
                        {
                            CurrentTargetIndex = 0;
                            CurrentSubRouteIndex++;
                            // 3 s is taken off for each leg change, the same pause that
                            // SetNextWayPoint waits between legs.
                            time -= 3f;
                        }
                        else
                        {
                            time = 0f;
                        }
                    }
                }
                bool isNavMeshAgentActive = this.NavMeshAgent.enabled;
                // The agent is switched off while the transform is set so the new position is
                // written straight, and switched back on only if it was on before.
                if (this.NavMeshAgent != null && isNavMeshAgentActive)
                {
                    this.NavMeshAgent.enabled = false;
                }
                transform.position = newPosition;
                if (this.NavMeshAgent != null && isNavMeshAgentActive)
                {
                    this.NavMeshAgent.enabled = true;
                }
                SetDestination(currentTarget);
                transform.LookAt(currentTarget);
            }
        }

        public Vector3 GetPosition()
        {
            if (NavMeshAgent.isOnOffMeshLink)
            {
                // During an off-mesh link the link's start point is reported instead of the
                // transform.
                return NavMeshAgent.currentOffMeshLinkData.startPos;
            }
            return transform.position;
        }

        protected virtual void SetDestination(Vector3 pos)
        {
            if (this.NavMeshAgent.isActiveAndEnabled)
            {
                NavMeshAgent.SetDestination(pos);
                NavMeshAgent.Resume();
            }
        }

        protected virtual void Stop()
        {
            if (canAnimate)
            {
                modelAnimation.CrossFade(animIdleName);
            }
            if (this.NavMeshAgent.isActiveAndEnabled)
            {
                NavMeshAgent.Stop();
            }
        }

        protected virtual void StopMission()
        {
            Stop();
            transform.position = ParentBuildSlot.transform.position;
            transform.rotation = ParentBuildSlot.transform.rotation;
        }

        protected virtual float GetRemainingDistance()
        {
            if (VehicleClass == VehicleEnum.VEHICLE_CLASS.TRAIN)
            {
                // Trains compare only x and z to their target, so height differences don't delay
                // reaching it.
                return Vector3.Distance(new Vector3(currentTarget.x, 0f, currentTarget.z), new Vector3(transform.position.x, 0f, transform.position.z));
            }
            else
            {
                // An inactive agent reports 0, which is below the 2-unit threshold in Update and
                // so advances the waypoint at once.
                return this.NavMeshAgent.isActiveAndEnabled ? NavMeshAgent.remainingDistance : 0f;
            }
        }

        public override void Update()
        {
            switch (State)
            {
                case CreatureState.IDLE:
                case CreatureState.WAITING:
                    if (canAnimate && !modelAnimation.IsPlaying(animIdleName))
                    {
                        modelAnimation.CrossFade(animIdleName);
                    }
                    break;

                case CreatureState.PATROL:
                    if (canAnimate && !modelAnimation.IsPlaying(animMoveName))
                    {
                        modelAnimation.CrossFade(animMoveName);
                    }
                    if (GetRemainingDistance() < 2f)
                    {
                        SetNextWayPoint();
                    }
                    break;

                case CreatureState.SMASHING:
                    if (canAnimate && !modelAnimation.IsPlaying(animSmashName))
                    {
                        modelAnimation.CrossFade(animSmashName);
                    }
                    // Only the smashing state runs the base creature update.
                    base.Update();
                    break;
            }
        }

        /// <summary>
        /// Empty override, so vehicles do not turn through the base creature's look-at call.
        /// </summary>
        public override void LookAtPosition(Vector3 position)
        {
        }
    }
}
