// Stand-in for the studio framework's game part (Belmera.Game): the level, its resources and bonuses, level
// objects with states, tasks and their queue, work, producers, the nav graph, tooltips, tweens and highlights.
// Plain, but doing the real work. Written from the game's calls, not from the framework's source.
using System;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using DG.Tweening;
using UnityEngine;

namespace Belmera.Game.Resources
{
    public class Resource : ScriptableObject { }

    /// <summary>Heroes: a cost in workers, who come back when the task is done.</summary>
    public class WorkerResource : Resource { }

    public class ResourceValue
    {
        public Resource Resource { get; }
        public float Count { get; }
        public ResourceValue(Resource resource, float count) { Resource = resource; Count = count; }
    }

    public class ResourceValueEvent { }
}

namespace Belmera.Game.Bonuses
{
    public class Bonus : ScriptableObject
    {
        public float Duration { get; set; }

        public void Activate()
        {
            Engine.Write("bonus: " + name + " for " + Duration + " s");
            EventManager.Instance.DispatchEvent(new BonusEvent(this));
        }
    }

    public class BonusEvent
    {
        public Bonus Target { get; }
        public BonusEvent(Bonus target) { Target = target; }
    }
}

namespace Belmera.Game.Level
{
    using Belmera.Game.Bonuses;
    using Belmera.Game.Resources;
    using LevelObject = Belmera.Game.LevelObject.LevelObject;
    using Task = Belmera.Game.TaskManagement.Task;

    public class LevelConfig : ScriptableObject
    {
        public Task[] RestrictedTasks { get; set; } = new Task[0];
        public LevelCondition[] Dialogs { get; set; } = new LevelCondition[0];
        public LevelCondition[] Tutorials { get; set; } = new LevelCondition[0];
        public List<ResourceValue> StartResources { get; set; } = new List<ResourceValue>();
    }

    /// <summary>The level's state: start, pause, time, resources and bonuses. Completing it stops it.</summary>
    public class Level : SceneSingleton<Level>
    {
        private readonly Dictionary<Resource, float> _resources = new Dictionary<Resource, float>();
        private readonly List<Bonus> _bonuses = new List<Bonus>();

        public LevelConfig LevelConfig { get; set; }
        public bool Started { get; set; }
        public bool Paused { get; set; }
        public bool IgnoreMouse { get; set; }
        public float CurrentLevelTime { get; private set; }
        public IEnumerable<LevelObject> LevelObjects => FindObjectsOfType<LevelObject>();
        public IEnumerable<Resource> Resources => _resources.Keys;

        protected override void Init()
        {
            foreach (var value in LevelConfig.StartResources)
                _resources[value.Resource] = value.Count;
            EventManager.Instance.AddEventListener<LevelEvent>(OnLevelEvent);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventManager.Instance?.RemoveEventListener<LevelEvent>(OnLevelEvent);
        }

        private void OnLevelEvent(LevelEvent levelEvent)
        {
            if (levelEvent.EventSubtype == LevelEventType.COMPLETED) Started = false;
        }

        private void Update()
        {
            if (Started && !Paused) CurrentLevelTime += Time.deltaTime;
        }

        public void AddBonus(Bonus bonus)
        {
            _bonuses.Add(bonus);
            Engine.Write("bonus added: " + bonus.name);
        }

        public float GetResourceCount(Resource resource) => resource != null && _resources.TryGetValue(resource, out var count) ? count : 0;

        public void ChangeResource(Resource resource, float delta)
        {
            _resources[resource] = GetResourceCount(resource) + delta;
            EventManager.Instance.DispatchEvent(new ResourceValueEvent());
        }

        public void GetLevelObjectsByTags(TagCollection tags, ref List<LevelObject> result)
        {
            result.Clear();
            result.AddRange(LevelObjects.Where(o => o.TagCollection.Tags.Intersect(tags.Tags).Any()));
        }
    }

    /// <summary>Met when its trigger's handler fires, or at once when it has no trigger.</summary>
    [Serializable]
    public class LevelCondition
    {
        private Belmera.Common.Triggers.ITriggerHandler _handler;
        public Belmera.Common.Triggers.BaseTrigger Trigger { get; set; }

