/*
 * Shows at most one tutorial at a time in a window with text, and optionally arrows pointing at
 * level objects or at a bonus button. Each tutorial ends either by its close button or by a close
 * trigger. Every configured tutorial starts listening on init, and a level condition event naming
 * an unshown tutorial shows it in place of any current one. An arrow is removed when its object
 * changes state or has a task queued, and removing the last arrow hides the tutorial, as does its
 * close trigger activating. While a tutorial is shown, its restricted tasks are exposed, and the
 * mouse is blocked when it has none. Show and hide events carry the tutorial's index in the config
 * list.
 */
using Level.Bonuses;
using Profile;
using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Common.Profiles;
using Belmera.Common.Triggers;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.TaskManagement;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Level.Tutorial
{
	using Level = Belmera.Game.Level.Level;

	public class TutorialUI : SceneSingleton<TutorialUI>
	{
		[SerializeField] private RectTransform		_window;
		[SerializeField] private TextMeshProUGUI	_text;
		[SerializeField] private RectTransform[]	_arrows;
		[SerializeField] private GameObject			_closeButton;

		[SerializeField] private AudioData _sound;

		private Tutorial				_currentTutorial;
		private List<LevelObject>		_levelObjects;
		/// <summary>
		/// Holds the current tutorial's restricted tasks and is null while nothing is shown; a
		/// non-empty array hides the close button and leaves the mouse free.
		/// </summary>
		private Task[]					_restrictedTasks;
		private List<Tutorial>			_showedTutorials;

		/// <summary>
		/// Maps each object an arrow points at to that arrow's index in _arrows; emptying the map
		/// hides the tutorial.
		/// </summary>
		private Dictionary<LevelObject, int>	_arrowsByObjects;

		/// <summary>
		/// Handler for the current tutorial's close trigger; it is stopped and dropped whenever the
		/// tutorial is hidden or replaced.
		/// </summary>
		private ITriggerHandler	_triggerHandler;

		List<LevelCondition> _tutorials;

		public Task[] RestrictedTasks => _restrictedTasks;
		
		protected override void Init()
		{
			_showedTutorials = new List<Tutorial>();
			_levelObjects = new List<LevelObject>();
			_arrowsByObjects = new Dictionary<LevelObject, int>();

			HideContent();

			EventManager.Instance.AddEventListener<LevelConditionEvent>(OnLevelConditionEvent);
			EventManager.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
			EventManager.Instance.AddEventListener<TaskInQueueEvent>(OnTaskManagerEvent);
			EventManager.Instance.AddEventListener<TriggerHandlerEvent>(OnTriggerEvent);
			_tutorials = Level.Instance.LevelConfig.Tutorials.ToList();
			foreach (Tutorial t in _tutorials)
				t.StartListen();
		}

		private void OnTaskManagerEvent(TaskInQueueEvent taskInQueueEvent)
		{
			// Queuing a task on an object that an arrow points at clears that arrow.
			if (taskInQueueEvent.EventSubtype != TaskManagerEventType.ADDED_TO_QUEUE || _arrowsByObjects.Count == 0)
				return;

			if (!_arrowsByObjects.ContainsKey(taskInQueueEvent.Target.Target))
				return;

			_arrows[_arrowsByObjects[taskInQueueEvent.Target.Target]].gameObject.SetActive(false);

			_arrowsByObjects.Remove(taskInQueueEvent.Target.Target);

			if (_arrowsByObjects.Count == 0)
				HideTutorial();
		}

		private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
		{
			// Objects carrying this tag clear their arrow on any event except destruction, but
			// only while restricted tasks are set.
			if (levelObjectEvent.Target.TagCollection.Contains("Gizborn".Yield()) && levelObjectEvent.EventSubtype != LevelObjectEventType.Destroyed &&  (_restrictedTasks?.Length ?? 0) != 0)
			{
				if (!_arrowsByObjects.ContainsKey(levelObjectEvent.Target))
					return;

				_arrows[_arrowsByObjects[levelObjectEvent.Target]].gameObject.SetActive(false);

				_arrowsByObjects.Remove(levelObjectEvent.Target);

				if (_arrowsByObjects.Count == 0)
					HideTutorial();
			}

			// Otherwise only a state change clears an arrow; an object already removed above fails
			// the key check below.
			if (levelObjectEvent.EventSubtype != LevelObjectEventType.StateChanged || _arrowsByObjects.Count == 0)
				return;

			if (!_arrowsByObjects.ContainsKey(levelObjectEvent.Target))
				return;

			_arrows[_arrowsByObjects[levelObjectEvent.Target]].gameObject.SetActive(false);

			_arrowsByObjects.Remove(levelObjectEvent.Target);

			if (_arrowsByObjects.Count == 0)
				HideTutorial();
		}

		private void OnLevelConditionEvent(LevelConditionEvent levelConditionEvent)
		{
			foreach (var tutorial in _tutorials)
			{
				// Each tutorial is shown at most once, so a repeated condition event is ignored.
				if (levelConditionEvent.Target == tutorial && !_showedTutorials.Contains((Tutorial)tutorial))
				{
					ShowTutorial((Tutorial)tutorial);
					break;
				}
			}
		}

		public void HideTutorial()
		{
			if (_currentTutorial == null)
				return;

			HideContent();

			if (_triggerHandler != null)
			{
				_triggerHandler.Stop();
				_triggerHandler = null;
			}

			var oldCurrentTutorial = _currentTutorial;
			_currentTutorial = null;

			// Walks the config list to find the hidden tutorial's index; if it is absent, the
			// index ends at the last position.
			var index = -1;
			foreach (var tutorial in _tutorials)
			{
				index++;
				if (tutorial == oldCurrentTutorial)
					break;
			}

			if (Level.Instance != null)
				Level.Instance.IgnoreMouse = false;

			EventManager.Instance.DispatchEvent(new TutorialEvent(TutorialEventType.Hide, index));
		}

		private void HideContent()
		{
			_restrictedTasks = null;

			_window.gameObject.SetActive(false);

			foreach (var arrow in _arrows)
			{
				arrow.transform.eulerAngles = Vector3.zero;
				arrow.gameObject.SetActive(false);
			}
		}

		private void ShowTutorial(Tutorial tutorial)
		{
			if (Level.Instance == null)
				return;
			
			HideContent();

			// A tutorial shown over another takes over what that one held: its close trigger and its hold on the mouse.
			if (_triggerHandler != null)
			{
				_triggerHandler.Stop();
				_triggerHandler = null;
			}

			if (_currentTutorial != null && (_currentTutorial.RestrictedTasks?.Length ?? 0) == 0)
				Level.Instance.IgnoreMouse = false;

			Tooltip.Instance.Hide();

			_arrowsByObjects.Clear();
			
			// The tutorial is marked shown before the profile check, so when the profile's
			// "tutorial" resource is zero each tutorial is used up without ever appearing.
			_showedTutorials.Add(tutorial);

			if (ProfileManager.Instance.GetActiveProfile<CountryHeroesPlayerProfile>().GetPersistentResourceCount("tutorial") < float.Epsilon)
				return;
			
			_currentTutorial = tutorial;

			_window.gameObject.SetActive(true);

			_restrictedTasks = _currentTutorial.RestrictedTasks;

			// The close button appears only for tutorials with no restricted tasks, and never when
			// a close trigger ends the tutorial instead.
			_closeButton.gameObject.SetActive((_restrictedTasks?.Length ?? 0) == 0);

			if (tutorial.CloseTrigger != null)
			{
				_closeButton.gameObject.SetActive(false);
				_triggerHandler = tutorial.CloseTrigger.GetHandler();
				_triggerHandler.Start();
			}
			
			if (tutorial.TagCollection.Contains("TutorialFire".Yield()))
			{
				// One arrow is placed per object in the Fire state that still has tasks, so there
				// must be at least as many arrows as such objects or _arrows[i] throws.
				_levelObjects.Clear();

				foreach (var levelObject in Level.Instance.LevelObjects)
				{
					if (levelObject.CurrentStateName == "Fire")
					{
						if (levelObject.CurrentState.Tasks?.Count > 0)
							_levelObjects.Add(levelObject);
					}
				}

				if (_levelObjects.Count > 0)
				{
					for (var i = 0; i < _levelObjects.Count; i++)
					{
						var arrow = _arrows[i];
						try
						{
							arrow.position = Camera.main.WorldToScreenPoint(_levelObjects[i].transform.position + Vector3.up / 2);
						}
						catch (Exception)
						{
							arrow.position = Camera.main.WorldToScreenPoint(_levelObjects[i].transform.position + Vector3.up / 2);
						}
						
						arrow.gameObject.SetActive(true);
						// Recording the object lets its task or state events later remove this
						// arrow.
						_arrowsByObjects.Add(_levelObjects[i], i);
					}
				}
			}
			else if(tutorial.TagCollection.Contains("Ability1".Yield()))
			{
				// One arrow sits 100 units below the button named Quick, rotated 180 degrees; it
				// is not recorded in _arrowsByObjects, so only the close button or the trigger
				// clears it.
				BonusButton[] buttons = FindObjectsOfType<BonusButton>();

				Vector3 bonusPos = Vector3.zero;

				foreach (BonusButton button in buttons)
				{
					if (button.name == "Quick")
					{
						bonusPos = button.gameObject.transform.position;
						break;
					}
				}

				var arrow = _arrows[0];
				arrow.position = bonusPos - new Vector3(0, 100);
				arrow.eulerAngles = new Vector3(0, 0, 180);
				arrow.gameObject.SetActive(true);
			}
			else 
			{
				// Fills _levelObjects with objects matching the tutorial's tags, then points one
				// arrow at each of them, needing as many arrows as matches.
				Level.Instance.GetLevelObjectsByTags(tutorial.TagCollection, ref _levelObjects);
				
				if (_levelObjects.Count > 0)
				{
					for (var i = 0; i < _levelObjects.Count; i++)
					{
						var arrow = _arrows[i];
						try
						{
							arrow.position = Camera.main.WorldToScreenPoint(_levelObjects[i].transform.position + Vector3.up / 2);
						}
						catch (Exception)
						{
							arrow.position = Camera.main.WorldToScreenPoint(_levelObjects[i].transform.position + Vector3.up / 2);
						}

						arrow.gameObject.SetActive(true);
						_arrowsByObjects.Add(_levelObjects[i], i);
					}
				}
			}

			_window.anchoredPosition = new Vector2(0, tutorial.PositionFromTop);
			_text.text = LocalizationManager.Instance.GetString(tutorial.Text);

			// Tutorials without restricted tasks block the mouse until they are hidden; tutorials
			// with restricted tasks leave it free.
			if (tutorial.RestrictedTasks == null || tutorial.RestrictedTasks.Length == 0)
				Level.Instance.IgnoreMouse = true;
			

			var index = -1;
			foreach (var tut in _tutorials)
			{
				index++;
				if (tut == tutorial)
					break;
			}

			EventManager.Instance.DispatchEvent(new TutorialEvent(TutorialEventType.Show, index));
		}

		private void OnTriggerEvent(TriggerHandlerEvent triggerHandlerEvent)
		{
			// Only activation of the current tutorial's own close handler hides it; events from
			// other handlers are ignored.
			if (_triggerHandler == null)
				return;

			if (_triggerHandler != triggerHandlerEvent.Target)
				return;

			if (triggerHandlerEvent.EventSubtype != TriggerHandlerEventType.HandlerActivated)
				return;

			HideTutorial();
		}

		private void OnDestroy()
		{
			EventManager.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
			EventManager.Instance?.RemoveEventListener<LevelConditionEvent>(OnLevelConditionEvent);
			EventManager.Instance?.RemoveEventListener<TriggerHandlerEvent>(OnTriggerEvent);
			EventManager.Instance?.RemoveEventListener<TaskInQueueEvent>(OnTaskManagerEvent);
			// Stops every configured tutorial listening for its condition.
			foreach (Tutorial t in _tutorials)
				t.StopListen();
		}
	}
}
