using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using QuadaFen.Controls;
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderApplicationPage : ContentPageNoBack
    {
        private readonly WorkOrderApplicationViewModel _viewModel = null;

        public WorkOrderApplicationPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new WorkOrderApplicationViewModel();
            _viewModel.HasProductInfo = true;

            this.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The back gesture is blocked while there are unsaved changes, so leaving goes through
            // the confirmation in OnPageClosing.
            IsBackGestureAllowed = !_viewModel.IsModified;
        }

        private async void OnPageClosing(TaskCompletionSource<bool> shouldCancelWaiter)
        {
            bool result = false;

            // With no changes, result stays false and is passed on without asking, so the page can
            // close straight away.
            if (_viewModel.IsModified)
            {
                result = await PopupAlert.DisplayAsync(AppResources.Notice, AppResources.UnsavedDataWarning, AppResources.ContinueEdit, AppResources.Quit);
            }

            // The closing handler waits on this result, so every path must set it exactly once.
            shouldCancelWaiter.SetResult(result);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The close hook is set on each appearance and removed on disappearance, so only the
            // visible page answers close requests.
            AppShell.PageClosing = OnPageClosing;

            _viewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Back gestures are turned on again when leaving, so an unsaved-changes block doesn't
            // carry over to other pages.
            IsBackGestureAllowed = true;

            AppShell.PageClosing = null;
        }

        private async void Entry_TextUnfocused(object sender, EventArgs e)
        {
            // Reset at every unfocus so a failure flag from an earlier machine number doesn't
            // stick.
            _viewModel.IsWarrantyCardDeptValidationFail = false;

            string machineNo = _viewModel.MachineNo;

            // Empty text and any length of 8 or more land here and clear ValidMachineNo; only
            // exactly 8 characters goes on to the lookup. Lengths 1 to 7 show the entry tip and
            // clear the filled-in fields instead.
            if (string.IsNullOrEmpty(machineNo) || machineNo.Length >= 8)
            {
                _viewModel.ValidMachineNo = false;

                if (!string.IsNullOrEmpty(machineNo) && machineNo.Length == 8)
                {
                    MachineNoEntryTips.IsVisible = false;

                    var serviceDepartments = _viewModel.ServiceDepartmentList;
                    if (serviceDepartments != null)
                    {
                        // Department IDs are taken before the await, so the check below uses the
                        // list as it was when focus left the entry.
                        List<long> departmentIDList = serviceDepartments.Select(i => i.Id).ToList();
                        WarrantyCard warrantyCard = await Utility.GetWarrantyCardByMachineNo(machineNo);
                        if (warrantyCard != null)
                        {
                            _viewModel.ValidMachineNo = true;
                            _viewModel.MachineModel = warrantyCard.MachineModel;
                            _viewModel.EndCustomerName = warrantyCard.EndCustomerName;
                            _viewModel.PurchasingDate = warrantyCard.PickUpDate;
                            // Contact fields are filled from the card only for other order
                            // sources, so this source keeps the contact already on the order.
                            if (_viewModel.WorkOrderSource != "CC派工")
                            {
                                _viewModel.ContactPerson = warrantyCard.AlternativeContact;
                                _viewModel.ContactTel = warrantyCard.AlternativeContactTel;
                            }
                            _viewModel.WarrantyRegistrationNo = warrantyCard.WarrantyRegistrationNo;

                            // The card's department is applied only if it is one of this user's
                            // service departments; otherwise both department fields are cleared.
                            if (warrantyCard.MaintenanceDept != null && departmentIDList.Contains((long)warrantyCard.MaintenanceDept))
                            {
                                _viewModel.MaintenanceDept = warrantyCard.MaintenanceDept;
                                foreach (ServiceDepartment item in _viewModel.ServiceDepartmentList)
                                {
                                    if (item.Id.Equals(warrantyCard.MaintenanceDept))
                                    {
                                        _viewModel.SelectedServiceDepartment = item;
                                    }
                                }
                            }
                            else
                            {
                                _viewModel.MaintenanceDept = null;
                                _viewModel.SelectedServiceDepartment = null;

                                // A card with no department clears the selection silently; a card
                                // whose department is outside the list also warns and flags the
                                // validation failure.
                                if (warrantyCard.MaintenanceDept != null)
                                {
                                    await PopupToast.Display(AppResources.MachineBelongTips, null);
                                    _viewModel.IsWarrantyCardDeptValidationFail = true;
                                }
                            }
                        }
                        else
                        {
                            ClearMachineNoRelatedInfo();
                            await PopupAlert.Display(AppResources.Warning, AppResources.CannotFind, AppResources.Return, true);
                        }
                    }
                    else
                    {
                        await PopupToast.Display(AppResources.DepartmentExistTips, null);
                    }
                }
            }
            else
            {
                ClearMachineNoRelatedInfo();
                MachineNoEntryTips.IsVisible = true;
            }
        }

        private void Entry_TextFocused(object sender, EventArgs e)
        {
            MachineNoEntryTips.IsVisible = false;
        }

        private void ClearMachineNoRelatedInfo()
        {
            _viewModel.MachineModel = string.Empty;
            _viewModel.EndCustomerName = string.Empty;
            _viewModel.SelectedServiceDepartment = null;
        }

        private void OnToggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                // With no product details, the fields are filled with placeholder text and the
                // entry is locked so no lookup can overwrite them.
                _viewModel.MachineModel = "---";
                _viewModel.EndCustomerName = "---";
                _viewModel.MachineNo = "---";
                MachineNoEntry.IsReadOnly = true;
                MachineNoEntryTips.IsVisible = false;
                MachineNoEntryRequiredTips.IsVisible = false;
                MachineNumImage.IsVisible = false;
                _viewModel.HasProductInfo = false;
            }
            else
            {
                // Switching back clears the placeholders and shows the required-field tip again,
                // so a real machine number has to be entered.
                _viewModel.MachineModel = string.Empty;
                _viewModel.EndCustomerName = string.Empty;
                _viewModel.MachineNo = string.Empty;
                MachineNoEntry.IsReadOnly = false;
                MachineNumImage.IsVisible = true;
                MachineNoEntryRequiredTips.IsVisible = true;
                _viewModel.HasProductInfo = true;
            }

            // Either toggle direction counts as an edit, so leaving afterwards asks for
            // confirmation.
            _viewModel.IsModified = true;
        }
    }
}
