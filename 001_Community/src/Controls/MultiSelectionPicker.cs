using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Community.Controls
{
    /// <summary>
    /// An entry whose Text is the chosen items of ItemsSource joined with commas, in list order.
    /// Tapping it offers the items; choosing one ticks or unticks it. With AllowEmpty false the
    /// last ticked item stays ticked. Setting Text ticks the items it names.
    /// </summary>
    public class MultiSelectionPicker : Entry
    {
        public static readonly BindableProperty AllowEmptyProperty =
            BindableProperty.Create(nameof(AllowEmpty), typeof(bool), typeof(MultiSelectionPicker), true);

        IList<string> itemsSource = new List<string>();
        IndexSet selectedIndices;

        public MultiSelectionPicker()
        {
            SelectedIndices = new List<int>();
            Focused += async (s, e) =>
            {
                Unfocus();
                string[] items = itemsSource.Select((item, i) => (selectedIndices.Contains(i) ? "[x] " : "[ ] ") + item).ToArray();
                string choice = await Application.Current.MainPage.DisplayActionSheet(Placeholder, "Done", null, items);
                int index = System.Array.IndexOf(items, choice);
                if (index < 0)
                    return;
                if (!selectedIndices.Contains(index))
                    selectedIndices.Add(index);
                else if (AllowEmpty || selectedIndices.Count > 1)
                    selectedIndices.Remove(index);
            };
        }

        public bool AllowEmpty
        {
            get => (bool)GetValue(AllowEmptyProperty);
            set => SetValue(AllowEmptyProperty, value);
        }

        public IList<string> ItemsSource
        {
            get => itemsSource;
            set { itemsSource = value; ShowSelection(); }
        }

        /// <summary>
        /// Adding or removing an index updates Text.
        /// </summary>
        public IList<int> SelectedIndices
        {
            get => selectedIndices;
            set
            {
                selectedIndices = new IndexSet();
                foreach (int i in value)
                    selectedIndices.Add(i);
                selectedIndices.CollectionChanged += (s, e) => ShowSelection();
                ShowSelection();
            }
        }

        bool showing;

        void ShowSelection()
        {
            showing = true;
            Text = string.Join(",", selectedIndices.Where(i => i < itemsSource.Count).OrderBy(i => i).Select(i => itemsSource[i]));
            showing = false;
        }

        /// <summary>
        /// Text set by a caller selects the items it names, so the indices the caller then adds or
        /// removes keep the Text it reads.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == TextProperty.PropertyName && !showing && itemsSource.Count > 0)
            {
                string[] names = (Text ?? "").Split(',');
                SelectedIndices = Enumerable.Range(0, itemsSource.Count).Where(i => names.Contains(itemsSource[i])).ToList();
            }
        }

        // An index is held once, however often it is added.
        class IndexSet : ObservableCollection<int>
        {
            protected override void InsertItem(int index, int item)
            {
                if (!Contains(item))
                    base.InsertItem(index, item);
            }
        }
    }
}
