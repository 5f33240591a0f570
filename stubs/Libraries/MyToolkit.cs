// Stand-in for the MyToolkit library (messaging, commands, observable objects, collection views):
// only the members that the app calls, written from those callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MyToolkit.Messaging
{
    public enum MessageResult
    {
        Ok,
        Cancel
    }

    public class CallbackMessageResult<T>
    {
        public MessageResult Result { get; set; }
    }

    /// <summary>A message whose receiver may report back with CallSuccessCallback.</summary>
    public class CallbackMessage
    {
        internal Action SuccessCallback;

        public void CallSuccessCallback()
        {
            SuccessCallback?.Invoke();
        }
    }

    public class CallbackMessage<T> : CallbackMessage
    {
    }

    public class Messenger
    {
        public static Messenger Default { get; } = new Messenger();

        private readonly List<KeyValuePair<Type, Action<object>>> receivers = new List<KeyValuePair<Type, Action<object>>>();

        public void Register<T>(Action<T> action)
        {
            lock (receivers)
            {
                receivers.Add(new KeyValuePair<Type, Action<object>>(typeof(T), m => action((T)m)));
            }
        }

        /// <summary>Delivers the message to every receiver of its type; completes once delivered.</summary>
        public Task SendAsync(CallbackMessage message)
        {
            Deliver(message);
            return Task.CompletedTask;
        }

        /// <summary>Delivers the message and completes when a receiver calls back; Cancel when none receives it.</summary>
        public Task<CallbackMessageResult<T>> SendAsync<T>(CallbackMessage<T> message)
        {
            var completion = new TaskCompletionSource<CallbackMessageResult<T>>();
            message.SuccessCallback = () => completion.TrySetResult(new CallbackMessageResult<T> { Result = MessageResult.Ok });
            if (Deliver(message) == 0)
            {
                completion.TrySetResult(new CallbackMessageResult<T> { Result = MessageResult.Cancel });
            }

            return completion.Task;
        }

        private int Deliver(object message)
        {
            List<Action<object>> actions;
            lock (receivers)
            {
                actions = receivers.Where(r => r.Key.IsInstanceOfType(message)).Select(r => r.Value).ToList();
            }

            actions.ForEach(action => action(message));
            return actions.Count;
        }
    }
}

namespace MyToolkit.Command
{
    public class RelayCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute => canExecute == null || canExecute();

        bool ICommand.CanExecute(object parameter) => CanExecute;

        public void Execute(object parameter) => execute();

        public bool TryExecute()
        {
            if (!CanExecute)
            {
                return false;
            }

            execute();
            return true;
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => canExecute == null || canExecute(Cast(parameter));

        public void Execute(object parameter) => execute(Cast(parameter));

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        private static T Cast(object parameter) => parameter is T value ? value : default(T);
    }
}

namespace MyToolkit.Model
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return false;
            }

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        /// <summary>An empty property name tells bindings that every property changed.</summary>
        public void RaiseAllPropertiesChanged()
        {
            RaisePropertyChanged(string.Empty);
        }
    }
}

namespace MyToolkit.Collections
{
    public interface IObservableCollectionView
    {
        bool IsTracking { get; set; }
    }

    /// <summary>
    /// A filtered, ordered and limited view over a source list. While IsTracking is false it stays
    /// as it is; while tracking it follows the source and, with TrackItemChanges, its items.
    /// </summary>
    public class ObservableCollectionView<T> : ObservableCollection<T>, IObservableCollectionView
    {
        private readonly IList<T> source;
        private readonly List<INotifyPropertyChanged> trackedItems = new List<INotifyPropertyChanged>();
        private bool isTracking;
        private bool trackItemChanges;

        public ObservableCollectionView(IList<T> source)
        {
            this.source = source;
            if (source is INotifyCollectionChanged notifying)
            {
                notifying.CollectionChanged += (sender, args) => OnSourceChanged();
            }
        }

        public Func<T, bool> Filter { get; set; }

        public Func<T, object> Order { get; set; }

        /// <summary>The most items the view shows; 0 means no limit.</summary>
        public int Limit { get; set; }

        public bool TrackItemChanges
        {
            get { return trackItemChanges; }
            set
            {
                trackItemChanges = value;
                UpdateItemTracking();
            }
        }

        public bool IsTracking
        {
            get { return isTracking; }
            set
            {
                isTracking = value;
                UpdateItemTracking();
                if (value)
                {
                    Refresh();
                }
            }
        }

        public void Refresh()
        {
            IEnumerable<T> items = source.ToList();
            if (Filter != null)
            {
                items = items.Where(Filter);
            }

            if (Order != null)
            {
                items = items.OrderBy(Order);
            }

            if (Limit > 0)
            {
                items = items.Take(Limit);
            }

            var list = items.ToList();
            if (list.SequenceEqual(Items))
            {
                return;
            }

            Items.Clear();
            list.ForEach(Items.Add);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnSourceChanged()
        {
            UpdateItemTracking();
            if (isTracking)
            {
                Refresh();
            }
        }

        private void OnItemChanged(object sender, PropertyChangedEventArgs args)
        {
            if (isTracking)
            {
                Refresh();
            }
        }

        private void UpdateItemTracking()
        {
            trackedItems.ForEach(item => item.PropertyChanged -= OnItemChanged);
            trackedItems.Clear();
            if (isTracking && trackItemChanges)
            {
                trackedItems.AddRange(source.OfType<INotifyPropertyChanged>());
                trackedItems.ForEach(item => item.PropertyChanged += OnItemChanged);
            }
        }
    }
}
