/*
 * An event that pairs a dialog show or hide subtype with that dialog's index in the level config.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject;

namespace Level.Dialogs
{
	public class DialogEvent : BaseEvent<DialogEventType, int>
	{
		public DialogEvent(DialogEventType subtype, int target)
		{
			Target = target;
			EventSubtype = subtype;
		}
	}
}
