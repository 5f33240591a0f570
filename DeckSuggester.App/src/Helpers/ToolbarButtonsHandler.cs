using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace DeckSuggester.App.Helpers
{
    /// <summary>
    /// Keeps a page's selection buttons and shows on its toolbar only those named.
    /// </summary>
    public class ToolbarButtonsHandler
    {
        private readonly Page page;
        private readonly List<ToolbarItem> buttons = new List<ToolbarItem>();

        public ToolbarButtonsHandler(Page page)
        {
            this.page = page;
        }

        public void AddButton(ToolbarItem button)
        {
            buttons.Add(button);
        }

        public void ShowButtons(IEnumerable<string> names)
        {
            page.ToolbarItems.Clear();
            buttons.Where(button => names.Contains(button.Text)).ForEach(page.ToolbarItems.Add);
        }
    }
}
