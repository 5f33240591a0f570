/*
 * Hosts the Xamarin.Forms app on Android and accepts text shared to it. The first launch and every
 * later share go through one handler, which stores non-blank shared text as the startup deck id
 * and then broadcasts it as a message.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using DeckSuggester.App.Infrastructure;
using MyToolkit.Messaging;
using Xamarin.Forms;
using DeckSuggester.App.Interfaces;
using FFImageLoading.Forms.Droid;

namespace DeckSuggester.App.Droid
{
	/// <summary>
	/// SingleTask sends later shares to the running instance through OnNewIntent, and the listed
	/// config changes keep rotation from recreating the activity.
	/// </summary>
	[Activity (Icon = "@drawable/icon", ConfigurationChanges=ConfigChanges.Orientation | ConfigChanges.ScreenSize, LaunchMode = LaunchMode.SingleTask)]
	[IntentFilter(new[] {"android.intent.action.SEND"}, Categories = new[] {"android.intent.category.DEFAULT"},
		DataMimeType = "text/*")]
	public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsApplicationActivity
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
		    CachedImageRenderer.Init();
			Xamarin.Forms.Forms.Init (this, bundle);
			LoadApplication (new MyApp ());
		    // This runs after LoadApplication, so MyApp already exists when the deck id is set.
		    HandleIntentData(Intent);
		}

	    protected override void OnNewIntent(Android.Content.Intent intent)
	    {
	        base.OnNewIntent(intent);

	        HandleIntentData(intent);
	    }

	    private void HandleIntentData(Android.Content.Intent intentToProcess)
		{
			if (intentToProcess != null)
			{
				// Missing extras or missing text yield null, which the blank check below ignores.
				var text = intentToProcess.Extras?.GetString(Android.Content.Intent.ExtraText);

				if (!string.IsNullOrWhiteSpace(text))
				{
                    DependencyService.Get<IStartupOptions>().DeckId = text;
					Messenger.Default.SendAsync(new ProcessExternalDeckMessage(text));
				}
			}
		}
	}
}
