// Stand-in for the studio framework's common part (Belmera.Common): events, triggers, localization, profiles,
// audio (a device: it logs what would be heard), scene switching and cheats. Written from the game's calls,
// not from the framework's source.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Common
{
    public static class Cheats
    {
        public static bool Enabled { get; set; }
    }
}

namespace Belmera.Common.Events
{
    public class BaseEvent<TSubtype, TTarget>
    {
        public TSubtype EventSubtype { get; protected set; }
        public TTarget Target { get; protected set; }
    }

    /// <summary>Application-wide dispatch by event type; listeners may add or remove listeners meanwhile.</summary>
    public class EventManager : ApplicationSingleton<EventManager>
    {
        private readonly Dictionary<Type, List<Delegate>> _listeners = new Dictionary<Type, List<Delegate>>();

        private List<Delegate> Listeners<T>() =>
            _listeners.TryGetValue(typeof(T), out var list) ? list : _listeners[typeof(T)] = new List<Delegate>();

        public void AddEventListener<T>(Action<T> listener) => Listeners<T>().Add(listener);

        public void RemoveEventListener<T>(Action<T> listener) => Listeners<T>().Remove(listener);

        public void DispatchEvent<T>(T e)
        {
            var list = Listeners<T>();
            foreach (var listener in list.ToList())
                if (list.Contains(listener))
                    ((Action<T>)listener)(e);
        }
    }
}

namespace Belmera.Common.Triggers
{
    public interface ITriggerHandler
    {
        void Start();
        void Stop();
    }

    public abstract class BaseTrigger : ScriptableObject
    {
        public abstract ITriggerHandler GetHandler();
    }

    public abstract class Trigger<TEvent, TEventType, TTarget> : BaseTrigger where TEvent : BaseEvent<TEventType, TTarget>
    {
        public int NeededCount { get; set; } = 1;
        public TEventType EventType { get; set; }

        public override ITriggerHandler GetHandler() => new TriggerHandler<TEvent, TEventType, TTarget>(NeededCount, EventType, this);

        public abstract bool EventFitsConditions(TEvent triggerEvent, TriggerHandler<TEvent, TEventType, TTarget> triggerHandler);
    }

    /// <summary>Counts the events of its type that fit the trigger; at the needed count it fires once.</summary>
    public class TriggerHandler<TEvent, TEventType, TTarget> : ITriggerHandler where TEvent : BaseEvent<TEventType, TTarget>
    {
        private readonly int _neededCount;
        private readonly TEventType _eventType;
        private readonly Trigger<TEvent, TEventType, TTarget> _trigger;
        private int _count;

        public TriggerHandler(int neededCount, TEventType eventType, Trigger<TEvent, TEventType, TTarget> trigger)
        {
            _neededCount = neededCount;
            _eventType = eventType;
            _trigger = trigger;
        }

        public void Start()
        {
            _count = 0;
            EventManager.Instance.AddEventListener<TEvent>(OnEvent);
        }

        public void Stop() => EventManager.Instance?.RemoveEventListener<TEvent>(OnEvent);

        private void OnEvent(TEvent e)
        {
            if (!EqualityComparer<TEventType>.Default.Equals(e.EventSubtype, _eventType) || !_trigger.EventFitsConditions(e, this))
                return;
            if (++_count < _neededCount)
                return;
            Stop();
            EventManager.Instance.DispatchEvent(new TriggerHandlerEvent(TriggerHandlerEventType.HandlerActivated, this));
        }
    }

    public enum TriggerHandlerEventType { HandlerActivated }

    public class TriggerHandlerEvent : BaseEvent<TriggerHandlerEventType, ITriggerHandler>
    {
        public TriggerHandlerEvent(TriggerHandlerEventType subtype, ITriggerHandler target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}

namespace Belmera.Common.Localization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizationKeyAttribute : Attribute { }

    public enum LocalizationEventType { TranslationChanged }

    public class LocalizationEvent
    {
        public LocalizationEventType EventSubtype { get; }
        public LocalizationEvent(LocalizationEventType subtype) { EventSubtype = subtype; }
    }