        public void StartListen()
        {
            if (Trigger == null)
            {
                EventManager.Instance.DispatchEvent(new LevelConditionEvent(this));
                return;
            }
            _handler = Trigger.GetHandler();
            EventManager.Instance.AddEventListener<Belmera.Common.Triggers.TriggerHandlerEvent>(OnTriggerHandlerEvent);
            _handler.Start();
        }

        public void StopListen()
        {
            _handler?.Stop();
            EventManager.Instance?.RemoveEventListener<Belmera.Common.Triggers.TriggerHandlerEvent>(OnTriggerHandlerEvent);
        }

        private void OnTriggerHandlerEvent(Belmera.Common.Triggers.TriggerHandlerEvent e)
        {
            if (e.Target != _handler) return;
            StopListen();
            EventManager.Instance.DispatchEvent(new LevelConditionEvent(this));
        }
    }

    public class LevelConditionEvent
    {
        public LevelCondition Target { get; }
        public LevelConditionEvent(LevelCondition target) { Target = target; }
    }

    public enum LevelEventType { COMPLETED }

    public class LevelEvent : BaseEvent<LevelEventType, object>
    {
        public LevelEvent(LevelEventType subtype) { EventSubtype = subtype; }
    }

    public enum LevelMouseEventType { MouseEnter, OnMouseLeave, OnClick }

    public class LevelMouseEvent : BaseEvent<LevelMouseEventType, MonoBehaviour>
    {
        public LevelMouseEvent(LevelMouseEventType subtype, MonoBehaviour target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}

namespace Belmera.Game.LevelObject.State
{
    using Task = Belmera.Game.TaskManagement.Task;

    public class LevelObjectState
    {
        public string Name;
        public List<Task> Tasks = new List<Task>();
        /// <summary>The state a task leads to.</summary>
        public Dictionary<Task, string> NextStates = new Dictionary<Task, string>();
    }
}

namespace Belmera.Game.LevelObject
{
    using Belmera.Game.Level;
    using Belmera.Game.LevelObject.State;
    using Level = Belmera.Game.Level.Level;
    using Task = Belmera.Game.TaskManagement.Task;

    /// <summary>An object of the level: its states and their tasks, its tags; mouse messages become LevelMouseEvents.</summary>
    public class LevelObject : MonoBehaviour
    {
        public List<LevelObjectState> States = new List<LevelObjectState>();
        public TagCollection TagCollection { get; set; } = new TagCollection();
        public string CurrentStateName { get; private set; }
        public LevelObjectState CurrentState => States.FirstOrDefault(s => s.Name == CurrentStateName);

        private bool _entered;

        private void Awake() => CurrentStateName = States.FirstOrDefault()?.Name;

        /// <summary>Enters the first state on the first frame, once every component has started listening.</summary>
        private void Update()
        {
            if (_entered) return;
            _entered = true;
            SetState(CurrentStateName);
        }

        public void SetState(string stateName)
        {
            CurrentStateName = stateName;
            EventManager.Instance.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.StateChanged, this));
        }

        public string GetStateNameAfterTask(Task task) =>
            CurrentState != null && CurrentState.NextStates.TryGetValue(task, out var next) ? next : null;

        private void OnMouseEnter() => Mouse(LevelMouseEventType.MouseEnter);
        private void OnMouseExit() => Mouse(LevelMouseEventType.OnMouseLeave);
        private void OnMouseUpAsButton() => Mouse(LevelMouseEventType.OnClick);

        private void Mouse(LevelMouseEventType type)
        {
            if (!Level.Instance.IgnoreMouse)
                EventManager.Instance.DispatchEvent(new LevelMouseEvent(type, this));
        }
    }

    public enum LevelObjectEventType { Destroyed, StateChanged }

    public class LevelObjectEvent : BaseEvent<LevelObjectEventType, LevelObject>
    {
        public LevelObjectEvent(LevelObjectEventType subtype, LevelObject target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}

namespace Belmera.Game.LevelObject.Components
{
    using Belmera.Game.Level;

    public static class AdvancedHighlight
    {
        public static int ConcurrentGlows { get; set; }
    }

    /// <summary>Colours the renderers while the pointer is over this object and NeedsHighlight holds.</summary>
    public class Highlight : MonoBehaviour
    {
        private static readonly Color Glow = new Color(1f, 0.9f, 0.4f);
        private SpriteRenderer[] _lit = new SpriteRenderer[0];

