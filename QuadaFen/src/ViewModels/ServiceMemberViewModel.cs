/*
 * Lets the user pick service members for a work order segment. The constructor wraps each
 * available member in a SelectableServiceMember, checked when the segment already lists a member
 * with the same CWSID, and keeps these in a private full list. Setting SearchCriteria filters that
 * list and syncs the bound ServiceMemberItems to its visible entries. ToggleItemCommand flips a
 * check mark, LoadItemsCommand restores the segment's selection and clears the search, and
 * ReturnResults writes the checked members back onto the segment.
 */
using QuadaFen.Models;
using QuadaFen.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace QuadaFen.ViewModels
{
    public class ServiceMemberViewModel : BaseViewModel
    {
        WorkOrderSegment _woSegment;

        string searchCriteria;

        List<ServiceMember> serviceMemberSource;

        public Command LoadItemsCommand { get; }
        public Command ToggleItemCommand { get; }

        public string SearchCriteria
        {
            get => searchCriteria;
            set
            {
                SetProperty(ref searchCriteria, value);
                // The filter runs on every set, even when the value is unchanged, because the call
                // doesn't depend on SetProperty's result.
                OnSearchCriteriaChanged(value);
            }
        }
        void OnSearchCriteriaChanged(string criteria)
        {
            Logger.o.Info("ServiceMemberViewModel.OnSearchCriteriaChanged");

            if (criteria == null || criteria.Length == 0)
            {
                foreach (SelectableServiceMember item in AllServiceMemberItems)
                {
                    item.IsVisible = true;
                }
            }
            else
            {
                foreach (SelectableServiceMember item in AllServiceMemberItems)
                {
                    // An item is hidden only when it is unchecked and the text appears in neither
                    // Name nor Department, ignoring case; checked items are never hidden. For
                    // example, with criteria "ops", an unchecked member in Sales is hidden, a
                    // member in Operations stays, and a checked member in Sales stays.
                    if (    !item.IsChecked
                         && item.ServiceMember.Name.IndexOf(criteria, StringComparison.CurrentCultureIgnoreCase) < 0
                         && item.ServiceMember.Department.IndexOf(criteria, StringComparison.CurrentCultureIgnoreCase) < 0)
                    {
                        item.IsVisible = false;
                    }
                    else
                    {
                        item.IsVisible = true;
                    }
                }
            }

            // Removing an item shifts the later ones down, so i is stepped back to recheck the
            // same index.
            for (int i = 0; i < ServiceMemberItems.Count(); i++)
            {
                SelectableServiceMember item = ServiceMemberItems.ElementAt(i);
                if (!item.IsVisible )
                {
                    ServiceMemberItems.Remove(item);// removes from one collection
                    i--;
                }
            }

            for (int i = 0; i < AllServiceMemberItems.Count(); i++)
            {
                SelectableServiceMember item = AllServiceMemberItems.ElementAt(i);
                // Newly visible items are appended at the end, so after several searches
                // ServiceMemberItems can be ordered differently from the full list.
                if (item.IsVisible && !ServiceMemberItems.Contains(item))
                {
                    ServiceMemberItems.Add(item);
                }
            }
        }

        public FullyObservableCollection<SelectableServiceMember> ServiceMemberItems { get; set; }
        /// <summary>
        /// Holds every member for the lifetime of the view model; OnSearchCriteriaChanged rebuilds
        /// ServiceMemberItems from it.
        /// </summary>
        private FullyObservableCollection<SelectableServiceMember> AllServiceMemberItems { get; set; }
        public ServiceMemberViewModel(
            WorkOrderSegment woSegment,
            List<ServiceMember> availableMembers)

        {
            Logger.o.Info("ServiceMemberViewModel()");

            _woSegment = woSegment;
            serviceMemberSource = availableMembers;

            ServiceMemberItems = new FullyObservableCollection<SelectableServiceMember>();
            AllServiceMemberItems = new FullyObservableCollection<SelectableServiceMember>();
            searchCriteria = string.Empty;

            ToggleItemCommand = new Command<SelectableServiceMember>(OnToggleItemCommand);
            LoadItemsCommand = new Command(OnExecuteLoadItemsCommand);

            // Load all service members from Work Order
            //   Set the Selected and Visible flags accordingly
            foreach (ServiceMember serviceMember in serviceMemberSource)
            {
                // You're adding to AllServiceMemberItems not ServiceMemberItems
                AllServiceMemberItems.Add(new SelectableServiceMember
                {
                    IsChecked = IsItemSelected(serviceMember),
                    IsVisible = true,
                    ServiceMember = serviceMember
                });
            }

            // The field is already empty, but the setter still runs the filter, and that run is
            // what first fills ServiceMemberItems.
            SearchCriteria = string.Empty;
        }

        void OnExecuteLoadItemsCommand(object obj)
        {
            ExecuteLoadItemsCommand();
        }

        private void OnToggleItemCommand(SelectableServiceMember item)
        {
            // Only the flag is flipped; visibility isn't recomputed, so an unchecked item stays
            // shown until the search text changes.
            item.IsChecked = !item.IsChecked;
        }

        /// <summary>
        /// Execute the command 'LoadItemsCommand'
        /// </summary>
        void ExecuteLoadItemsCommand()
        {
            Logger.o.Info("ServiceMemberViewModel.ExecuteLoadItemsCommand");

            // Load all service members from Work Order
            //   Set the Selected and Visible flags accordingly
            foreach (SelectableServiceMember item in AllServiceMemberItems)
            {
                // Discards any toggles made on this screen and reloads the selection from the
                // segment.
                item.IsChecked = IsItemSelected(item.ServiceMember);
                item.IsVisible = true;
            }
            SearchCriteria = string.Empty;

            IsBusy = false;
        }

        private bool IsItemSelected(ServiceMember item)
        {
            Logger.o.Info("ServiceMemberViewModel.IsItemSelected");
            try
            {
                // Members match by CWSID only; any exception here is logged and counts as not
                // selected.
                return _woSegment.ServiceMembers
                    .Exists(s => s.CWSID == item.CWSID);
            }
            catch (Exception exc)
            {
                Logger.o.Error(exc);
                return false;
            }
        }

        public void ReturnResults()
        {
            Logger.o.Info("ServiceMemberViewModel.ReturnResults");

            List<ServiceMember> selectedServiceMembers = new List<ServiceMember>();

            // Only the displayed list is read; because the filter never hides a checked item,
            // checked members remain in it across searches.
            foreach (SelectableServiceMember member in ServiceMemberItems)
            {
                if (member.IsChecked)
                {
                    selectedServiceMembers.Add(member.ServiceMember);
                }
            }

            // Replaces the segment's list with a new one rather than editing the existing list in
            // place.
            _woSegment.ServiceMembers = selectedServiceMembers;
        }
    }
}