    /// <summary>Strings from StreamingAssets/Localization/strings.txt, one key=value a line; a missing key reads as itself.</summary>
    public class LocalizationManager : ApplicationSingleton<LocalizationManager>
    {
        private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

        protected override void Init()
        {
            foreach (var line in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Localization", "strings.txt")))
            {
                var at = line.IndexOf('=');
                if (at > 0 && !line.StartsWith("#")) _strings[line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim();
            }
        }

        public string GetString(string key) => key != null && _strings.TryGetValue(key, out var value) ? value : key;
    }
}

namespace Belmera.Common.Profiles
{
    /// <summary>
    /// One JSON file a player, Profiles/NAME.json under the persistent data path; the active player's name is
    /// kept in the file "active" beside that folder.
    /// </summary>
    public class ProfileManager : ApplicationSingleton<ProfileManager>
    {
        public static bool CurrentProfileCorrupted { get; set; }
        public static string CorruptedProfileName { get; private set; }

        private object _active;
        private string _activeName;

        private static string Folder => Path.Combine(Application.persistentDataPath, "Profiles");
        private static string ActiveFile => Path.Combine(Application.persistentDataPath, "active");
        private static string FileOf(string name) => Path.Combine(Folder, name + ".json");

        public List<string> GetProfileNames() =>
            Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToList() : new List<string>();

        public T GetActiveProfile<T>() where T : new()
        {
            if (!(_active is T))
                Load<T>(File.Exists(ActiveFile) ? File.ReadAllText(ActiveFile).Trim() : GetProfileNames().FirstOrDefault() ?? "");
            return (T)_active;
        }

        /// <summary>Saves the active profile, then makes the named one active.</summary>
        public void SetActiveProfile<T>(string playerName) where T : new()
        {
            if (_active is T && !string.IsNullOrEmpty(_activeName))
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllText(FileOf(_activeName), JsonSerializer.Serialize((T)_active));
            }
            Load<T>(playerName);
        }

        public void DeleteProfile<T>(string playerName) where T : new()
        {
            File.Delete(FileOf(playerName));
            Engine.Write("profile deleted: " + playerName);
            if (playerName == _activeName)
                Load<T>(GetProfileNames().FirstOrDefault() ?? "");
        }

        private void Load<T>(string playerName) where T : new()
        {
            _activeName = playerName;
            _active = new T();
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(ActiveFile, playerName);
            if (playerName == "" || !File.Exists(FileOf(playerName))) return;
            try
            {
                _active = JsonSerializer.Deserialize<T>(File.ReadAllText(FileOf(playerName))) ?? throw new JsonException("empty");
            }
            catch (JsonException)
            {
                CurrentProfileCorrupted = true;
                CorruptedProfileName = playerName;
                _activeName = "";
                Engine.Write("profile damaged: " + playerName);
            }
        }
    }
}

namespace Belmera.Common.Audio
{
    public class AudioData : ScriptableObject { }

    public enum MusicSwitchType { Instant }

    /// <summary>The sound device: what would be heard goes to the log.</summary>
    public class AudioManager : ApplicationSingleton<AudioManager>
    {
        public AudioSource PlaySound(object source, AudioData audioData)
        {
            if (audioData == null) return null;
            Engine.Write("sound: " + audioData.name);
            return new AudioSource { clip = new AudioClip { name = audioData.name } };
        }

        public void StopSound(AudioSource source) => Engine.Write("sound stopped: " + source.clip.name);

        public void SetSoundVolume(float volume) => Engine.Write("sound volume: " + volume);

        public void SetMusicVolume(float volume) => Engine.Write("music volume: " + volume);

        public void PlayMusic(AudioClip clip, MusicSwitchType switchType, float volume) => Engine.Write("music: " + clip?.name);
    }
}

namespace Belmera.Common.SceneManagement
{
    /// <summary>Switches scenes; no scene (null) means the map, which is the Menu scene here.</summary>
    public class SceneSwitcher : ApplicationSingleton<SceneSwitcher>
    {
        public void SwitchScene(object scene) => UnityEngine.SceneManagement.SceneManager.LoadScene(scene as string ?? "Menu");
    }
}
