/*
 * Serializable level condition that stores a tutorial's settings: a localized text key, a vertical
 * offset, a tag collection, tasks to restrict and a trigger for closing. Each setting is exposed
 * through a read-only property.
 */
using System;
using Belmera.Common.Localization;
using Belmera.Common.Triggers;
using Belmera.Game.Level;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Level.Tutorial
{
    [Serializable]
    public class Tutorial : LevelCondition
    {
        /// <summary>
        /// Holds a localization key rather than display text, and Text returns that key unchanged.
        /// </summary>
        [SerializeField, LocalizationKey] private string _text;
        [SerializeField] private float _positionFromTop;
        [SerializeField] private TagCollection _tagCollection;
        [SerializeField] private Task[] _restrictedTasks;
        [SerializeField] private BaseTrigger _closeTrigger;

        public string Text => _text;
        public TagCollection TagCollection => _tagCollection;
        public float PositionFromTop => _positionFromTop;
        public Task[] RestrictedTasks => _restrictedTasks;
        public BaseTrigger CloseTrigger => _closeTrigger;
    }
}
