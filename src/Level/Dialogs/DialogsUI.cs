/*
 * Shows level dialogs one at a time in a popup window, alternating between two image and text
 * slots. On wake, dialogs without a trigger are shown at once and the rest start listening. When a
 * level condition event names a dialog that is neither shown nor queued, that dialog is queued.
 * The head of the queue is the dialog on screen. Hide drops it, re-shows whatever is waiting, and
 * restarts the level once the queue empties. While a dialog shows, the level is paused and the
 * mouse is blocked.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common;
using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Common.Profiles;
using Belmera.Game.Level;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Level.Dialogs
{
	using Level = Belmera.Game.Level.Level;

	public class DialogsUI : MonoBehaviour
	{
		[SerializeField] private List<Image> _dialogImages;
		[SerializeField] private List<TextMeshProUGUI> _dialogTexts;
		[SerializeField] private GameObject _window;

		[SerializeField] private AudioData _sound;
		
		private Queue<Dialog> _dialogsQueue;
		private List<Dialog> _showedDialogs;
		private int _dialogIndex;
		/// <summary>
		/// Slot index, toggled between 0 and 1 for each displayed dialog, so both slot lists need
		/// at least two entries.
		/// </summary>
		private int _currentImage;

		/// <summary>
		/// True while a dialog is on screen, since the displayed dialog stays at the head of the
		/// queue until Hide dequeues it.
		/// </summary>
		public bool IsShowing => _dialogsQueue.Count > 0;
		
		private void Awake()
		{
			_window.SetActive(false);
			
			foreach (var image in _dialogImages)
				image.gameObject.SetActive(false);
			
			_dialogsQueue = new Queue<Dialog>();
			_showedDialogs = new List<Dialog>();
			EventManager.Instance.AddEventListener<LevelConditionEvent>(OnLevelConditionEvent);

			foreach (Dialog levelConfigDialog in Level.Instance.LevelConfig.Dialogs)
			{
				if (levelConfigDialog.Trigger == null)
				{
					ShowDialog(levelConfigDialog);
				}
				else
				{
					// A dialog whose trigger's asset name contains this text blocks the mouse from
					// the moment the level loads, before the dialog itself appears.
					if (levelConfigDialog.Trigger.name.Contains("HeroesStartArrived"))
					{
						Level.Instance.IgnoreMouse = true;
					}

					levelConfigDialog.StartListen();
				}
			}

		}

		private void OnDestroy()
		{
			// The null-conditional skips removal when no event manager instance exists at
			// teardown.
			EventManager.Instance?.RemoveEventListener<LevelConditionEvent>(OnLevelConditionEvent);
		}

		private void OnLevelConditionEvent(LevelConditionEvent levelConditionEvent)
		{
			if (Level.Instance == null)
				return;
			
			// Only the first matching dialog is handled for each event, and one that is already
			// shown or queued is skipped, so a repeated event never displays it twice.
			foreach (Dialog dialog in Level.Instance.LevelConfig.Dialogs)
			{
				if (levelConditionEvent.Target == dialog && !_showedDialogs.Contains(dialog) && !_dialogsQueue.Contains(dialog))
				{
					ShowDialog(dialog);
					break;
				}
			}
		}
		
		private void ShowDialog(Dialog dialog)
		{
			if (_showedDialogs.Contains(dialog) && _dialogsQueue.Contains(dialog))
				return;

			_dialogsQueue.Enqueue(dialog);
			
			// Only a dialog that lands in an empty queue is displayed now; later ones wait for
			// Hide to re-show them.
			if (_dialogsQueue.Count > 1)
				return;

			// This index is sent with both the Show and the Hide event, and it is -1 if the dialog
			// is missing from the config list.
			_dialogIndex = Level.Instance.LevelConfig.Dialogs.ToList().IndexOf(dialog);

			foreach (var image in _dialogImages)
				image.gameObject.SetActive(false);

			Level.Instance.Started = false;
			Level.Instance.IgnoreMouse = true;

			_dialogImages[_currentImage].sprite = dialog.Image;

			_dialogImages[_currentImage].gameObject.SetActive(true);

			_dialogTexts[_currentImage].text = LocalizationManager.Instance.GetString(dialog.Text);

			_window.SetActive(true);
			
			var seq = DOTween.Sequence();

			// The window scales from zero to 1.2 over 0.1 s, then back to 1 over 0.05 s.
			_window.transform.localScale = Vector3.zero;
			
			seq.Append(_window.transform.DOScale(1.2f, 0.1f));
			seq.Append(_window.transform.DOScale(1, 0.05f));
			seq.AppendCallback(() => { });
			
			seq.Play();

			// The next dialog uses the other slot, for example slot 0, then 1, then 0.
			_currentImage = _currentImage == 0 ? 1 : 0;

			EventManager.Instance.DispatchEvent(new DialogEvent(DialogEventType.Show, _dialogIndex));

			_showedDialogs.Add(dialog);

			Tooltip.Instance.Hide();

			AudioManager.Instance.PlaySound(null, _sound);
		}

		public void Hide()
		{
			Level.Instance.IgnoreMouse = false;

			EventManager.Instance.DispatchEvent(new DialogEvent(DialogEventType.Hide, _dialogIndex));

			// Hide expects a dialog on screen, because Dequeue throws on an empty queue.
			_dialogsQueue.Dequeue();
			
			if (_dialogsQueue.Count > 0)
			{
				// The pending dialogs go back through ShowDialog. The first one becomes the new
				// head and is displayed, and the rest only queue up behind it.
				var pendingDialogs = _dialogsQueue.ToList();
				_dialogsQueue.Clear();
				foreach (var pendingDialog in pendingDialogs)
					ShowDialog(pendingDialog);
				return;
			}
			
			foreach (var image in _dialogImages)
				image.gameObject.SetActive(false);

			_window.SetActive(false);

			// The level resumes only when it reports it can start; otherwise it stays paused after
			// the last dialog.
			if ((Level.Instance as CountryHeroesLevel).CanStart)
				Level.Instance.Started = true;
		}

		public bool IsAllDialogsShown()
		{
			// Returns true when every configured dialog has been displayed, which includes a level
			// with no dialogs.
			return Level.Instance.LevelConfig.Dialogs.Cast<Dialog>().All(dialog => _showedDialogs.Contains(dialog));
		}
	}
}
