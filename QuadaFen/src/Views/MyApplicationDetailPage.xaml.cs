/*
 * Code-behind for a work-order detail page. The constructor obtains the view model from
 * ViewModelFactory and makes it the binding context, and the appearing and disappearing overrides
 * hand lifecycle events to the view model and the factory. The "no product info" switch fills or
 * empties the machine fields. When the machine-number entry loses focus, an eight-character number
 * triggers a warranty-card lookup whose results fill model, customer, dates, contacts and service
 * department. Both handlers write through the shared _viewModel and also change entry and tip
 * controls by name.
 */
using QuadaFen.Resources;
using QuadaFen.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyApplicationDetailPage : ContentPage
    {
        WorkOrderDetailViewModel _viewModel;
        public MyApplicationDetailPage(string pageType, string workOrderNo)
        {
            // The binding context is set before InitializeComponent, so the XAML bindings resolve
            // against this view model as they are created.
            BindingContext = _viewModel = ViewModelFactory.Factory.GetViewModel(typeof(WorkOrderDetailViewModel), pageType, workOrderNo, null);

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Clear runs on every disappearance, including when another page is pushed on top.
            // This page still keeps its own _viewModel reference afterwards.
            ViewModelFactory.Factory.Clear();
            base.OnDisappearing();
        }

        void OnToggled(object sender, ToggledEventArgs e)
        {
            // When the switch is on, the machine fields show "---" placeholders and the entry
            // becomes read-only. When it is off, they are emptied and the required-field tip is
            // shown. Either way IsModified is set.
            if (e.Value == true)
            {
                _viewModel.MachineModel = "---";
                _viewModel.EndCustomerName = "---";
                _viewModel.MachineNo = "---";
                MachineNoEntry.IsReadOnly = true;
                MachineNoEntryTips.IsVisible = false;
                MachineNoEntryRequiredTips.IsVisible = false;
                _viewModel.NoProductInfo = true;
            }
            else
            {
                _viewModel.MachineModel = string.Empty;
                _viewModel.EndCustomerName = string.Empty;
                _viewModel.MachineNo = string.Empty;
                MachineNoEntry.IsReadOnly = false;
                MachineNoEntryRequiredTips.IsVisible = true;
                _viewModel.NoProductInfo = false;
            }
            _viewModel.IsModified = true;
        }

        async void Entry_TextUnfocused(object sender, EventArgs e)
        {
            _viewModel.IsWarrantyCardDeptValidationFail = false;
            string machineNo = _viewModel.MachineNo;
            // The length decides the path. Seven characters such as "1234567" clear the related
            // fields and show the tip. Exactly eight characters run the lookup. Empty input, or
            // more than eight characters, only resets ValidMachineNo.
            if (!string.IsNullOrEmpty(machineNo) && machineNo.Length < 8)
            {
                ClearMachineNoRelatedInfo();
                MachineNoEntryTips.IsVisible = true;
            }
            else
            {
                _viewModel.ValidMachineNo = false;
                if (!string.IsNullOrEmpty(machineNo) && machineNo.Length == 8)
                {
                    MachineNoEntryTips.IsVisible = false;
                    var departments = _viewModel.ServiceDepartmentList;
                    if (departments != null)
                    {
                        // The card's MaintenanceDept is accepted only if it matches one of these
                        // IDs.
                        var departmentIDList = departments.Select(i => i.Id).ToList();
                        var warrantyCard = await Util.Utility.GetWarrantyCardByMachineNo(machineNo);
                        if (warrantyCard != null)
                        {
                            _viewModel.ValidMachineNo = true;
                            _viewModel.MachineModel = warrantyCard.MachineModel;
                            _viewModel.EndCustomerName = warrantyCard.EndCustomerName;
                            _viewModel.PurchasingDate = warrantyCard.PickUpDate;
                            // Contact person and phone are copied from the card unless
                            // WorkOrderSource equals this literal, which leaves the existing
                            // contacts in place.
                            if (_viewModel.WorkOrderSource != "CC派工")
                            {
                                _viewModel.ContactPerson = warrantyCard.AlternativeContact;
                                _viewModel.ContactTel = warrantyCard.AlternativeContactTel;
                            }
                            _viewModel.WarrantyRegistrationNo = warrantyCard.WarrantyRegistrationNo;

                            // The null check guards the cast to long.
                            if (warrantyCard.MaintenanceDept != null && departmentIDList.Contains((long)warrantyCard.MaintenanceDept))
                            {
                                _viewModel.MaintenanceDept = warrantyCard.MaintenanceDept;
                                // The loop does not stop at the first match, so if IDs repeat, the
                                // last matching department is selected.
                                foreach (var i in _viewModel.ServiceDepartmentList)
                                {
                                    if (i.Id.Equals(warrantyCard.MaintenanceDept))
                                    {
                                        _viewModel.SelectedServiceDepartment = i;
                                    }
                                }
                            }
                            else
                            {
                                _viewModel.MaintenanceDept = null;
                                _viewModel.SelectedServiceDepartment = null;
                                // A null department clears the selection silently. A department
                                // outside the list also sets the validation-fail flag and shows a
                                // toast.
                                if (warrantyCard.MaintenanceDept != null)
                                {
                                    _viewModel.IsWarrantyCardDeptValidationFail = true;
                                    await PopupToast.Display(AppResources.MachineBelongTips, null);
                                }
                            }
                        }
                        else
                        {
                            // When no card is found, the related fields are cleared before the
                            // alert is shown.
                            ClearMachineNoRelatedInfo();
                            await PopupAlert.Display(AppResources.Warning, AppResources.CannotFind, AppResources.Return, true);
                        }
                    }
                    else
                    {
                        // Without a department list no lookup is made, and only a toast is shown.
                        await PopupToast.Display(AppResources.DepartmentExistTips, null);
                    }
                }
            }
        }

        void Entry_TextFocused(object sender, EventArgs e)
        {
            MachineNoEntryTips.IsVisible = false;
        }

        /// <summary>
        /// Only model, customer, purchasing date and selected department are reset. MachineNo, the
        /// contacts, WarrantyRegistrationNo and MaintenanceDept keep their values.
        /// </summary>
        void ClearMachineNoRelatedInfo()
        {
            _viewModel.MachineModel = string.Empty;
            _viewModel.EndCustomerName = string.Empty;
            _viewModel.PurchasingDate = null;
            _viewModel.SelectedServiceDepartment = null;
        }
    }
}
