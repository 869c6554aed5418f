// Stand-in for System.Windows.Interactivity (Blend SDK): behaviours, triggers and actions that attach to WPF elements.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }
        void Attach(DependencyObject dependencyObject);
        void Detach();
    }

    /// <summary>Attaches to one object of the associated type at a time.</summary>
    public abstract class AttachedObjectBase : Animatable, IAttachedObject
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal AttachedObjectBase(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        protected DependencyObject AssociatedObject
        {
            get
            {
                ReadPreamble();
                return associatedObject;
            }
        }

        DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObject)
                return;
            if (AssociatedObject != null)
                throw new InvalidOperationException("Already attached to another object.");
            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException($"{GetType().Name} attaches only to {associatedType.Name}.");
            WritePreamble();
            associatedObject = dependencyObject;
            WritePostscript();
            OnAttachedCore();
        }

        public void Detach()
        {
            if (AssociatedObject == null)
                return;
            OnDetachingCore();
            WritePreamble();
            associatedObject = null;
            WritePostscript();
        }

        internal virtual void OnAttachedCore() => OnAttached();

        internal virtual void OnDetachingCore() => OnDetaching();

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior : AttachedObjectBase
    {
        internal Behavior(Type associatedType) : base(associatedType)
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    public abstract class TriggerAction : AttachedObjectBase
    {
        internal TriggerAction(Type associatedType) : base(associatedType)
        {
        }

        internal void CallInvoke(object parameter)
        {
            if (AssociatedObject != null)
                Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction() : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>Holds actions, attaches them with itself and runs them when it fires.</summary>
    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachedObjectBase
    {
        internal TriggerBase(Type associatedType) : base(associatedType)
        {
            Actions = new TriggerActionCollection();
        }

        public TriggerActionCollection Actions { get; }

        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions)
                action.CallInvoke(parameter);
        }

        internal override void OnAttachedCore()
        {
            Actions.Attach(AssociatedObject);
            base.OnAttachedCore();
        }

        internal override void OnDetachingCore()
        {
            base.OnDetachingCore();
            Actions.Detach();
        }
    }

    /// <summary>Fires when the named event of its source (SourceObject, else the associated object) is raised.</summary>
    public class EventTrigger : TriggerBase
    {
        public static readonly DependencyProperty EventNameProperty = DependencyProperty.Register("EventName", typeof(string), typeof(EventTrigger),
            new FrameworkPropertyMetadata("Loaded", (d, e) => ((EventTrigger)d).Rehook()));

        public static readonly DependencyProperty SourceObjectProperty = DependencyProperty.Register("SourceObject", typeof(object), typeof(EventTrigger),
            new FrameworkPropertyMetadata((d, e) => ((EventTrigger)d).Rehook()));

        private object hookedSource;
        private EventInfo hookedEvent;
        private Delegate handler;

        public EventTrigger() : base(typeof(DependencyObject))
        {
        }

        public EventTrigger(string eventName) : this()
        {
            EventName = eventName;
        }

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public object SourceObject
        {
            get { return GetValue(SourceObjectProperty); }
            set { SetValue(SourceObjectProperty, value); }
        }

        protected virtual string GetEventName() => EventName;

        protected virtual void OnEvent(EventArgs eventArgs) => InvokeActions(eventArgs);

        internal override void OnAttachedCore()
        {
            base.OnAttachedCore();
            Rehook();
        }

        internal override void OnDetachingCore()
        {
            Unhook();
            base.OnDetachingCore();
        }

        private void Rehook()
        {
            Unhook();
            object source = SourceObject ?? AssociatedObject;
            string eventName = GetEventName();
            if (source == null || string.IsNullOrEmpty(eventName))
                return;
            EventInfo info = source.GetType().GetEvent(eventName);
            if (info == null)
                throw new ArgumentException($"{source.GetType().Name} has no event {eventName}.");
            MethodInfo method = typeof(EventTrigger).GetMethod(nameof(OnSourceEvent), BindingFlags.Instance | BindingFlags.NonPublic);
            handler = Delegate.CreateDelegate(info.EventHandlerType, this, method);
            info.AddEventHandler(source, handler);
            hookedSource = source;
            hookedEvent = info;
        }

        private void Unhook()
        {
            if (hookedSource != null)
                hookedEvent.RemoveEventHandler(hookedSource, handler);
            hookedSource = null;
            hookedEvent = null;
            handler = null;
        }

        private void OnSourceEvent(object sender, EventArgs e) => OnEvent(e);
    }

    /// <summary>Attaches each item to the collection's associated object while both are attached.</summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject where T : DependencyObject, IAttachedObject
    {
        private readonly List<T> attached = new List<T>();

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (s, e) => Sync();
        }

        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObject)
                return;
            if (AssociatedObject != null)
                throw new InvalidOperationException("Already attached to another object.");
            AssociatedObject = dependencyObject;
            Sync();
        }

        public void Detach()
        {
            AssociatedObject = null;
            Sync();
        }

        private void Sync()
        {
            foreach (T item in attached.ToArray())
            {
                if (AssociatedObject == null || !Contains(item))
                {
                    item.Detach();
                    attached.Remove(item);
                }
            }
            if (AssociatedObject == null)
                return;
            foreach (T item in this)
            {
                if (!attached.Contains(item))
                {
                    item.Attach(AssociatedObject);
                    attached.Add(item);
                }
            }
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        protected override Freezable CreateInstanceCore() => new TriggerCollection();
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
    }

    /// <summary>The attached Behaviors and Triggers of an element; each collection attaches to its element.</summary>
    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction),
            new FrameworkPropertyMetadata(OnCollectionChanged));

        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction),
            new FrameworkPropertyMetadata(OnCollectionChanged));

        public static TriggerCollection GetTriggers(DependencyObject obj) => GetOrCreate<TriggerCollection>(obj, TriggersProperty);

        public static BehaviorCollection GetBehaviors(DependencyObject obj) => GetOrCreate<BehaviorCollection>(obj, BehaviorsProperty);

        private static TCollection GetOrCreate<TCollection>(DependencyObject obj, DependencyProperty property) where TCollection : DependencyObject, new()
        {
            var collection = (TCollection)obj.GetValue(property);
            if (collection == null)
            {
                collection = new TCollection();
                obj.SetValue(property, collection);
            }
            return collection;
        }

        private static void OnCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as IAttachedObject)?.Detach();
            (e.NewValue as IAttachedObject)?.Attach(d);
        }
    }
}
