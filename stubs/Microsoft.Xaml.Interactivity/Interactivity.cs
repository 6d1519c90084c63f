// Stand-in for Microsoft.Xaml.Behaviors.WinUI.Managed, which NuGet does not serve here: the attached
// behaviour collection, Behavior, Trigger and EventTriggerBehavior that PrideNo's XAML type info names.
using System.Reflection;
using Microsoft.UI.Xaml;

namespace Microsoft.Xaml.Interactivity
{
    /// <summary>An action a trigger runs.</summary>
    public interface IAction
    {
        object Execute(object sender, object parameter);
    }

    /// <summary>A behaviour attached to one object.</summary>
    public abstract class Behavior : DependencyObject
    {
        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public sealed class ActionCollection : DependencyObjectCollection
    {
    }

    /// <summary>A behaviour that runs its actions when it fires.</summary>
    public abstract class Trigger : Behavior
    {
        public ActionCollection Actions { get; } = new();

        protected void ExecuteActions(object sender, object parameter)
        {
            foreach (var action in Actions)
            {
                (action as IAction)?.Execute(sender, parameter);
            }
        }
    }

    /// <summary>The behaviours of one object; each is attached when the collection is set on it.</summary>
    public sealed class BehaviorCollection : DependencyObjectCollection
    {
        internal void AttachAll(DependencyObject owner)
        {
            foreach (var behavior in this)
            {
                (behavior as Behavior)?.Attach(owner);
            }
        }
    }

    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "Behaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        public static void SetBehaviors(DependencyObject obj, BehaviorCollection value)
        {
            obj.SetValue(BehaviorsProperty, value);
            value?.AttachAll(obj);
        }
    }
}

namespace Microsoft.Xaml.Interactions.Core
{
    using Microsoft.Xaml.Interactivity;

    /// <summary>Runs its actions when the named event of its source (or the object it is attached to) is raised.</summary>
    public sealed class EventTriggerBehavior : Trigger
    {
        private Delegate _handler;
        private object _hooked;
        private EventInfo _event;

        public string EventName { get; set; } = "Loaded";

        public object SourceObject { get; set; }

        protected override void OnAttached()
        {
            _hooked = SourceObject ?? AssociatedObject;
            _event = _hooked?.GetType().GetEvent(EventName);
            if (_event == null)
            {
                return;
            }
            var invoke = GetType().GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, invoke, false);
            if (_handler != null)
            {
                _event.AddEventHandler(_hooked, _handler);
            }
        }

        protected override void OnDetaching()
        {
            if (_handler != null)
            {
                _event.RemoveEventHandler(_hooked, _handler);
                _handler = null;
            }
        }

        private void OnEvent(object sender, object args) => ExecuteActions(sender, args);
    }
}
