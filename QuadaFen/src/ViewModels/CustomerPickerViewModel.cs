/*
 * Keeps a customer picker with two lists: AllItems holds every customer, and DisplayedItems is the
 * bound subset whose IsVisible flag is true. Search text and the load, select and toggle commands
 * set IsVisible or IsChecked on the shared item objects. RefreshDisplayedList then brings
 * DisplayedItems in line with those flags. ReturnResults writes the displayed collection back into
 * the BindRequestDetail given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadaFen.ViewModels {
    public class CustomerPickerViewModel : BaseViewModel {
        public Models.BindRequestDetail Detail;
        public Models.FullyObservableCollection<Models.MultPickerItem> DisplayedItems { get; set; }

        public Xamarin.Forms.Command LoadItemsCommand { get; }
        public Xamarin.Forms.Command ToggleItemCommand { get; }
        public Xamarin.Forms.Command SelectAllCommand { get; }
        public Xamarin.Forms.Command SelectNoneCommand { get; }

        /// <summary>
        /// This is the caller's collection itself, so checks and visibility set here are seen on
        /// the same item objects outside.
        /// </summary>
        readonly Models.FullyObservableCollection<Models.MultPickerItem> AllItems;

        private string searchCriteria;
        public string SearchCriteria {
            get => searchCriteria;
            // The filter runs on every assignment, even when the value is unchanged, since the
            // result of SetProperty is not checked.
            set { SetProperty(ref searchCriteria, value); OnSearchCriteriaChanged(value); }
        }

        private void OnSearchCriteriaChanged(string criteria) {
            Util.Logger.o.Info("CustomerPickerViewModel.OnSearchCriteriaChanged");
            if (criteria == null || criteria.Length == 0) {
                foreach (var item in AllItems) {
                    item.IsVisible = true;
                }
            } else {
                foreach (var item in AllItems) {
                    // A checked item is never filtered out. Any other item matches by
                    // case-insensitive substring, so "ab" keeps "Abc" and drops "Xyz".
                    if (item.IsChecked) {
                        item.IsVisible = true;
                    } else {
                        item.IsVisible = item.Text.ToLower().Contains(criteria.ToLower());
                    }
                }
            }
            RefreshDisplayedList();
        }

        public CustomerPickerViewModel(Models.BindRequestDetail bindRequestDetail, Models.FullyObservableCollection<Models.MultPickerItem> customerList) {
            Util.Logger.o.Info("CustomerPickerViewModel()");
            Detail = bindRequestDetail;
            AllItems = customerList;
            DisplayedItems = new Models.FullyObservableCollection<Models.MultPickerItem>();
            
            LoadItemsCommand = new Xamarin.Forms.Command(OnLoadItemsCommand);
            ToggleItemCommand = new Xamarin.Forms.Command<Models.MultPickerItem>(OnToggleItemCommand1);
            SelectAllCommand = new Xamarin.Forms.Command(OnSelectAllCommand);
            SelectNoneCommand = new Xamarin.Forms.Command(OnSelectNoneCommand);

            // AllItems must be set before this call, which fills the empty DisplayedItems with the
            // items that are already visible.
            RefreshDisplayedList();
        }

        private void OnLoadItemsCommand(object obj) {
            ExecuteLoadItemsCommand();
        }

        private void ExecuteLoadItemsCommand() {
            Util.Logger.o.Info("CustomerPickerViewModel.ExecuteLoadItemsCommand");
            foreach (var item in AllItems) {
                item.IsVisible = true;
            }
            // Setting the property runs the empty-text filter, which also refreshes
            // DisplayedItems; the loop above does not refresh it.
            SearchCriteria = string.Empty;
            IsBusy = false;
        }

        private void OnToggleItemCommand1(Models.MultPickerItem item) {
            if(item.IsChecked) {
                item.IsChecked = false;
            } else {
                // Only displayed items are unchecked here, so choosing one makes it the single
                // checked item among those shown.
                foreach (var it in DisplayedItems.Where(a => a.IsChecked == true)) {
                    it.IsChecked = false;
                }
                item.IsChecked = true;
            }
        }

        private void OnSelectAllCommand(object obj) {
            Util.Logger.o.Info("CustomerPickerViewModel.OnSelectAllCommand");
            // Hidden items are checked too, because the loop walks AllItems rather than
            // DisplayedItems.
            foreach (var item in AllItems) {
                item.IsChecked = true;
            }
            RefreshDisplayedList();
        }

        private void OnSelectNoneCommand(object obj) {
            Util.Logger.o.Info("CustomerPickerViewModel.OnSelectNoneCommand");
            foreach (var item in AllItems) {
                item.IsChecked = false;
            }
            RefreshDisplayedList();
        }

        /// <summary>
        /// This method adds/removes the corresponding items from the concrete
        /// list that is bound to the Xamarin Forms picker widget.
        /// </summary>
        private void RefreshDisplayedList() {
            Util.Logger.o.Info("CustomerPickerViewModel.RefreshDisplayedList");
            for (int i = 0; i < AllItems.Count(); ++i) {
                var item = AllItems.ElementAt(i);
                // New visible items are appended at the end, so DisplayedItems can hold items in a
                // different order from AllItems.
                if (item.IsVisible && !DisplayedItems.Contains(item)) {
                    DisplayedItems.Add(item);
                }
            }
            for (int i = 0; i < DisplayedItems.Count; ++i) {
                var item = DisplayedItems.ElementAt(i);
                if (!item.IsVisible) {
                    DisplayedItems.Remove(item);
                    // Stepping back rechecks the index that the next item shifted into: for
                    // [A,B,C] with B hidden, i goes 1, then 0, then 1 and lands on C.
                    --i;
                }
            }
        }

        public void ReturnResults() {
            Util.Logger.o.Info("CustomerPickerViewModel.ReturnResults");
            // The displayed collection is handed over by reference, so the detail holds the
            // filtered items whether they are checked or not.
            Detail.CustomerList = DisplayedItems;
        }
    }
}
