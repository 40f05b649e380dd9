/*
 * Drives one bonus button through a repeating cycle of cooldown, ready and active phases, showing
 * progress through the image's fill amount. OnEnable hides the button if the level config
 * restricts its bonus; otherwise it builds the tooltip and starts in cooldown. Update advances one
 * shared timer while the level runs. Once the cooldown has filled, the button becomes
 * interactable. Activate then applies the bonus, and the active phase fills over the bonus
 * duration before returning to cooldown. Each transition dispatches a BonusButtonEvent and plays a
 * sound.
 */
using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Game.Bonuses;
using Belmera.Game.Level;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

namespace Level.Bonuses
{
    public class BonusButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private Image _backgroundImage;

        [SerializeField]
        private Image _image;

        [SerializeField]
        private Button _button;

        [SerializeField]
        private float _cooldown;
        
        [SerializeField]
        private Bonus _bonus;

        [SerializeField]
        private AudioData _activateSound;
        
        [SerializeField]
        private AudioData _readySound;
        
        [SerializeField]
        private AudioData _deactivateSound;

        [SerializeField]
        private Sprite _normalSprite;

        [SerializeField]
        private Sprite _activeSprite;

        [SerializeField]
        private Sprite _disabledSprite;

        [SerializeField] 
        [LocalizationKey]
        private string _titleKey;

        [SerializeField] 
        [LocalizationKey] 
        private string _descriptionKey;
        private string _tooltip;

        /// <summary>
        /// Tells Update which phase it is timing: true while the activated bonus runs, false during
        /// cooldown.
        /// </summary>
        private bool _bonusActive;
        
        /// <summary>
        /// Seconds elapsed in the current phase, accumulated from Time.deltaTime and reset to zero
        /// at each transition.
        /// </summary>
        private float _currentCooldown;
        /// <summary>
        /// Added to _cooldown to give the length of the cooldown phase.
        /// </summary>
        private float _cooldownBonus;
        
        
        private void Awake()
        {
        }

        private void OnEnable()
        {
            EventManager.Instance.AddEventListener<BonusEvent>(OnBonusEvent);
            if (((CountryHeroesLevelConfig)Belmera.Game.Level.Level.Instance.LevelConfig).RestrictedBonuses.Contains(_bonus))
            { 
                gameObject.SetActive(false);
                return;
            }
            // The tooltip is the localized title in bold, a line break, then the localized
            // description. Restricted buttons return before this line, which leaves the tooltip
            // empty so hovering does nothing.
            _tooltip = "<b>" + SceneSingleton<LocalizationManager>.Instance.GetString(_titleKey) + "</b>\n" + SceneSingleton<LocalizationManager>.Instance.GetString(_descriptionKey);
            SetStateForCooldown();
        }

        private void OnDisable()
        {
            EventManager.Instance?.RemoveEventListener<BonusEvent>(OnBonusEvent);
        }

        public void Activate()
        {
            // Only a ready button can be activated, so clicks during cooldown or while the bonus
            // runs are ignored.
            if (!_button.interactable) return;
            EventManager.Instance.DispatchEvent(new BonusButtonEvent(BonusButtonEventType.BonusActivated, _bonus));
            _bonusActive = true;
            _bonus.Activate();
            SetStateForActive();
            
            AudioManager.Instance.PlaySound(null, _activateSound);
        }

        private void SetStateForCooldown()
        {
            _backgroundImage.sprite = _disabledSprite;
            _image.fillAmount = 0;
            _image.sprite = _normalSprite;
            _button.interactable = false;
        }

        private void SetStateForActive()
        {
            _backgroundImage.sprite = _activeSprite;
            _image.sprite = _disabledSprite;
            _image.fillAmount = 0;
            _button.interactable = false;
        }

        private void Update()
        {
            // The timer freezes while the button is ready, or while the level is missing, paused
            // or not yet started.
            if(Belmera.Game.Level.Level.Instance == null || _button.interactable || Belmera.Game.Level.Level.Instance.Paused || !Belmera.Game.Level.Level.Instance.Started)
                return;
                
            _currentCooldown += Time.deltaTime;
            
            if (_bonusActive)
            {
                // Image clamps fillAmount to the range 0 to 1, so the value read back reaches
                // exactly 1 once the timer passes the duration; for example, 4s into a 10s bonus
                // gives 0.4.
                _image.fillAmount = _currentCooldown / _bonus.Duration;

                if (_image.fillAmount < 1)
                    return;
                _bonusActive = false;
                _currentCooldown = 0f;
                SetStateForCooldown();
                
                AudioManager.Instance.PlaySound(null, _deactivateSound);
                
                EventManager.Instance.DispatchEvent(new BonusButtonEvent(BonusButtonEventType.BonusDeactivated, _bonus));
            }
            else
            {
                // With a 20s cooldown and no cooldown bonus, 5s elapsed gives a fill of 0.25.
                _image.fillAmount = _currentCooldown / (_cooldown + _cooldownBonus);

                if (_image.fillAmount < 1)
                    return;

                // Update skips while the button is interactable, so the timer stays at zero and
                // the active phase later counts from zero after Activate.
                _button.interactable = true;
                _currentCooldown = 0f;
                
                EventManager.Instance.DispatchEvent(new BonusButtonEvent(BonusButtonEventType.BonusReady, _bonus));
                
                AudioManager.Instance.PlaySound(null, _readySound);
            }
        }

        private void OnBonusEvent(BonusEvent bonusEvent)
        {
            if (bonusEvent.Target != _bonus)
                return;
        }
        
        
        public void OnPointerEnter(PointerEventData eventData)
        {
            if(string.IsNullOrEmpty(_tooltip))
                return;
            Tooltip.Instance.Show(null, _tooltip, transform, -1);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if(string.IsNullOrEmpty(_tooltip))
                return;
            Tooltip.Instance.Hide();
        }
    }
}
