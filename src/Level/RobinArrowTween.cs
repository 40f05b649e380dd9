/*
 * Flies an arrow from just above the object tagged "Robin" to the arrow's placed position over two
 * seconds. It moves the arrow in a straight line, turns its first child through 160 degrees and
 * arcs that child in a local jump.
 */
using DG.Tweening;
using Belmera.Game.LevelObject.Components.Tween;
using UnityEngine;

namespace Level
{
    [CreateAssetMenu(menuName = "CountryHeroes/RobinArrow")]
    public class RobinArrowTween : ScriptableTween
    {
        public override Sequence GetTweenSequenceFor(TweenComponent tweenComponent)
        {
            var finalPosition = tweenComponent.transform.position;
            var arrowVisuals = tweenComponent.transform.GetChild(0);
            var robin = GameObject.FindWithTag("Robin");
            var sequence = DOTween.Sequence();
            tweenComponent.transform.position = robin.transform.position + Vector3.up * 1.5f;
            sequence.Insert(0.1f, tweenComponent.transform.DOMove(finalPosition, 2).SetEase(Ease.Linear));
            // This runs after the reset above, so the comparison is target against launch point.
            // An arrow flying left turns +160 degrees and one flying right turns -160.
            sequence.Insert(0.1f, arrowVisuals.transform.DORotate(new Vector3(0, 0, finalPosition.x < tweenComponent.transform.position.x ? 160 : -160), 2).SetEase(Ease.Linear));
            // The jump starts at time 0 and lasts 2.2 seconds, outlasting the 0.1 to 2.1 second
            // move, and it ends at the child's local origin.
            sequence.Insert(0f, arrowVisuals.transform.DOLocalJump(Vector3.zero, 6, 0, 2.2f).SetEase(Ease.Linear));
            sequence.SetEase(Ease.Linear);
            return sequence;
        }
    }
}
