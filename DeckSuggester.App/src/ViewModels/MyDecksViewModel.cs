/*
 * Shows and manages the user's favourite decks. The list is rebuilt from DecksRepository at
 * construction and after each save or delete. A DeckSavedAsFavoriteMessage marks a deck as
 * favourite, while delete clears the flag after confirmation and broadcasts DecksDeletedMessage.
 * Edit sends the deck's cards out as a DeckLoadedMessage, and open shares them. The selection
 * handler is created only in Initialize. Handlers that clear selection therefore need Initialize
 * to have run.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DeckSuggester.App.Helpers;
using DeckSuggester.App.Infrastructure;
using DeckSuggester.App.Services;
using DeckSuggester.Model;
using Xamarin.Forms;
using MyToolkit.Command;
using MyToolkit.Messaging;
using MyToolkit.Model;

namespace DeckSuggester.App.ViewModels
{
    public class MyDecksViewModel : ObservableObject
	{
		private SelectionHandler<DeckViewModel, DeckSelectionChangedMessage> selectionHandler;
		public ObservableCollection<DeckViewModel> Decks { get; private set; }

		public bool IsDecksEmpty => Decks.Count == 0;

		/// <summary>
		/// These commands are static and are reassigned by every constructor call, so they route to
		/// the most recently constructed instance.
		/// </summary>
		public static RelayCommand<DeckViewModel> EditDeckCommand { get; private set; }
		public static RelayCommand<DeckViewModel> OpenDeckCommand { get; private set; }
		public static RelayCommand<DeckViewModel> DeleteDeckCommand { get; private set; }

		public MyDecksViewModel()
		{

			Decks = new ObservableCollection<DeckViewModel>();
			EditDeckCommand = new RelayCommand<DeckViewModel>(ExecuteEditDeck);
			OpenDeckCommand = new RelayCommand<DeckViewModel>(ExecuteOpenDeck);
			DeleteDeckCommand = new RelayCommand<DeckViewModel>(ExecuteDeleteDeck);

			LoadMyDecks();

			Messenger.Default.Register<DeckSavedAsFavoriteMessage>(OnDeckSavedAsFavoriteMessage);
		}

		public void Initialize()
		{
			selectionHandler = new SelectionHandler<DeckViewModel, DeckSelectionChangedMessage>(null, Decks, true);
			selectionHandler.CommandsUpdated += (sender, args) => UpdateUI();
			selectionHandler.SelectionStatusChanged += OnSelectionStatusChanged;
			selectionHandler.SelectionCancelled += OnSelectionCancelled;
			UpdateUI();
		}

		private void OnSelectionCancelled(object sender, EventArgs e)
		{
			Decks.ForEach(c => c.ResetSelection());
			UpdateUI();
		}

		/// <summary>
		/// All work is marshalled to the main thread because it touches the bound Decks collection.
		/// The deck is found or created from the message's card ids and flagged favourite. It is
		/// then persisted and the list reloaded before the sender's success callback runs.
		/// </summary>
		private void OnDeckSavedAsFavoriteMessage(DeckSavedAsFavoriteMessage msg)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				var deckInfo = DecksRepository.Instance.GetOrCreate(msg.Cards.Select(c => c.Card.Id));
				deckInfo.IsFavorite = true;
				DecksRepository.Instance.CreateOrUpdate(deckInfo);
				LoadMyDecks();
				UpdateUI();
				selectionHandler.ClearSelection();

				msg.CallSuccessCallback();

				AnalyticsService.Current.TrackEvent("Favorite", "Added", deckInfo.Id, 1);
				AnalyticsService.Current.TrackEvent("UserRatedDeck", "Good", deckInfo.Id, 1);

			});
		}

		private void OnSelectionStatusChanged(object sender, SelectionStatusChangedEventArgs<DeckSelectionChangedMessage> args)
		{
			RaisePropertyChanged(() => Decks);
		}

		/// <summary>
		/// Clears and fully rebuilds the list from the repository's favourites. The final
		/// IsDecksEmpty notification also covers the case where there are no favourites.
		/// </summary>
		private void LoadMyDecks()
		{
			Decks.Clear();

			foreach (var deckInfo in DecksRepository.Instance.GetFavoriteDecks())
			{
				Decks.Add(DeckViewModel.From(deckInfo));
				RaisePropertyChanged(()=>IsDecksEmpty);
			}
			RaisePropertyChanged(() => IsDecksEmpty);
		}

		/// <summary>
		/// Nothing is removed from the repository. The stored deck only loses its favourite flag
		/// and is saved again, which drops it from GetFavoriteDecks. The finally block clears
		/// selection even when the user cancels or an exception escapes.
		/// </summary>
		private async void ExecuteDeleteDeck(DeckViewModel deckToDelete)
		{
			try
			{
				if (await Application.Current.MainPage.DisplayAlert("Confirmation", "Really delete the selected deck?", "Delete", "Cancel"))
				{

					// The id is taken from the deck's card ids so other listeners can match the
					// deleted deck.
					var deckInfoId = DeckInfoEx.ToDeckInfoId(deckToDelete.Cards.Select(c => c.Card.Id).ToList());
					var deckInfo = DecksRepository.Instance.GetOrCreate(deckToDelete.Cards.Select(c => c.Card.Id));
					if (deckInfo.IsFavorite)
					{
						deckInfo.IsFavorite = false;
					}

					DecksRepository.Instance.CreateOrUpdate(deckInfo);
					AnalyticsService.Current.TrackEvent("Favorite", "Removed", deckInfo.Id, 0);

					LoadMyDecks();
					selectionHandler.ClearSelection();

					await Messenger.Default.SendAsync(new DecksDeletedMessage(new[] { deckInfoId }));
					UpdateUI();
				}
			}
			finally
			{
				selectionHandler.ClearSelection();
			}
		}

		private async void ExecuteOpenDeck(DeckViewModel deckToOpen)
		{
		    await ShareDeckService.Share(deckToOpen.Cards);
        }


		/// <summary>
		/// SendAsync is not awaited, so selection is cleared without waiting for receivers of
		/// DeckLoadedMessage.
		/// </summary>
		private void ExecuteEditDeck(DeckViewModel deckToEdit)
		{
			try
			{
				Messenger.Default.SendAsync(new DeckLoadedMessage(deckToEdit.Cards.Select(c => c.Card)));
			}
			finally
			{
				selectionHandler.ClearSelection();
			}
		}

		/// <summary>
		/// Raises change notifications for every property, including IsDecksEmpty and Decks.
		/// </summary>
		private void UpdateUI() => RaiseAllPropertiesChanged();
	}
}
