/*
 * Spawns floating resource labels over level objects. It listens for producer, task-queue and
 * runner-backpack events, and for each one starts a coroutine that shows whitelisted resource
 * amounts one at a time above the object. Green marks gains (production, backpack contents and
 * cancelled tasks), and red marks the costs of newly queued tasks. Labels come from the prefab
 * cache, are parented under this transform and are placed at the object's screen position: either
 * one unit above it or at an offset the object defines for this prefab.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;

namespace Level {
	public class ResourceValueDrawer : MonoBehaviour {
		[SerializeField] private float _flightDuration;
		[SerializeField] private float _secondsBetweenResources;
		[SerializeField] private Resource[] _whiteList;
		[SerializeField] private GameObject _resourceValueDrawerItemPrefab;

		private CachablePrefab _resourceValueDrawerItemCachable;

		private void Awake() {
			_resourceValueDrawerItemCachable =
				_resourceValueDrawerItemPrefab.GetComponent<CachablePrefab>();
			EventManager.Instance.AddEventListener<RunnerBackpackEvent>(
				OnBackpackEvent);
			EventManager.Instance.AddEventListener<TaskInQueueEvent>(
				OnTaskQueued);
			EventManager.Instance.AddEventListener<ResourceValueProducerComponentEvent>(
				OnResourceValueProducerEvent);
		}

		private void OnResourceValueProducerEvent(
			ResourceValueProducerComponentEvent resourceValueProducerComponentEvent) {
			// Only entry into production shows values; other producer subtypes are ignored.
			if (resourceValueProducerComponentEvent.EventSubtype !=
			    ResourceValueProducerComponentEventType.ENTERED_PRODUCTION) {
				return;
			}
			if (resourceValueProducerComponentEvent.Target.ResourceValues == null ||
			    resourceValueProducerComponentEvent.Target.ResourceValues.Count == 0) {
				return;
			}
			StartCoroutine(
				Show(resourceValueProducerComponentEvent.Target.ResourceValues,
					resourceValueProducerComponentEvent.Target.LevelObject,
					Tooltip.GREEN_COLOR));
		}

		private void OnTaskQueued(TaskInQueueEvent taskInQueueEvent) {
			if (taskInQueueEvent.EventSubtype != TaskManagerEventType.ADDED_TO_QUEUE &&
			    taskInQueueEvent.EventSubtype != TaskManagerEventType.CANCELLED) {
				return;
			}
			if (taskInQueueEvent.Target.ResourceCosts == null ||
			    taskInQueueEvent.Target.ResourceCosts.Count == 0) {
				return;
			}
			// A newly queued task shows its costs in red; a cancelled task shows the same costs in
			// green.
			StartCoroutine(Show(taskInQueueEvent.Target.ResourceCosts,
				taskInQueueEvent.Target.Target,
				taskInQueueEvent.EventSubtype != TaskManagerEventType.CANCELLED
					? Tooltip.RED_COLOR
					: Tooltip.GREEN_COLOR));
		}

		/// <summary>
		/// Bundles the object's transform with its UI offset for this prefab; the offset is null
		/// when the object has no UIElementsPositionsComponent.
		/// </summary>
		private Tuple<Transform, UIElementPosition> GetParameters(
			LevelObject levelObject) {
			UIElementPosition uiElementPosition = null;
			var uiElementsPositionsComponent =
				levelObject.GetComponent<UIElementsPositionsComponent>();
			var levelObjectTransform = levelObject.transform;
			if (uiElementsPositionsComponent != null) {
				uiElementPosition =
					uiElementsPositionsComponent.GetUIElementPositionFor(
						_resourceValueDrawerItemPrefab);
			}
			return new Tuple<Transform, UIElementPosition>(levelObjectTransform, uiElementPosition);
		}
		/// <summary>
		/// Each call takes a pooled item and places it using the object's current transform, so
		/// later items in a run follow the object if it has moved.
		/// </summary>
		private GameObject GetResourceDrawerItem(Tuple<Transform, UIElementPosition> parameters) {
			UIElementPosition uiElementPosition = parameters.Item2;
			Transform levelObjectTransform = parameters.Item1;
			var resourceValueDrawerItem =
				PrefabsCache.Instance.GetCachedInstanceForPrefab(_resourceValueDrawerItemCachable);
			resourceValueDrawerItem.transform.SetParent(transform, false);
			// Without a configured offset the label sits one world unit above the object's pivot
			// at unit scale. Otherwise the offset is rotated by the object's rotation, added to
			// its position, and paired with the offset's own scale.
			if (uiElementPosition is null) {
				resourceValueDrawerItem.transform.position = Camera.main.WorldToScreenPoint(
					levelObjectTransform.position + Vector3.up);
				resourceValueDrawerItem.transform.localScale = Vector3.one;
			} else {
				resourceValueDrawerItem.transform.position = Camera.main.WorldToScreenPoint(
					levelObjectTransform.rotation *
					uiElementPosition.ElementPosition +
					levelObjectTransform.position);
				resourceValueDrawerItem.transform.localScale = uiElementPosition.ElementScale;
			}
			return resourceValueDrawerItem;
		}

		private void OnDestroy() {
			EventManager.Instance?.RemoveEventListener<RunnerBackpackEvent>(OnBackpackEvent);
			EventManager.Instance?.RemoveEventListener<TaskInQueueEvent>(OnTaskQueued);
			EventManager.Instance?.RemoveEventListener<ResourceValueProducerComponentEvent>(
				OnResourceValueProducerEvent);
		}
		/// <summary>
		/// Every backpack event subtype that carries resources is shown in green; the subtype is
		/// not checked.
		/// </summary>
		private void OnBackpackEvent(RunnerBackpackEvent runnerBackpackEvent) {
			if (runnerBackpackEvent.Resources == null || runnerBackpackEvent.Resources.Count == 0) {
				return;
			}
			StartCoroutine(Show(runnerBackpackEvent.Resources,
				runnerBackpackEvent.Target.LevelObject,
				Tooltip.GREEN_COLOR));
		}

		private IEnumerator Show(System.Collections.Generic.List<ResourceValue> resources,
			LevelObject target,
			string color) {
			Tuple<Transform, UIElementPosition> parameters =
				GetParameters(target);
			// A copy is iterated, so changes to the caller's list during the waits do not affect
			// this run.
			ResourceValue[] resourcesArray = resources.ToArray();
			for (int i = 0; i < resourcesArray.Length; ++i) {
				ResourceValue resourceValue = resourcesArray[i];
				// Resources outside the whitelist are skipped without a wait, so the delay applies
				// only between items that are shown.
				if (_whiteList.Contains(resourceValue.Resource)) {
					GetResourceDrawerItem(parameters).GetComponent<
						ResourceValueDrawerItem>().Show(resourceValue, color,
						_flightDuration);
					yield return new WaitForSeconds(_secondsBetweenResources);
				}
			}
		}
		/// <summary>
		/// Same steps as the ResourceValue overload, applied to task costs.
		/// </summary>
		private IEnumerator Show(System.Collections.Generic.List<TaskCost> resources,
			LevelObject target,
			string color) {
			Tuple<Transform, UIElementPosition> parameters =
				GetParameters(target);
			TaskCost[] resourcesArray = resources.ToArray();
			for (int i = 0; i < resourcesArray.Length; ++i) {
				TaskCost taskCost = resourcesArray[i];
				if (_whiteList.Contains(taskCost.Resource)) {
					GetResourceDrawerItem(parameters).GetComponent<
						ResourceValueDrawerItem>().Show(taskCost, color,
						_flightDuration);
					yield return new WaitForSeconds(_secondsBetweenResources);
				}
			}
		}
	}
}
