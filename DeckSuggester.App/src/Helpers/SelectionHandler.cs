/*
 * Keeps a live view of the selected items in a list and turns selection messages into toolbar and
 * command updates. The constructor registers a TMessage handler that runs on the main thread. With
 * nothing selected, the handler raises SelectionCancelled. In single-select mode with several
 * items selected, it deselects all but the message's item. Otherwise it gathers button names from
 * SelectionStatusChanged subscribers, adds Cancel, shows those buttons and raises CommandsUpdated.
 * TrackingSuppressor pauses a view's tracking for a using block.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using System.Collections.Generic;
using MyToolkit.Collections;
using MyToolkit.Command;
using DeckSuggester.App.ViewModels;
using MyToolkit.Messaging;

namespace DeckSuggester.App.Helpers
{
    public class SelectionHandler<T, TMessage>
        where T : SelectableViewModelBase<T>
        where TMessage : CallbackMessage<T>
    {
        private readonly ToolbarItem clearSelectionButton;
        private readonly ToolbarButtonsHandler toolbarHandler;
        private readonly IList<T> itemsSource;


        public bool IsSingleSelectMode {get; private set;}
        public RelayCommand CancelSelectionCommand { get; }
        public ObservableCollectionView<T> SelectedItems { get; }
        public event EventHandler CommandsUpdated;
        public event EventHandler<SelectionStatusChangedEventArgs<TMessage>> SelectionStatusChanged;
        public event EventHandler SelectionCancelled;


        public SelectionHandler(ToolbarButtonsHandler toolbarButtonsHandler, IList<T> itemsSource, bool isSingleSelectMode  = false)
        {
            this.IsSingleSelectMode = isSingleSelectMode;
            this.toolbarHandler = toolbarButtonsHandler;
            this.itemsSource = itemsSource;

            this.CancelSelectionCommand = new RelayCommand(this.ExecuteCancelSelection);
            // Filtering on IsSelected with item-change tracking re-filters whenever a flag flips,
            // so this view always mirrors the current selection.
            this.SelectedItems = new ObservableCollectionView<T>(itemsSource)
            {
                Filter = model => model.IsSelected,
                TrackItemChanges = true,
                IsTracking = true
            };

            Messenger.Default.Register<TMessage>(m => Device.BeginInvokeOnMainThread(() =>
            {
                    // An empty selection is treated as a cancel.
                    if (!this.SelectedItems.Any())
                    {
                        this.ExecuteCancelSelection();
                    }
                    else
                    {
                        if (this.IsSingleSelectMode && this.SelectedItems.Count > 1)
                        {
                                // Items are matched by Id against the message as ISelectable, so
                                // if items 3 and 5 are selected and the message is for 5, item 3
                                // is deselected. The toolbar is not updated on that pass.
                                foreach (var x in this.SelectedItems.Where(x => x.Id != (m as ISelectable)?.Id).ToList())
                                {
                                    x.IsSelected = false;
                                }
                        }
                        else
                        {
                            var e = new SelectionStatusChangedEventArgs<TMessage>(m);
                            this.SelectionStatusChanged?.Invoke(this, e);
                            // Cancel is appended after subscribers fill the list, so it is shown
                            // whenever a selection exists.
                            e.ButtonsNamesToShow.Add(this.clearSelectionButton.Text);

                            this.toolbarHandler?.ShowButtons(e.ButtonsNamesToShow);
                            this.UpdateCommands();
                        }
                    }
            }));

            // Assigned after the handler is registered; its Text is read only when a message is
            // processed.
            this.clearSelectionButton = new ToolbarItem
            {
                Text = "Cancel",
                Command = this.CancelSelectionCommand,
                Icon = "close.png",
                Priority = int.MaxValue
            };

            this.toolbarHandler?.AddButton(this.clearSelectionButton);
        }

        public void ClearSelection()
        {
            // Runs the same command as the Cancel button. That path only raises SelectionCancelled
            // and leaves the IsSelected flags to subscribers.
            this.CancelSelectionCommand.TryExecute();
        }

        private void ExecuteCancelSelection()
        {
            this.SelectionCancelled?.Invoke(this, EventArgs.Empty);            
        }

        private void UpdateCommands()
        {
            this.CommandsUpdated?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed class SelectionStatusChangedEventArgs<TMessage> : EventArgs
    {
        public TMessage Message { get; private set; }
        public List<string> ButtonsNamesToShow { get; } = new List<string>();

        public SelectionStatusChangedEventArgs(TMessage message)
        {
            this.Message = message;
        }
    }

    /// <summary>
    /// Temporary supresses tracking on a view and restores tracking when disposed
    /// </summary>
    public sealed class TrackingSuppressor : IDisposable
    {
        private readonly IObservableCollectionView view;
        /// <summary>
        /// Restores the earlier state rather than true, so nested suppressors keep the outer
        /// setting.
        /// </summary>
        private readonly bool oldValue;

        public TrackingSuppressor(IObservableCollectionView view)
        {
            this.view = view;
            this.oldValue = view.IsTracking;
            view.IsTracking = false;
        }

        public static TrackingSuppressor SuppressTrackingFor(IObservableCollectionView view)
        {
            return new TrackingSuppressor(view);
        }

        public void Dispose()
        {
            this.view.IsTracking = this.oldValue;
        }
    }
}
