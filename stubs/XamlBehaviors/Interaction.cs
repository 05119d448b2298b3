// Stand-in for the XAML behaviors library: Interaction.Triggers with EventTrigger and InvokeCommandAction,
// which run a command (with the event's arguments, if asked) when an event of the element fires.
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Holds the triggers of an element. The collection is stored on the element, so bindings in
    /// the triggers and actions resolve against the element's data context and names.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty ShadowTriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(ShadowTriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                ((INotifyCollectionChanged)triggers).CollectionChanged += (s, e) =>
                {
                    if (e.NewItems != null)
                    {
                        foreach (EventTrigger trigger in e.NewItems)
                        {
                            trigger.Attach(obj);
                        }
                    }
                };
                obj.SetValue(ShadowTriggersProperty, triggers);
            }

            return triggers;
        }
    }

    public sealed class TriggerCollection : FreezableCollection<EventTrigger>
    {
        protected override Freezable CreateInstanceCore() => new TriggerCollection();
    }

    public sealed class ActionCollection : FreezableCollection<InvokeCommandAction>
    {
        protected override Freezable CreateInstanceCore() => new ActionCollection();
    }

    /// <summary>
    /// Runs its actions each time the event named EventName fires on the element.
    /// </summary>
    [ContentProperty(nameof(Actions))]
    public class EventTrigger : Freezable
    {
        private static readonly DependencyProperty ActionsProperty =
            DependencyProperty.Register("ShadowActions", typeof(ActionCollection), typeof(EventTrigger), new PropertyMetadata(null));

        public string EventName { get; set; }

        public ActionCollection Actions
        {
            get
            {
                var actions = (ActionCollection)GetValue(ActionsProperty);
                if (actions == null)
                {
                    actions = new ActionCollection();
                    SetValue(ActionsProperty, actions);
                }

                return actions;
            }
        }

        internal void Attach(DependencyObject element)
        {
            EventInfo eventInfo = element.GetType().GetEvent(EventName);
            if (eventInfo == null)
            {
                throw new ArgumentException($"'{element.GetType().Name}' has no event '{EventName}'.");
            }

            MethodInfo handler = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            eventInfo.AddEventHandler(element, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, handler));
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (InvokeCommandAction action in Actions)
            {
                action.Invoke(e);
            }
        }

        protected override Freezable CreateInstanceCore() => new EventTrigger();
    }

    /// <summary>
    /// Executes Command with CommandParameter, if the command can execute.
    /// </summary>
    public class InvokeCommandAction : Freezable
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// When true, the event's arguments are the command's parameter instead of CommandParameter.
        /// </summary>
        public bool PassEventArgsToCommand { get; set; }

        internal void Invoke(EventArgs e)
        {
            object parameter = PassEventArgsToCommand ? e : CommandParameter;
            if (Command != null && Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }

        protected override Freezable CreateInstanceCore() => new InvokeCommandAction();
    }
}
