/*
 * Keeps a gold label's text in step with ItemCount and Value by rebuilding the whole string in
 * Update, which both properties' change callbacks and the constructor call.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace DeckSuggester.App.Controls
{
    /// <summary>
    /// Shows Value out of ItemCount as filled and empty items, e.g. 3 of 5 as "★★★☆☆".
    /// </summary>
    public class RatingControl : ContentView
    {
        public static readonly BindableProperty ItemCountProperty =
            BindableProperty.Create(nameof(ItemCount), typeof(int), typeof(RatingControl), 5, propertyChanged: Update);

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(RatingControl), 0.0, BindingMode.TwoWay, propertyChanged: Update);

        private readonly Label items = new Label { TextColor = Color.Gold };

        public RatingControl()
        {
            Content = items;
            // propertyChanged does not fire for default values, so this builds the first text from
            // 5 items and 0.0, giving five empty stars.
            Update(this, null, null);
        }

        public int ItemCount
        {
            get { return (int)GetValue(ItemCountProperty); }
            set { SetValue(ItemCountProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void Update(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (RatingControl)bindable;
            // Value is rounded and then clamped to 0..ItemCount: 3.6 of 5 gives 4 filled and 1
            // empty, -2 gives 0, and 2.5 gives 2 because Math.Round rounds halves to even.
            var filled = Math.Max(0, Math.Min(control.ItemCount, (int)Math.Round(control.Value)));
            // A negative ItemCount leaves filled at 0 and makes the empty count negative, which
            // throws.
            control.items.Text = new string('★', filled) + new string('☆', control.ItemCount - filled);
        }
    }
}
