/*
 * Animates a trail of icons along the nav-graph path from a base point to a work component's
 * nearest free waypoint, then removes the icons one by one. Show stops any running animation and
 * frees the old icons before it starts ShowPoints. ShowPoints pops path vertices from a shared
 * stack, steps along the polyline in 0.5-unit strides and places one pooled icon per stride every
 * 0.02 seconds. An entry whose x equals float.MaxValue is a marker: the first icon after it is a
 * cross, and later icons use the blocked variant. When the path is used up, HidePoints returns the
 * icons to PrefabsCache in the order they were placed.
 */
using System.Collections;
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.NavGraph;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;
using Task = Belmera.Game.TaskManagement.Task;

namespace Level
{
    public class BlockedPathDrawer : SceneSingleton<BlockedPathDrawer>
    {
        [SerializeField] private GameObject _blockedIcon;
        [SerializeField] private GameObject _crossIcon;
        [SerializeField] private GameObject _freeIcon;

        /// <summary>
        /// Icons currently on screen, in placement order. ClearPoints and HidePoints both free them
        /// from the front.
        /// </summary>
        private List<CachablePrefab> _points;

        /// <summary>
        /// Holds whichever coroutine is running (ShowPoints or the HidePoints it chains to), so
        /// Show can stop either one.
        /// </summary>
        private Coroutine _pointsCoroutine;

        private CachablePrefab _blockedIconCachable;
        private CachablePrefab _crossIconCachable;
        private CachablePrefab _freeIconCachable;

        /// <summary>
        /// Filled by GetPath and consumed by popping in ShowPoints, so the top entry is treated as
        /// the next vertex to walk toward.
        /// </summary>
        private Stack<Vector2> _pathStack;

        protected override void Init()
        {
            _blockedIconCachable = _blockedIcon.GetComponent<CachablePrefab>();
            _crossIconCachable = _crossIcon.GetComponent<CachablePrefab>();
            _freeIconCachable = _freeIcon.GetComponent<CachablePrefab>();
            // Registers the three icon prefabs with the shared pool so later
            // GetCachedInstanceForPrefab calls can hand out instances.
            PrefabsCache.Instance.CheckPrefabForCache(_blockedIconCachable, 1);
            PrefabsCache.Instance.CheckPrefabForCache(_crossIconCachable, 1);
            PrefabsCache.Instance.CheckPrefabForCache(_freeIconCachable, 1);
            _points = new List<CachablePrefab>();
            _pathStack = new Stack<Vector2>();
        }

        public void Show(WorkComponent workComponent, NavGraphPoint basePoint)
        {
            if (_pointsCoroutine != null)
            {
                StopCoroutine(_pointsCoroutine);
            }

            // Frees any icons left from an interrupted show or hide right away, so the new trail
            // starts from an empty list.
            ClearPoints();
            _pointsCoroutine = StartCoroutine(ShowPoints(workComponent, basePoint));
        }

        private IEnumerator ShowPoints(WorkComponent workComponent, NavGraphPoint basePoint)
        {
            var wait = new WaitForSeconds(0.02f);

            // Only Item1, the waypoint, is used as the path's destination. The distance in the
            // tuple is ignored here.
            var nearestPoint = workComponent.GetNearestFreeWaypointWithDistance(basePoint.AffectedEdges, true);
            SceneSingleton<Belmera.Game.NavGraph.NavGraph>.Instance.GetPath(basePoint.AffectedEdges, nearestPoint.Item1, _pathStack, true);

            // Pop throws on an empty stack, so this assumes GetPath produced at least one entry.
            Vector2? nextPoint = _pathStack.Pop();
            // This cursor starts at the base point and is advanced along the path by PlacePoint.
            // Each icon is placed at its final position.
            Vector2 oldPointPosition = basePoint.transform.position;

            bool nowPathIsBlocked = false;
            bool cross = false;

            while (nextPoint != null)
            {
                // PlacePoint's leftover carries one stride across vertices. For example, with the
                // cursor 0.3 from a vertex, 0.5 returns 0.2 and the cursor lands on the vertex.
                // The next vertex is then popped, and a call with 0.2 on a 1.0-long segment moves
                // 0.2 and returns -0.8, so an icon is placed there.
                float delta = 0.5f;

                do
                {
                    delta = PlacePoint(nextPoint.Value, delta, ref oldPointPosition);
                    // A positive leftover means the vertex was reached with stride to spare, so
                    // the walk continues toward the next stack entry.
                    if (delta >= float.Epsilon)
                    {
                        if (_pathStack.Count > 0)
                        {
                            nextPoint = _pathStack.Pop();
                            // The marker entry holds no position, so the entry after it is popped
                            // at once and becomes the real target.
                            if (Mathf.Abs(nextPoint.Value.x - float.MaxValue) < float.Epsilon)
                            {
                                nowPathIsBlocked = true;
                                cross = true;
                                nextPoint = _pathStack.Pop();
                            }
                        }
                        else
                        {
                            nextPoint = null;
                        }
                    }
                } while (delta > float.Epsilon && nextPoint != null);

                // The icon is placed only when a stride ended inside a segment. If the path runs
                // out with stride left over, no icon goes at the final vertex.
                if (delta <= float.Epsilon)
                {
                    // Free icons are used before the marker. The first icon after it is a cross,
                    // because cross is cleared below, and every later icon is a blocked icon.
                    var newPoint = (nowPathIsBlocked ? cross ? PrefabsCache.Instance.GetCachedInstanceForPrefab(_crossIconCachable) : PrefabsCache.Instance.GetCachedInstanceForPrefab(_blockedIconCachable) : PrefabsCache.Instance.GetCachedInstanceForPrefab(_freeIconCachable));
                    cross = false;
                    newPoint.transform.SetParent(transform, false);
                    // The world cursor is projected once through the main camera into screen space
                    // for this object's UI child. The icon is not moved again afterwards.
                    newPoint.transform.position = Camera.main.WorldToScreenPoint(oldPointPosition);
                    _points.Add(newPoint.GetComponent<CachablePrefab>());
                }

                yield return wait;
            }

            yield return wait;
            // Storing HidePoints here lets a later Show stop the hide as well.
            _pointsCoroutine = StartCoroutine(HidePoints());
            yield return null;
        }

        /// <summary>
        /// Moves oldPosition up to delta toward target, stopping on the target. Returns delta minus
        /// the distance that remained, so a positive result is unused stride.
        /// </summary>
        private float PlacePoint(Vector2 target, float delta, ref Vector2 oldPosition)
        {
            float distanceToTarget = Vector2.Distance(oldPosition, target);
            oldPosition = Vector2.MoveTowards(oldPosition, target, delta);
            return delta - distanceToTarget;
        }

        private IEnumerator HidePoints()
        {
            var wait = new WaitForSeconds(0.02f);

            while (_points.Count > 0)
            {
                // Frees one icon per 0.02-second tick, oldest first. ClearPoints below frees them
                // all in a single call.
                PrefabsCache.Instance.FreeCachedInstance(_points[0]);
                _points.RemoveAt(0);
                yield return wait;
            }

            yield return null;
        }

        private void ClearPoints()
        {
            while (_points.Count > 0)
            {
                PrefabsCache.Instance.FreeCachedInstance(_points[0]);
                _points.RemoveAt(0);
            }
        }
    }
}
