/*
 * Collects the sprite renderers of one numbered group (its guards, one attractor object and one
 * trap), found in the scene by tags built from the group index, so the Highlight base can glow
 * them together. GetRenderers fills the three cached fields as a side effect, and NeedsHighlight
 * reads those fields, so NeedsHighlight depends on GetRenderers having run first. A target outside
 * the group never needs a highlight. A group member needs one while the attractor or the trap
 * still has tasks in its current state.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components;
using Belmera.Game.LevelObject.State;
using UnityEngine;

namespace Level
{
    public class AttractorGuardTrapHighlight : Highlight
    {
        /// <summary>
        /// Appended to each tag name. For example, 2 selects "GuardGroup2", "AttractorObjectGroup2"
        /// and "TrapGroup2".
        /// </summary>
        [SerializeField] private int _groupIndex;

        private LevelObject[] _guards;

        public LevelObject[] Guards
        {
            get { return _guards; }
        }

        private LevelObject _attractor;

        public LevelObject Attractor
        {
            get { return _attractor; }
        }

        private LevelObject _trap;

        public LevelObject Trap
        {
            get { return _trap; }
        }

        protected override SpriteRenderer[] GetRenderers()
        {
            var result = new List<SpriteRenderer>();
            // Each tagged guard object is mapped to its LevelObject component, and those
            // components are kept for the membership test in NeedsHighlight.
            _guards = GameObject.FindGameObjectsWithTag(string.Format("GuardGroup{0}", _groupIndex))?.Select(g => g.GetComponent<LevelObject>()).ToArray();
            _attractor = GameObject.FindGameObjectWithTag(string.Format("AttractorObjectGroup{0}", _groupIndex))?.GetComponent<LevelObject>();
            _trap = GameObject.FindGameObjectWithTag(string.Format("TrapGroup{0}", _groupIndex))?.GetComponent<LevelObject>();
            if (_guards != null && _guards.Length > 0)
            {
                result.AddRange(_guards.SelectMany(g => g.GetComponentsInChildren<SpriteRenderer>()));
            }

            if (_attractor != null)
            {
                result.AddRange(_attractor.GetComponentsInChildren<SpriteRenderer>());
            }
            if (_trap != null)
            {
                result.AddRange(_trap.GetComponentsInChildren<SpriteRenderer>());
            }

            return result.ToArray();
        }

        protected override bool NeedsHighlight(LevelObject targetLevelObject)
        {
            if (!_guards.Contains(targetLevelObject) && targetLevelObject != _attractor && targetLevelObject != _trap)   
            {
                return false;
            }

            // The null-conditional chain turns a missing object, state or task list into a false
            // comparison instead of an exception. A highlight is therefore needed only when at
            // least one of the two has a task count above zero.
            return (_attractor?.CurrentState?.Tasks?.Count > 0) || (_trap?.CurrentState?.Tasks?.Count > 0);
        }
    }
}