        protected virtual SpriteRenderer[] GetRenderers() => GetComponentsInChildren<SpriteRenderer>();

        protected virtual bool NeedsHighlight(LevelObject targetLevelObject) => true;

        private void Start()
        {
            // Finds the renderers once at the start, so that what GetRenderers gathers is there before any hover.
            GetRenderers();
            EventManager.Instance.AddEventListener<LevelMouseEvent>(OnLevelMouseEvent);
        }

        private void OnDestroy() => EventManager.Instance?.RemoveEventListener<LevelMouseEvent>(OnLevelMouseEvent);

        private void OnLevelMouseEvent(LevelMouseEvent e)
        {
            if (e.Target != GetComponent<LevelObject>()) return;
            foreach (var r in _lit) r.color = Color.white;
            _lit = new SpriteRenderer[0];
            if (e.EventSubtype != LevelMouseEventType.MouseEnter) return;
            var renderers = GetRenderers();
            if (!NeedsHighlight((LevelObject)e.Target)) return;
            _lit = renderers;
            foreach (var r in _lit) r.color = Glow;
            Engine.Write("highlight: " + string.Join(", ", _lit.Select(r => r.gameObject.name)));
        }
    }
}

namespace Belmera.Game.TaskManagement
{
    using Belmera.Game.LevelObject.Components.Runner;
    using Belmera.Game.LevelObject.Components.Work;
    using Belmera.Game.Resources;
    using Level = Belmera.Game.Level.Level;
    using LevelObject = Belmera.Game.LevelObject.LevelObject;

    public class Task : ScriptableObject
    {
        public string TaskDescription { get; set; }
        public List<TaskCost> Costs { get; set; } = new List<TaskCost>();

        public bool IsTaskAvailable(LevelObject levelObject) => GetCurrentCosts(levelObject).All(c => c.IsAvailable());

        public IEnumerable<TaskCost> GetCurrentCosts(LevelObject levelObject) => Costs;
    }

    public class TaskCost
    {
        public Resource Resource { get; set; }
        public float ResourceCount { get; set; }

        public bool IsAvailable() => Level.Instance.GetResourceCount(Resource) >= ResourceCount;
    }

    public class TaskInQueue
    {
        internal float Elapsed;
        internal bool Begun;
        public Task Task { get; internal set; }
        public LevelObject Target { get; internal set; }
        public LevelObject Initiator { get; internal set; }
        public List<TaskCost> ResourceCosts { get; internal set; }
    }

    public enum TaskManagerEventType { ADDED_TO_QUEUE, CANCELLED, TaskDequeued, Started, Finished, Failed, Aborted }

    public class TaskInQueueEvent : BaseEvent<TaskManagerEventType, TaskInQueue>
    {
        public TaskInQueueEvent(TaskManagerEventType subtype, TaskInQueue target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }

    /// <summary>
    /// Queued tasks take their costs; after the heroes' walk the work runs for the object's WorkTime; then the
    /// heroes come back, the object moves to its next state and the rewards are delivered.
    /// </summary>
    public class TaskManager : SceneSingleton<TaskManager>
    {
        private readonly List<TaskInQueue> _queue = new List<TaskInQueue>();
        public float WalkTime { get; set; } = 1f;

        public void AddTask(LevelObject levelObject, Task task)
        {
            var queued = new TaskInQueue { Task = task, Target = levelObject, Initiator = levelObject, ResourceCosts = task.GetCurrentCosts(levelObject).ToList() };
            foreach (var cost in queued.ResourceCosts)
                Level.Instance.ChangeResource(cost.Resource, -cost.ResourceCount);
            var work = levelObject.GetComponent<WorkComponent>();
            if (work != null) work.CurrentTask = queued;
            _queue.Add(queued);
            Engine.Write("task queued: " + task.name + " at " + levelObject.name);
            Dispatch(TaskManagerEventType.ADDED_TO_QUEUE, queued);
        }

        public void CancelTask(TaskInQueue task)
        {
            if (!_queue.Remove(task)) return;
            foreach (var cost in task.ResourceCosts)
                Level.Instance.ChangeResource(cost.Resource, cost.ResourceCount);
            var work = task.Target.GetComponent<WorkComponent>();
            if (work != null) work.CurrentTask = null;
            Engine.Write("task cancelled: " + task.Task.name + " at " + task.Target.name);
            Dispatch(TaskManagerEventType.CANCELLED, task);
        }

