/*
 * Code-behind for an editable work-order info view that reads and writes machine-related fields on
 * a WorkOrderDetailViewModel obtained from ViewModelFactory. A toggle chooses between two modes:
 * one fills the machine fields with "---" and locks the machine-number entry, and the other clears
 * them and requires a machine number. When the entry loses focus, an exactly 8-character number is
 * looked up as a warranty card through Utility, and the result fills model, customer, purchase
 * date, contacts and maintenance department. Theme messages reload the images under
 * TopLevelLayout.
 */
using QuadaFen.Controls;
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views.WorkOrderViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderInfoEditableView : ContentView
    {
        private readonly WorkOrderDetailViewModel _viewModel;
        public WorkOrderInfoEditableView()
        {
            // The view model is obtained before InitializeComponent, so it is already set if a
            // XAML-wired handler fires during initialization.
            _viewModel = ViewModelFactory.Factory.GetViewModel<WorkOrderDetailViewModel>();
            InitializeComponent();
            // Each "ThemeChanged" message sent by a ThemeService reloads this view's images.
            MessagingCenter.Subscribe<ThemeService>(this, "ThemeChanged", sender =>
            {
                RefreshImages();
            });
        }

        private void RefreshImages()
        {
            ThemeService.ReloadImages(TopLevelLayout);
        }

        void OnToggled(object sender, ToggledEventArgs e)
        {
            // When on, the machine fields get the "---" placeholder, and the number entry, its
            // format tip and its required tip are disabled or hidden.
            if (e.Value)
            {
                _viewModel.MachineModel = "---";
                _viewModel.EndCustomerName = "---";
                _viewModel.MachineNo = "---";
                // Contacts, purchase date and the disabled-colour flag are reset only when the
                // source is not "CC派工", so work orders from that source keep their contact data.
                if (_viewModel.WorkOrderSource != "CC派工")
                {
                    _viewModel.ContactPerson = string.Empty;
                    _viewModel.ContactTel = string.Empty;
                    _viewModel.PurchasingDate = null;
                    PurchasingDate.Placeholder = "---";
                    // The placeholder colour is changed only on iOS.
                    if (Device.RuntimePlatform == "iOS")
                        PurchasingDate.PlaceholderColor = (Color)Application.Current.Resources["SectionTextColor"];
                    _viewModel.IsReportInfoDisabledColor = false;
                }
                _viewModel.IsMachineModelEditable = false;
                MachineNoEntry.IsEnabled = false;
                MachineNoEntryTips.IsVisible = false;
                MachineNoEntryRequiredTips.IsVisible = false;
            }
            else
            {
                // When off, the fields are emptied for a lookup. The purchase-date placeholder
                // switches to the AutoFill text, and the entry is enabled with its required tip
                // shown.
                _viewModel.MachineModel = string.Empty;
                _viewModel.EndCustomerName = string.Empty;
                _viewModel.MachineNo = string.Empty;
                if (_viewModel.WorkOrderSource != "CC派工")
                {
                    _viewModel.ContactPerson = string.Empty;
                    _viewModel.ContactTel = string.Empty;
                    _viewModel.PurchasingDate = null;
                    PurchasingDate.Placeholder = AppResources.AutoFill;
                    if (Device.RuntimePlatform == "iOS")
                        PurchasingDate.PlaceholderColor = (Color)Application.Current.Resources["FieldTipsTextColor"];
                    _viewModel.IsReportInfoDisabledColor = true;
                }
                MachineNoEntry.IsEnabled = true;
                _viewModel.IsMachineModelEditable = false;
                MachineNoEntryRequiredTips.IsVisible = true;
            }
        }

        /// <summary>
        /// Validation runs on focus loss. A number of length 1–7 (for example "1234567") clears the
        /// related fields and shows the format tip. Exactly 8 characters (for example "12345678")
        /// triggers a lookup. An empty value, or one of 9 or more characters, only resets
        /// ValidMachineNo.
        /// </summary>
        async void Entry_TextUnfocused(object sender, EventArgs e)
        {
            _viewModel.IsWarrantyCardDeptValidationFail = false;
            var machineNo = _viewModel.MachineNo;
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
                    // Without a loaded department list, the lookup is skipped and a toast is shown
                    // instead.
                    if(_viewModel.ServiceDepartmentList != null)
                    {
                        var departmentIDList = _viewModel.ServiceDepartmentList
                            .Select(i => i.Id).ToList();

                        // ValidMachineNo becomes true only if this lookup returns a card.
                        var item = await Utility.GetWarrantyCardByMachineNo(machineNo);
                        if (item != null)
                        {
                            _viewModel.ValidMachineNo = true;
                            _viewModel.MachineModel = item.MachineModel;
                            _viewModel.EndCustomerName = item.EndCustomerName;
                            _viewModel.PurchasingDate = item.PickUpDate;
                            if (_viewModel.WorkOrderSource != "CC派工")
                            {
                                _viewModel.ContactPerson = item.AlternativeContact;
                                _viewModel.ContactTel = item.AlternativeContactTel;
                            }
                            _viewModel.WarrantyRegistrationNo = item.WarrantyRegistrationNo;

                            // The card's department is accepted only if its id is in the loaded
                            // list. The loop then selects the matching entry, and if ids repeat,
                            // the last match wins.
                            if (item.MaintenanceDept != null && departmentIDList.Contains((long)item.MaintenanceDept))
                            {
                                _viewModel.MaintenanceDept = item.MaintenanceDept;
                                foreach (var dept in _viewModel.ServiceDepartmentList)
                                {
                                    if (dept.Id.Equals(item.MaintenanceDept))
                                    {
                                        _viewModel.SelectedServiceDepartment = dept;
                                    }
                                }
                            }
                            else
                            {
                                // A card with no department clears the selection silently. A card
                                // whose department is not in the list also sets the
                                // validation-fail flag and shows a toast.
                                _viewModel.MaintenanceDept = null;
                                _viewModel.SelectedServiceDepartment = null;
                                if (item.MaintenanceDept != null)
                                {
                                    _viewModel.IsWarrantyCardDeptValidationFail = true;
                                    await PopupToast.Display(AppResources.MachineBelongTips, null);
                                }
                            }
                        }
                        else
                        {
                            // If no card is found, the related fields are cleared and a warning
                            // alert is shown, with ValidMachineNo left false.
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
        }

        void Entry_TextFocused(object sender, EventArgs e)
        {
            MachineNoEntryTips.IsVisible = false;
        }

        /// <summary>
        /// Only model, customer, purchase date and the selected department are cleared. MachineNo,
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
