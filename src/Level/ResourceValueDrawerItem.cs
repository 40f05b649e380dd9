/*
 * Animates one pooled resource label: it writes a signed amount with a resource sprite, shrinks
 * from double size back to normal while rising, then returns itself to the prefab cache.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;

namespace Level {
	public class ResourceValueDrawerItem : MonoBehaviour {
		private TextMeshProUGUI _text;
		public bool useOverColor;
		public Color red;
		public Color green;
		private void Awake() {
			_text = GetComponent<TextMeshProUGUI>();
		}
		public void Show(ResourceValue resourceValue,
			string color,
			float animationDuration) {
			Show(resourceValue.Resource.name, resourceValue.Count, color,
				animationDuration);
		}
		public void Show(TaskCost taskCost,
			string color,
			float animationDuration) {
			Show(taskCost.Resource.name, taskCost.ResourceCount, color,
				animationDuration);
		}
		private void Show(String resourceName, float resourceCount, string color,
			float animationDuration) {
			transform.localScale = Vector3.one * 2f;
			string sign;
			// The colour string picks the sign: RED_COLOR gives "-", GREEN_COLOR gives "+", and
			// anything else gives no sign. With useOverColor set, the matching serialized colour
			// is also applied to the text.
			switch(color) {
				case Tooltip.RED_COLOR:
					sign = "-";
					if (useOverColor) {
						_text.color = red;
					}
					break;
				case Tooltip.GREEN_COLOR:
					sign = "+";
					if (useOverColor) {
						_text.color = green;
					}
					break;
				default:
					sign = "";
					break;
			}
			// The hex colour goes into a rich-text tag. When useOverColor is set, the text is
			// rebuilt without the tag so that the component colour shows instead.
			_text.text = string.Format("<color=#{0}>{1}<sprite=\"{2}\" index=0>{3}</color>", color, 
				sign,resourceName, resourceCount);
			if (useOverColor) {
				_text.text = string.Format("{0}<sprite=\"{1}\" index=0>{2}", sign, resourceName, resourceCount);
			}
			Sequence sequence = DOTween.Sequence();
			// Completion frees this instance back to the cache, so callers should not keep a
			// reference to it after Show.
			sequence.onComplete += OnHidden;
			sequence.Append(transform.DOScale(1f, animationDuration));
			sequence.Join(transform.DOMoveY(transform.position.y + 0.5f, animationDuration));
			sequence.Play();

		}

		private void OnHidden() {
				PrefabsCache.Instance?.FreeCachedInstance(GetComponent<CachablePrefab>());
		}
	}
}