        private void Update()
        {
            if (!Level.Instance.Started || Level.Instance.Paused) return;
            foreach (var task in _queue.ToList())
            {
                task.Elapsed += Time.deltaTime;
                var work = task.Target.GetComponent<WorkComponent>();
                if (!task.Begun)
                {
                    if (task.Elapsed < WalkTime) continue;
                    task.Begun = true;
                    task.Elapsed = 0;
                    Dispatch(TaskManagerEventType.TaskDequeued, task);
                    work?.SetProgress(true, 0);
                    Dispatch(TaskManagerEventType.Started, task);
                }
                var workTime = work?.WorkTime ?? 0;
                if (task.Elapsed < workTime)
                {
                    work.SetProgress(true, task.Elapsed / workTime);
                    continue;
                }
                Finish(task, work);
            }
        }

        private void Finish(TaskInQueue task, WorkComponent work)
        {
            _queue.Remove(task);
            if (work != null)
            {
                work.SetProgress(false, 1);
                work.CurrentTask = null;
            }
            Engine.Write("task done: " + task.Task.name + " at " + task.Target.name);
            Dispatch(TaskManagerEventType.Finished, task);
            foreach (var cost in task.ResourceCosts.Where(c => c.Resource is WorkerResource))
                Level.Instance.ChangeResource(cost.Resource, cost.ResourceCount);
            var next = task.Target.GetStateNameAfterTask(task.Task);
            var rewards = work?.GetResourcesForWorker(next)?.ToList();
            if (next != null) task.Target.SetState(next);
            if (rewards == null || rewards.Count == 0) return;
            foreach (var reward in rewards)
                Level.Instance.ChangeResource(reward.Resource, reward.Count);
            EventManager.Instance.DispatchEvent(new RunnerBackpackEvent(rewards, new RunnerComponent(task.Target)));
        }

        private static void Dispatch(TaskManagerEventType type, TaskInQueue task) =>
            EventManager.Instance.DispatchEvent(new TaskInQueueEvent(type, task));
    }
}

namespace Belmera.Game.LevelObject.Components.Runner
{
    using Belmera.Game.Resources;

    /// <summary>The heroes who carry a task's rewards home.</summary>
    public class RunnerComponent
    {
        public LevelObject LevelObject { get; }
        public RunnerComponent(LevelObject levelObject) { LevelObject = levelObject; }
    }

    public class RunnerBackpackEvent
    {
        public List<ResourceValue> Resources { get; }
        public RunnerComponent Target { get; }
        public RunnerBackpackEvent(List<ResourceValue> resources, RunnerComponent target) { Resources = resources; Target = target; }
    }
}

namespace Belmera.Game.LevelObject.Components.Work
{
    using Belmera.Game.NavGraph;
    using Belmera.Game.Resources;
    using Belmera.Game.TaskManagement;

    public class WorkComponent : MonoBehaviour
    {
        public List<NavGraphPoint> Waypoints = new List<NavGraphPoint>();
        /// <summary>What the heroes bring home when the object reaches a state.</summary>
        public Dictionary<string, List<ResourceValue>> WorkerRewards = new Dictionary<string, List<ResourceValue>>();
        public float WorkTime { get; set; } = 3f;
        public TaskInQueue CurrentTask { get; set; }
        public bool WorkStarted { get; private set; }
        public bool Active => WorkStarted;
        public float WorkProgress { get; private set; }
        public LevelObject LevelObject => GetComponent<LevelObject>();

        internal void SetProgress(bool started, float progress)
        {
            var starting = started && !WorkStarted;
            WorkStarted = started;
            WorkProgress = progress;
            EventManager.Instance.DispatchEvent(new WorkComponentEvent(starting ? WorkComponentEventType.WorkStarted : WorkComponentEventType.WorkProgress, this));
        }

        /// <summary>The waypoint nearest to the start point by a free path, or by any path when throughBlocked.</summary>
        public Tuple<NavGraphPoint, float> GetNearestFreeWaypointWithDistance(object affectedEdges, bool throughBlocked = false) =>
            Waypoints.Select(w => Tuple.Create(w, Belmera.Utils.Singleton.SceneSingleton<NavGraph>.Instance.Distance((NavGraphPoint)affectedEdges, w, throughBlocked)))
                .Where(t => !float.IsInfinity(t.Item2)).OrderBy(t => t.Item2).FirstOrDefault()
            ?? Tuple.Create<NavGraphPoint, float>(null, float.PositiveInfinity);

