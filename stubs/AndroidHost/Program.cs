// Example host that plays Android's part and no more: it launches MainActivity (with a SEND intent
// for --share TEXT), runs the lifecycle and the main thread, lays the page out at the device's
// screen size and prints the screen as text, each visible element with a number. It reads
// "tap N", "answer TEXT", "share TEXT", "offline", "online", "scroll Y" and "quit" from standard
// input and prints the screen again after each (an empty line only prints it).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using DeckSuggester.App.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    public static class Program
    {
        static readonly List<Element> numbered = new List<Element>();
        static Rectangle screen;

        public static void Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            screen = new Rectangle(0, 0, AndroidDevice.ScreenWidth, AndroidDevice.ScreenHeight);
            var share = Array.IndexOf(args, "--share");
            // Without --share and its text, the activity starts with a bare MAIN intent, without
            // the launcher category Android adds when the app is started from a launcher.
            var intent = share >= 0 && share + 1 < args.Length ? SendIntent(args[share + 1]) : new Intent(Intent.ActionMain);
            var activity = new MainActivity();

            AndroidDevice.Post(() => activity.Launch(intent));
            PrintLater();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var command = line.Trim();
                    AndroidDevice.Post(() => Handle(activity, command));
                }

                AndroidDevice.Post(() => Handle(activity, "quit"));
            }) { IsBackground = true }.Start();

            try
            {
                AndroidDevice.RunMainLoop();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"device: the app stopped: {ex}");
                Environment.Exit(1);
            }
        }

        static Intent SendIntent(string text) => new Intent(Intent.ActionSend).SetType("text/plain").PutExtra(Intent.ExtraText, text);

        static void Handle(MainActivity activity, string command)
        {
            var verb = command.Split(' ')[0];
            var argument = command.Length > verb.Length ? command.Substring(verb.Length + 1) : string.Empty;
            switch (verb)
            {
                case "tap":
                    Tap(int.TryParse(argument, out var n) ? n : 0);
                    break;
                case "answer":
                    var dialog = AndroidDevice.Dialog;
                    AndroidDevice.Dialog = null;
                    if (dialog == null)
                        AndroidDevice.Show("no dialog to answer");
                    else
                        dialog.Answer(argument);
                    break;
                case "share":
                    activity.DeliverNewIntent(SendIntent(argument));
                    break;
                case "offline":
                case "online":
                    Plugin.Connectivity.CrossConnectivity.Current.IsConnected = verb == "online";
                    break;
                case "scroll":
                    // Sets the first ScrollView on the current page straight to Y as one scroll
                    // event, rather than by a gesture as on a device.
                    var scrollView = Find<ScrollView>(Application.Current.MainPage);
                    ((IScrollViewController)scrollView)?.SetScrolledPosition(0, double.TryParse(argument, out var y) ? y : 0);
                    break;
                case "quit":
                    activity.Stop();
                    AndroidDevice.StopMainLoop();
                    return;
                case "":
                    break;
                default:
                    AndroidDevice.Show($"unknown command {command}");
                    break;
            }

            PrintLater();
        }

        /// <summary>Prints once the main thread has handled what the command set going.</summary>
        static void PrintLater()
        {
            Task.Delay(300).ContinueWith(task => AndroidDevice.Post(PrintScreen));
        }

        static void Tap(int number)
        {
            var element = number > 0 && number <= numbered.Count ? numbered[number - 1] : null;
            switch (element)
            {
                case null:
                    AndroidDevice.Show($"nothing numbered {number}");
                    return;
                case Page page when page.Parent is TabbedPage tabs:
                    tabs.CurrentPage = page;
                    return;
                case Button button:
                    // A disabled button ignores taps on Android; here the device also prints that
                    // it is not enabled.
                    if (IsEnabled(button))
                        ((IButtonController)button).SendClicked();
                    else
                        AndroidDevice.Show("it is not enabled");
                    return;
            }

            for (var e = element; e != null; e = e.Parent)
            {
                var tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    if (IsEnabled(e))
                        tap.SendTapped((View)e);
                    else
                        AndroidDevice.Show("it is not enabled");
                    return;
                }
            }

            AndroidDevice.Show("nothing happens");
        }

        static void PrintScreen()
        {
            numbered.Clear();
            var text = new StringBuilder("--- screen ---\n");
            var page = Application.Current?.MainPage;
            if (page != null)
                Walk(page, text, 1);
            if (AndroidDevice.Dialog != null)
                text.AppendLine($"dialog: {AndroidDevice.Dialog.Text}");
            text.AppendLine("--- end ---");
            Console.Write(text);
        }

        static void Walk(Element element, StringBuilder text, double opacity)
        {
            if (element is VisualElement visual)
            {
                // As a renderer would, once the element has a place on the screen.
                visual.IsPlatformEnabled = true;
                if (!visual.IsVisible)
                    return;
                opacity *= visual.Opacity;
            }

            switch (element)
            {
                case NavigationPage navigation:
                    Walk(navigation.CurrentPage, text, opacity);
                    return;
                case TabbedPage tabs:
                    foreach (var child in tabs.Children)
                        Add(text, child, $"tab {child.Title}{(child == tabs.CurrentPage ? " (current)" : "")}", 1);
                    Walk(tabs.CurrentPage, text, opacity);
                    return;
                case Page page:
                    // Every page is laid out at the full screen size, with no room taken by a
                    // status bar, navigation bar or tabs as there would be on a device.
                    page.Layout(screen);
                    page.ForceLayout();
                    break;
                case ListView list:
                    for (var index = 0; index < list.TemplatedItems.Count; index++)
                    {
                        if (list.TemplatedItems[index] is ViewCell cell && cell.View != null)
                        {
                            cell.View.Layout(new Rectangle(0, 0, screen.Width, cell.View.Measure(screen.Width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height));
                            Walk(cell.View, text, opacity);
                        }
                    }

                    return;
                case Label label:
                    Add(text, label, $"label \"{label.Text}\"", opacity);
                    return;
                case Button button:
                    var image = button.ImageSource == null ? string.Empty : $" image {Describe(button.ImageSource)}";
                    Add(text, button, $"button \"{button.Text}\"{image}", opacity);
                    return;
                case Image picture:
                    Add(text, picture, $"image {Describe(picture.Source)}", opacity);
                    return;
                case Layout layout:
                    layout.ForceLayout();
                    break;
            }

            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, text, opacity);
        }

        static void Add(StringBuilder text, Element element, string description, double opacity)
        {
            numbered.Add(element);
            var state = IsEnabled(element) ? string.Empty : " (disabled)";
            text.AppendLine($"[{numbered.Count}] {description}{state}{(opacity < 1 ? $" (opacity {opacity:0.##})" : string.Empty)}");
        }

        /// <summary>An element is enabled while it and every element that holds it are.</summary>
        static bool IsEnabled(Element element) =>
            element == null || ((element as VisualElement)?.IsEnabled ?? true) && IsEnabled(element.Parent);

        static string Describe(ImageSource source)
        {
            switch (source)
            {
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FileImageSource file:
                    return file.File;
                default:
                    return source?.ClassId ?? "none";
            }
        }

        static T Find<T>(Element element) where T : Element
        {
            switch (element)
            {
                case T found:
                    return found;
                case NavigationPage navigation:
                    return Find<T>(navigation.CurrentPage);
                case TabbedPage tabs:
                    return Find<T>(tabs.CurrentPage);
                case null:
                    return null;
            }

            return ((IElementController)element).LogicalChildren.Select(Find<T>).FirstOrDefault(found => found != null);
        }
    }
}
