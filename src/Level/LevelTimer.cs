/*
 * Drives the level's countdown bar. Init places three star markers on the bar at the three-star,
 * two-star and one-star time thresholds and subscribes to level events. Each Update then reads the
 * level's elapsed time, maps it through a piecewise ease, and sets the bar fill and the particle
 * height. The star queue is shared state: its count says which threshold comes next, and each
 * threshold crossed dequeues one star, stops any warning sound and plays a star-off sound. A
 * warning sound starts 30 seconds before the next threshold, and Mute and UnMute act only on that
 * sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Common.Profiles;
using Belmera.Game.Level;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;

namespace Level {
    public class LevelTimer : SceneSingleton<LevelTimer> {
        [SerializeField] private Image _progressBar;
        [SerializeField] private RectTransform _particles;
        [SerializeField] private GameObject _starPrefab;
        [SerializeField] private AudioData _timeIsUpSound;
        [SerializeField] private AudioData _starOffSound;

        private AudioSource _soundSource;
        private float _parentHeight;
        private float _threeStarsNormalized;
        private float _twoStarsNormalized;
        /// <summary>
        /// Stars in the order they are lost: the three-star marker first, then the two-star marker,
        /// then the inactive one-star marker; a Count of 3, 2 or 1 selects which threshold Update
        /// checks next.
        /// </summary>
        private Queue<Animator> _levelStars;

        protected override void Init() {
            // In tutorial mode the object is disabled before any setup or subscription, so the
            // queue is never created and Update does not run.
            if (ProfileManager.Instance.GetActiveProfile<Profile.CountryHeroesPlayerProfile>().GameMode == Profile.GameMode.TUTORIAL) {
                gameObject.SetActive(false);
                return;
            }
            _progressBar.fillAmount = 1f;
            _parentHeight = ((RectTransform)_particles.parent).rect.height;
            _particles.anchoredPosition = new Vector2(0f, _parentHeight / 2f);
            _levelStars = new Queue<Animator>();
            CachablePrefab cachablePrefab = _starPrefab.GetComponent<CachablePrefab>();
            var star = PrefabsCache.Instance.GetCachedInstanceForPrefab(cachablePrefab);
            _levelStars.Enqueue(star.GetComponent<Animator>());
            star.transform.SetParent(_progressBar.transform, false);

            var config = (CountryHeroesLevelConfig)Belmera.Game.Level.Level.Instance.LevelConfig;

            // Example: OneStarTime 120, ThreeStarsTime 60 and TwoStarsTime 90 give 0.5 and 0.25,
            // the remaining-time fractions at which those thresholds pass, used here as the
            // markers' height fractions on the bar.
            _threeStarsNormalized = (config.OneStarTime - config.ThreeStarsTime) / config.OneStarTime;
            _twoStarsNormalized = (config.OneStarTime - config.TwoStarsTime) / config.OneStarTime;
            star.transform.localPosition = new Vector3(
                0f,
                _threeStarsNormalized * ((RectTransform)_progressBar.transform).rect.height,
                0f
            );
            star = PrefabsCache.Instance.GetCachedInstanceForPrefab(cachablePrefab);
            _levelStars.Enqueue(star.GetComponent<Animator>());
            star.transform.SetParent(_progressBar.transform, false);
            star.transform.localPosition = new Vector3(
                0f,
                _twoStarsNormalized * ((RectTransform)_progressBar.transform).rect.height,
                0f
            );
            star = PrefabsCache.Instance.GetCachedInstanceForPrefab(cachablePrefab);
            _levelStars.Enqueue(star.GetComponent<Animator>());
            star.transform.SetParent(_progressBar.transform, false);
            // The one-star marker sits at the bar's origin and stays inactive; Update dequeues it
            // without playing an animation.
            star.transform.localPosition = Vector3.zero;
            star.SetActive(false);

            // Flips both values to elapsed-time fractions (0.5 and 0.75 in the example above),
            // which Ease uses as its segment bounds.
            _threeStarsNormalized = 1f - _threeStarsNormalized;
            _twoStarsNormalized = 1f - _twoStarsNormalized;

            EventManager.Instance.AddEventListener<LevelEvent>(OnLevelEvent);

        }
        /// <summary>
        /// Acts only on the warning sound playing now; a warning started later by Update gets a new
        /// source that is not muted.
        /// </summary>
        public void Mute() {
            if (_soundSource != null) {
                _soundSource.mute = true;
            }
        }
        public void UnMute() {
            if (_soundSource != null) {
                _soundSource.mute = false;
            }
        }

        private void OnLevelEvent(LevelEvent levelEvent) {
            if (levelEvent.EventSubtype != LevelEventType.COMPLETED) {
                return;
            }
            // Level completion runs the same teardown as destruction: it unsubscribes and stops
            // any warning sound.
            OnDestroy();
        }
        private void OnDestroy() {
            EventManager.Instance?.RemoveEventListener<LevelEvent>(OnLevelEvent);
            if (_soundSource != null) {
                AudioManager.Instance.StopSound(_soundSource);
            }
        }

        private void Update() {
            var config = (CountryHeroesLevelConfig)Belmera.Game.Level.Level.Instance.LevelConfig;
            // Once all three stars are dequeued, the bar and particles stop updating.
            if (_levelStars.Count <= 0) {
                return;
            }
            float currentLevelTime = Belmera.Game.Level.Level.Instance.CurrentLevelTime;
            // t is the elapsed fraction of OneStarTime, clamped to 0..1; with OneStarTime 120 and
            // 30 seconds elapsed, t is 0.25.
            float t = 1f - Mathf.Clamp(config.OneStarTime - currentLevelTime, 0f, config.OneStarTime) / config.OneStarTime;
            // Easing each segment separately keeps the thresholds fixed. In the example 0.25 eases
            // to 0.375, while 0.5 and 0.75 map to themselves, so the fill equals each marker's
            // height fraction exactly when its time passes.
            t = Ease(t);
            _progressBar.fillAmount = 1f - t;
            // The particles move from minus half to plus half of the parent height as the eased t
            // goes from 0 to 1.
            _particles.anchoredPosition = new Vector2(0f, _parentHeight * t - (_parentHeight / 2));
            // At most one warning sound plays at a time; it starts once elapsed time is within 30
            // seconds of the threshold the queue count points to.
            if (_soundSource == null) {
                if (((_levelStars.Count == 3) && (currentLevelTime > config.ThreeStarsTime - 30f)) ||
                    ((_levelStars.Count == 2) && (currentLevelTime > config.TwoStarsTime - 30f)) ||
                    ((_levelStars.Count == 1) && (currentLevelTime > config.OneStarTime - 30f))) {
                    _soundSource = AudioManager.Instance.PlaySound(null, _timeIsUpSound);
                }
            }
            // Only one threshold is handled per frame; if time jumps past several at once, the
            // remaining stars drop on the following frames.
            if ((_levelStars.Count == 3) && (currentLevelTime > config.ThreeStarsTime)) {
                if (_soundSource != null) {
                    AudioManager.Instance.StopSound(_soundSource);
                    _soundSource = null;
                }
                _levelStars.Dequeue().Play("Disappear");
                AudioManager.Instance.PlaySound(null, _starOffSound);
            } else if ((_levelStars.Count == 2) && (currentLevelTime > config.TwoStarsTime)) {
                if (_soundSource != null) {
                    AudioManager.Instance.StopSound(_soundSource);
                    _soundSource = null;
                }
                _levelStars.Dequeue().Play("Disappear");
                AudioManager.Instance.PlaySound(null, _starOffSound);
            } else if ((_levelStars.Count == 1) && (currentLevelTime > config.OneStarTime)) {
                if (_soundSource != null) {
                    AudioManager.Instance.StopSound(_soundSource);
                    _soundSource = null;
                }
                // The last, inactive star is removed without an animation; the queue is then
                // empty, and Update returns early from then on.
                _levelStars.Dequeue();
                AudioManager.Instance.PlaySound(null, _starOffSound);
            }
        }

        /// <summary>
        /// Piecewise ease over the segments [0, three), [three, two) and [two, 1]. Each segment
        /// rescales t into 0..1, applies NormalizedEase and scales back, so segment ends map onto
        /// themselves and motion slows toward each threshold.
        /// </summary>
        private float Ease(float t) {
            if (t < _threeStarsNormalized) {
                return _threeStarsNormalized * NormalizedEase(t / _threeStarsNormalized);
            } else if (t < _twoStarsNormalized) {
                return (_twoStarsNormalized - _threeStarsNormalized) * NormalizedEase(
                       (t - _threeStarsNormalized) / (_twoStarsNormalized - _threeStarsNormalized)
                       ) + _threeStarsNormalized;
            }
            return (1f - _twoStarsNormalized) * NormalizedEase(
                       (t - _twoStarsNormalized) / (1f - _twoStarsNormalized)
                       ) + _twoStarsNormalized;
        }

        private float NormalizedEase(float t) {
            // Quadratic ease-out: 0 maps to 0 and 1 maps to 1, with slope 2 at the start and 0 at
            // the end; for example 0.5 gives 0.75.
            return t * (2f - t);
        }
    }
}
