/*
 * Base for list items that can be tapped to toggle selection. Each instance gets a unique Guid and
 * a tap command. A tap runs the subclass hook and then flips IsSelected, and the setter broadcasts
 * the subclass's message through the default Messenger. ResetSelection clears the flag without
 * broadcasting. Subclasses decide whether a tap is allowed and which message is sent.
 */
using System;
using DeckSuggester.App.Helpers;
using MyToolkit.Command;
using MyToolkit.Messaging;
using MyToolkit.Model;

namespace DeckSuggester.App.ViewModels
{
    public abstract class SelectableViewModelBase<T> : ObservableObject, ISelectable
    {
        public RelayCommand<T> ItemTapped { get; }

        public bool IsSelected
        {
            get { return isSelected; }
            // The message is sent on every assignment, even one that leaves the value unchanged,
            // and SendAsync is not awaited.
            set
            {
                Set(ref isSelected, value);
                Messenger.Default.SendAsync(PrepareMessage());
            }
        }

        protected SelectableViewModelBase()
        {
            Id = Guid.NewGuid();
            ItemTapped = new RelayCommand<T>(ExecuteItemTapped, CanExecuteItemTapped);
        }
             
        public Guid Id { get; }

        private bool isSelected;

        /// <summary>
        /// Writes the field directly instead of using the setter, so no selection message is
        /// broadcast, and raises only the property change.
        /// </summary>
        public void ResetSelection()
        {
            isSelected = false;
            RaisePropertyChanged(() => IsSelected);
            ResetSelectionCore();
        }

        protected virtual void ResetSelectionCore()
        {
        }

        /// <summary>
        /// The hook runs before the toggle, so it still sees the selection state from before the
        /// tap.
        /// </summary>
        private void ExecuteItemTapped(T viewModel)
        {
            ExecuteItemTappedCore(viewModel);
            IsSelected = !IsSelected;
        }

        protected virtual void ExecuteItemTappedCore(T viewModel)
        {            
        }

        protected abstract CallbackMessage<T> PrepareMessage();        

        private bool CanExecuteItemTapped(T viewModel)
        {
            return CanExecuteItemTappedCore(viewModel);
        }

        protected virtual bool CanExecuteItemTappedCore(T viewModel)
        {
            return true;
        }

        /// <summary>
        /// Subclasses with extra commands override this and call base so ItemTapped is still
        /// refreshed.
        /// </summary>
        public virtual void UpdateCommands()
        {
            ItemTapped.RaiseCanExecuteChanged();
        }
    }
}
