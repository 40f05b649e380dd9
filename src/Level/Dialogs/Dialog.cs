/*
 * A level condition that carries one dialog's localization key and picture, which the dialog
 * window reads.
 */
using Belmera.Common.Localization;
using Belmera.Game.Level;
using UnityEngine;

namespace Level.Dialogs
{
	[System.Serializable]
	public class Dialog : LevelCondition
	{
		[SerializeField, LocalizationKey] private string _text;
		[SerializeField] private Sprite _image;
		
		public string Text => _text;
		public Sprite Image => _image;
	}
}
