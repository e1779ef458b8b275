/*
 * A view model for a dialog where the user ticks categories, filters them by name and confirms.
 * The constructor builds the page, the commands and a name-sorted, filtered view over the
 * categories. Show wraps the page in one reusable window. Confirming hides the window, stores the
 * ticked categories as the selection and passes the view model to the caller's callback.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;
using RaldaLia.ModelExporter.HardCore.Models;
using RaldaLia.ModelExporter.HardCore.UserInterface.Views;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Extentions;

namespace RaldaLia.ModelExporter.HardCore.UserInterface
{
    public class CategorySelectorViewModel : ChangingModel
    {
        protected CategorySelectionPage page;
        protected Window syncWindow;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts empty, so the filter matches every category until the user types.
        /// </summary>
        string _filterString = "";
        public string FilterString
        {
            get { return _filterString; }
            set
            {
                _filterString = value;
                // Refresh re-runs CategoryFilter over the items, so the list follows each
                // keystroke.
                CategoryView.Refresh();
                this.OnPropertyChanged(nameof(FilterString));
            }
        }

        public CollectionView CategoryView { get; private set; }

        public GenericObservableCollectionModel<CategoryModel> Categories { get; private set; }

        public ICommand SelectAll { get; private set; }
        public ICommand SelectNone { get; private set; }

        public ICommand Close { get; private set; }

        public ICommand MainAction { get; private set; }
        public ICommand ClearSearchBox { get; private set; }
        public ICommand BackOneChar { get; private set; }
        public string MainActionTitle { get; private set; }

        public CategorySelectorViewModel(GenericObservableCollectionModel<CategoryModel> categories, Action<CategorySelectorViewModel> action, string actionTitle)
        {
            MainActionTitle = actionTitle;
            page = new CategorySelectionPage();

            Categories = categories;

            // The commands and Closing hide the window instead of closing it, so Show can reuse
            // it. Close and MainAction need Show to have created the window first.
            Close = new GenericCommand(p =>
            {
                syncWindow.Hide();

            });
            SelectAll = new GenericCommand(p =>
            {
                Categories.Coll.ToList().ForEach(x => x.IsChecked = true);
                CategoryView.Refresh();
                // SelectedCollection is kept in step with the ticks: every item here, and an empty
                // array in SelectNone.
                Categories.SelectedCollection = Categories.Coll;
            });
            SelectNone = new GenericCommand(p =>
            {
                Categories.Coll.ToList().ForEach(x => x.IsChecked = false);
                CategoryView.Refresh();
                Categories.SelectedCollection = new CategoryModel[] { };
            });

            ClearSearchBox = new GenericCommand(p =>
            {
                FilterString = String.Empty;
            });

            BackOneChar = new GenericCommand(p =>
            {
                // Drops the last character, so "wall" becomes "wal". A one-character or empty
                // filter becomes empty instead of throwing.
                FilterString = FilterString.Substring(0, FilterString.Length > 1 ? FilterString.Length - 1 : 0);
            });

            MainAction = new GenericCommand(p =>
            {
                syncWindow.Hide();
                Categories.SelectedCollection = Categories.Coll.Where(x => x.IsChecked);
                action.Invoke(this);
            });

            // The view is sorted by name here and filtered through CategoryFilter.
            CategoryView = new CollectionView(Categories.Coll.OrderBy(x => x.Name));
            CategoryView.Filter += CategoryFilter;

            page.DataContext = this;
        }




        public bool CategoryFilter(object item)
        {
            CategoryModel category = item as CategoryModel;
            // Case-insensitive substring match on the name, and items that are not CategoryModel
            // are hidden. For example, the filter "DO" keeps "Doors" and "Windows" but not
            // "Walls".
            return (category != null) && category.Name.ToLowerInvariant().Contains(FilterString.ToLowerInvariant());
        }

        public async void Show(string windowName, ImageSource image, IntPtr RevitWindowCode)
        {

            // The window is built once and kept. Later calls only reapply its settings and reopen
            // it.
            if (syncWindow == null)
            {
                syncWindow = WindowExtentions.MakeWindow(page, windowName, RevitWindowCode, image, SizeToContent.Width);
            }

            syncWindow.ResizeMode = ResizeMode.NoResize;
            syncWindow.SizeToContent = SizeToContent.WidthAndHeight;
            syncWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            syncWindow.Closing += SyncWindow_Closing; ;

            // Opens it modally only when it is not already showing.
            if (!syncWindow.IsVisible)
            {
                syncWindow.ShowDialog();
            }
        }

        private void SyncWindow_Closing(object? sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the window alive for the next Show.
            e.Cancel = true;
            syncWindow.Hide();
        }
    }
}