        public NavGraphPoint GetWorkpoint() => Waypoints.FirstOrDefault();

        public IEnumerable<ResourceValue> GetResourcesForWorker(string stateName) =>
            stateName != null && WorkerRewards.TryGetValue(stateName, out var rewards) ? rewards : null;
    }

    public enum WorkComponentEventType { WorkStarted, WorkProgress }

    public class WorkComponentEvent : BaseEvent<WorkComponentEventType, WorkComponent>
    {
        public WorkComponentEvent(WorkComponentEventType subtype, WorkComponent target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}

namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer
{
    /// <summary>Produces, one cycle after another, while its object is in the producing state.</summary>
    public class ObjectProducerComponent : MonoBehaviour
    {
        public string ProducingState;
        public float ProductionTime = 10f;
        public float Progress { get; private set; }
        public LevelObject LevelObject => GetComponent<LevelObject>();
        public bool Active => LevelObject.CurrentStateName == ProducingState;

        private void Update()
        {
            if (!Active) return;
            Progress += Time.deltaTime / ProductionTime;
            if (Progress < 1)
            {
                EventManager.Instance.DispatchEvent(new ObjectProducerEvent(ObjectProducerEventType.Progress, this));
                return;
            }
            Progress = 0;
            Engine.Write("produced: " + name);
            EventManager.Instance.DispatchEvent(new ObjectProducerEvent(ObjectProducerEventType.ComponentStateChanged, this));
        }
    }

    public enum ObjectProducerEventType { Progress, ComponentStateChanged }

    public class ObjectProducerEvent : BaseEvent<ObjectProducerEventType, ObjectProducerComponent>
    {
        public ObjectProducerEvent(ObjectProducerEventType subtype, ObjectProducerComponent target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}

namespace Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer
{
    using Belmera.Game.Resources;
    using Level = Belmera.Game.Level.Level;

    /// <summary>Gives its resources when its object enters the producing state.</summary>
    public class ResourceValueProducerComponent : MonoBehaviour
    {
        public string ProducingState;
        public List<ResourceValue> ResourceValues { get; set; } = new List<ResourceValue>();
        public LevelObject LevelObject => GetComponent<LevelObject>();

        private bool _producing;

        private void Update()
        {
            var producing = LevelObject.CurrentStateName == ProducingState;
            if (producing == _producing) return;
            _producing = producing;
            if (!producing) return;
            foreach (var value in ResourceValues)
                Level.Instance.ChangeResource(value.Resource, value.Count);
            EventManager.Instance.DispatchEvent(new ResourceValueProducerComponentEvent(ResourceValueProducerComponentEventType.ENTERED_PRODUCTION, this));
        }
    }

    public enum ResourceValueProducerComponentEventType { ENTERED_PRODUCTION }

    public class ResourceValueProducerComponentEvent : BaseEvent<ResourceValueProducerComponentEventType, ResourceValueProducerComponent>
    {
        public ResourceValueProducerComponentEvent(ResourceValueProducerComponentEventType subtype, ResourceValueProducerComponent target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}

namespace Belmera.Game.LevelObject.Components.Tooltip
{
    /// <summary>The tooltip key an object shows in each of its states.</summary>
    public class TooltipComponent : MonoBehaviour
    {
        public Dictionary<string, string> TextByState = new Dictionary<string, string>();

        public TooltipState GetCurrentState() =>
            TextByState.TryGetValue(GetComponent<LevelObject>().CurrentStateName ?? "", out var text) ? new TooltipState(text) : null;
    }

    public class TooltipState
    {
        public string TooltipText { get; }
        public TooltipState(string tooltipText) { TooltipText = tooltipText; }
    }
}

namespace Belmera.Game.LevelObject.Components.Tween
{
    public abstract class ScriptableTween : ScriptableObject
    {
        public abstract Sequence GetTweenSequenceFor(TweenComponent tweenComponent);
    }

    /// <summary>Plays its tween when the object starts.</summary>
    public class TweenComponent : MonoBehaviour
    {
        public ScriptableTween Tween;

        private void Start() => Tween.GetTweenSequenceFor(this).Play();
    }
}

namespace Belmera.Game.LevelObject.Components.UIElementsPositions
{
    public class UIElementPosition
    {
        public GameObject Prefab;
        public Vector3 ElementPosition { get; set; }
        public Vector3 ElementScale { get; set; } = Vector3.one;
    }

    /// <summary>Where, relative to the object, a UI element made from a prefab goes.</summary>
    public class UIElementsPositionsComponent : MonoBehaviour
    {
        public List<UIElementPosition> Positions = new List<UIElementPosition>();

        public UIElementPosition GetUIElementPositionFor(GameObject prefab) => Positions.FirstOrDefault(p => p.Prefab == prefab);
    }
}

namespace Belmera.Game.NavGraph
{
    using Belmera.Game.LevelObject;

    public class NavGraphPoint : MonoBehaviour
    {
        public Vector2 Center { get; set; }
        /// <summary>The point paths are searched from.</summary>
        public object AffectedEdges => this;
    }

    public class NavGraphEvent { }

    /// <summary>Points joined by edges; an edge is blocked while its blocker object is in its blocking state.</summary>
    public class NavGraph : SceneSingleton<NavGraph>
    {
        public class Edge
        {
            public NavGraphPoint A, B;
            public LevelObject Blocker;
            public string BlockingState;
            public bool Blocked => Blocker != null && Blocker.CurrentStateName == BlockingState;
        }

        public readonly List<Edge> Edges = new List<Edge>();

        protected override void Init() => EventManager.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventManager.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        }

        private void OnLevelObjectEvent(LevelObjectEvent e)
        {
            if (Edges.Any(edge => edge.Blocker == e.Target))
                EventManager.Instance.DispatchEvent(new NavGraphEvent());
        }

        /// <summary>Shortest path (Dijkstra): each point after the start, with whether the edge into it is blocked.</summary>
        private List<(NavGraphPoint point, bool blocked)> FindPath(NavGraphPoint from, NavGraphPoint to, bool throughBlocked)
        {
            var distance = new Dictionary<NavGraphPoint, float> { [from] = 0 };
            var previous = new Dictionary<NavGraphPoint, Edge>();
            var open = new HashSet<NavGraphPoint> { from };
            while (open.Count > 0)
            {
                var point = open.OrderBy(p => distance[p]).First();
                open.Remove(point);
                if (point == to) break;
                foreach (var edge in Edges.Where(e => (e.A == point || e.B == point) && (throughBlocked || !e.Blocked)))
                {
                    var other = edge.A == point ? edge.B : edge.A;
                    var d = distance[point] + Vector2.Distance(point.transform.position, other.transform.position);
                    if (distance.TryGetValue(other, out var known) && known <= d) continue;
                    distance[other] = d;
                    previous[other] = edge;
                    open.Add(other);
                }
            }
            if (!distance.ContainsKey(to)) return null;
            var path = new List<(NavGraphPoint, bool)>();
            for (var p = to; p != from; p = previous[p].A == p ? previous[p].B : previous[p].A)
                path.Insert(0, (p, previous[p].Blocked));
            return path;
        }

        public float Distance(NavGraphPoint from, NavGraphPoint to, bool throughBlocked)
        {
            var path = FindPath(from, to, throughBlocked);
            if (path == null) return float.PositiveInfinity;
            var sum = 0f;
            Vector2 at = from.transform.position;
            foreach (var (point, _) in path)
            {
                sum += Vector2.Distance(at, point.transform.position);
                at = point.transform.position;
            }
            return sum;
        }

        /// <summary>Fills the stack so that popping walks the path; a point with x = float.MaxValue comes before each blocked stretch.</summary>
        public void GetPath(object affectedEdges, NavGraphPoint target, Stack<Vector2> path, bool throughBlocked)
        {
            path.Clear();
            var points = FindPath((NavGraphPoint)affectedEdges, target, throughBlocked);
            if (points == null) return;
            for (int i = points.Count - 1; i >= 0; i--)
            {
                path.Push(points[i].point.transform.position);
                if (points[i].blocked && (i == 0 || !points[i - 1].blocked))
                    path.Push(new Vector2(float.MaxValue, 0));
            }
        }
    }
}
