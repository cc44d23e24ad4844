/*
 * Lets the user check items in a list passed in by the caller, with a search box that hides
 * unchecked items whose text does not match, and commands that check or clear every item. Search
 * text sets each item's IsVisible, and RefreshDisplayedList brings DisplayedItems in line with
 * those flags. ReturnResults hands DisplayedItems to the FirstLoginInfo given to the constructor,
 * choosing the target list by comparing Title with two resource strings.
 */
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace QuadaFen.ViewModels
{
    public class MultipleSelectionViewModel : BaseViewModel
    {
        public FirstLoginInfo firstLoginInfo;
        readonly FullyObservableCollection<MultPickerItem> AllItems;
        public FullyObservableCollection<MultPickerItem> DisplayedItems { get; set; }
        public Command LoadItemsCommand { get; }
        public Command ToggleItemCommand { get; }
        public Command SelectAllCommand { get; }
        public Command SelectNoneCommand { get; }

        private string searchCriteria;
        public string SearchCriteria
        {
            get => searchCriteria;
            set { SetProperty(ref searchCriteria, value); OnSearchCriteriaChanged(value); }
        }
        /// <summary>
        /// Null or empty text shows all items; otherwise checked items stay visible and unchecked
        /// ones need their Text to contain the text, compared after lowering both.
        /// </summary>
        void OnSearchCriteriaChanged(string criteria)
        {
            Logger.o.Info("MultipleSelectionViewModel.OnSearchCriteriaChanged");
            if (criteria == null || criteria.Length == 0)
            {
                foreach (var item in AllItems)
                {
                    item.IsVisible = true;
                }
            }
            else
            {
                foreach (var item in AllItems)
                {
                    if (item.IsChecked == true)
                    {
                        item.IsVisible = true;
                    }
                    else
                    {
                        item.IsVisible = item.Text.ToLower().Contains(criteria.ToLower());
                    }
                }
            }
            RefreshDisplayedList();
        }

        public MultipleSelectionViewModel(FirstLoginInfo loginInfo, FullyObservableCollection<MultPickerItem> allItemsWithSelection, string title)
        {
            Logger.o.Info("MultipleSelectionViewModel()");
            firstLoginInfo = loginInfo;
            AllItems = allItemsWithSelection;
            Title = title;
            DisplayedItems = new FullyObservableCollection<MultPickerItem>();
            LoadItemsCommand = new Command(OnLoadItemsCommand);
            ToggleItemCommand = new Command<MultPickerItem>(OnToggleItemCommand);
            SelectAllCommand = new Command(OnSelectAllCommand);
            SelectNoneCommand = new Command(OnSelectNoneCommand);
            RefreshDisplayedList();
        }

        private void OnLoadItemsCommand(object obj)
        {
            ExecuteLoadItemsCommand();
        }

        /// <summary>
        /// Marks every item visible, then clears SearchCriteria, whose setter runs the filter again
        /// with empty text and refreshes DisplayedItems; IsBusy is set false at the end.
        /// </summary>
        void ExecuteLoadItemsCommand()
        {
            Logger.o.Info("MultipleSelectionViewModel.ExecuteLoadItemsCommand");
            foreach (var aItem in AllItems)
            {
                aItem.IsVisible = true;
            }
            SearchCriteria = string.Empty;
            IsBusy = false;
            
        }

        /// <summary>
        /// Only flips IsChecked; DisplayedItems is not refreshed here.
        /// </summary>
        private void OnToggleItemCommand(MultPickerItem item)
        {
            item.IsChecked = !item.IsChecked;
        }

        private void OnSelectAllCommand(object obj)
        {
            Logger.o.Info("MultipleSelectionViewModel.OnSelectAllCommand");
            foreach (var aItem in AllItems)
            {
                aItem.IsChecked = true;
            }
            RefreshDisplayedList();
        }

        private void OnSelectNoneCommand(object obj)
        {
            Logger.o.Info("MultipleSelectionViewModel.OnSelectNoneCommand");
            foreach (var aItem in AllItems)
            {
                aItem.IsChecked = false;
            }
            RefreshDisplayedList();
        }

        /// <summary>
        /// Appends visible items missing from DisplayedItems, then removes hidden ones, stepping
        /// the index back after each removal so the next item is not skipped.
        /// </summary>
        private void RefreshDisplayedList()
        {
            Logger.o.Info("MultipleSelectionViewModel.RefreshDisplayedList");
            for (int i = 0; i < AllItems.Count(); i++)
            {
                var item = AllItems.ElementAt(i);
                if (item.IsVisible == true && !DisplayedItems.Contains(item))
                {
                    DisplayedItems.Add(item);
                }
            }
            for (int i = 0; i < DisplayedItems.Count; i++)
            {
                var item = DisplayedItems.ElementAt(i);
                if (item.IsVisible == false)
                {
                    DisplayedItems.Remove(item);
                    i--;
                }
            }
        }
        /// <summary>
        /// DisplayedItems holds every visible item, checked or not, so the receiving list carries
        /// the check mark on each item rather than only the chosen ones. A Title matching neither
        /// resource string leaves firstLoginInfo as it was.
        /// </summary>
        public void ReturnResults()
        {
            Logger.o.Info("MultipleSelectionViewModel.ReturnResults");
            if (Title.Equals(AppResources.FirstLoginSelectJobTitle))
            {
                firstLoginInfo.JobTitleList = DisplayedItems;
            }
            else if (Title.Equals(AppResources.FirstLoginSelectDepartment))
            {
                firstLoginInfo.OperatableDepartmentList = DisplayedItems;
            }
        }
    }
}
