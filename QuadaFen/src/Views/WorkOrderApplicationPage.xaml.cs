/*
 * Code-behind for a work-order application form that keeps its input entries bound to a view model
 * and, once an eight-character machine number loses focus, fills machine, customer, contact and
 * service-department fields from a warranty-card lookup. It also sizes entries from measured grid
 * widths, redoing this on appearing and on display changes. It handles a toggle that switches
 * between real product data and placeholder values. While the view model reports unsaved changes
 * it blocks the back gesture, and through the shell's closing hook it asks the user before the
 * page is left.
 */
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
        /// <summary>
        /// Created once in the constructor and used as the binding context, so every handler here
        /// reads and writes the same form state.
        /// </summary>
        private readonly WorkOrderApplicationViewModel _viewModel = null;

        /// <summary>
        /// HasProductInfo starts true, matching the untoggled state that OnToggled restores when it
        /// is switched off.
        /// </summary>
        public WorkOrderApplicationPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new WorkOrderApplicationViewModel();
            _viewModel.HasProductInfo = true;
            ApplyBindings();

            // 添加屏幕方向变化的监听
            Xamarin.Essentials.DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;

            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        /// <summary>
        /// Runs on every view-model property change, so the back gesture stays disabled exactly
        /// while IsModified is true.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            IsBackGestureAllowed = !_viewModel.IsModified;
        }

        /// <summary>
        /// The shell awaits the waiter's task, so it is completed on every path; without unsaved
        /// changes the result is false, otherwise the alert's answer is passed through as the
        /// cancel decision.
        /// </summary>
        private async void OnPageClosing(TaskCompletionSource<bool> shouldCancelWaiter)
        {
            bool result = false;

            if (_viewModel.IsModified)
            {
                result = await PopupAlert.DisplayAsync(AppResources.Notice, AppResources.UnsavedDataWarning, AppResources.ContinueEdit, AppResources.Quit);
            }

            shouldCancelWaiter.SetResult(result);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The closing hook is registered only while the page is visible and cleared again in
            // OnDisappearing, so prompts never come from a page that is not shown.
            AppShell.PageClosing = OnPageClosing;

            _viewModel.OnAppearing();
            WorkOrderInfoGridLayoutUpdate();
            RepairInfoGridLayoutUpdate();
            MachineInfoEntryLayoutUpdate();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Re-enables the back gesture for whatever page comes next, whatever IsModified was
            // left as.
            IsBackGestureAllowed = true;

            AppShell.PageClosing = null;
        }

        // 将输入控件绑定到 ViewModel 的属性
        private void ApplyBindings()
        {
            MachineNoEntry.SetBinding(Entry.TextProperty, nameof(WorkOrderApplicationViewModel.MachineNo));
            MachineModelEntry.SetBinding(Entry.TextProperty, nameof(WorkOrderApplicationViewModel.MachineModel));
            EndCustomerNameEntry.SetBinding(Entry.TextProperty, nameof(WorkOrderApplicationViewModel.EndCustomerName));
            ReportedByEntry.SetBinding(Entry.TextProperty, nameof(WorkOrderApplicationViewModel.ReportedBy));
            ReporterTelEntry.SetBinding(Entry.TextProperty, nameof(WorkOrderApplicationViewModel.ReporterTel));
            workOrderDatePicker.SetBinding(DatePicker.DateProperty, nameof(WorkOrderApplicationViewModel.ReportDate));
            workOrderTimePicker.SetBinding(TimePicker.TimeProperty, nameof(WorkOrderApplicationViewModel.ReportTime));
        }

        // **监听屏幕方向变化**
        private void OnMainDisplayInfoChanged(object sender, Xamarin.Essentials.DisplayInfoChangedEventArgs e)
        {
            WorkOrderInfoGridLayoutUpdate();
            RepairInfoGridLayoutUpdate();
            MachineInfoEntryLayoutUpdate();
        }

        /// <summary>
        /// Width is not positive before layout, so the image width is copied from itself once
        /// measured; otherwise it falls back to the machine-number entry's width.
        /// </summary>
        private void MachineInfoEntryLayoutUpdate()
        {
            MachineModelEntry.WidthRequest = MachineNoEntry.Width;

            if (MachineNumImage.Width > 0)
            {
                MachineModelEntry.WidthRequest = MachineNoEntry.Width;
                MachineNumImage.WidthRequest = MachineNumImage.Width;
            }
            else
            {
                MachineNumImage.WidthRequest = MachineNoEntry.Width;
            }
        }

        private void WorkOrderInfoGridLayoutUpdate()
        {
            // Grid width stays non-positive until layout has run, so nothing is resized before the
            // first measure.
            double width = WorkOrderInfoGrid.Width; 
            if (width > 0)
            {
                // 对于2列和3列布局，每列宽度为Grid宽度的一半减去间距
                // 确定内容区域宽度（先减去左右内边距）
                double contentWidth = WorkOrderInfoGrid.Width - WorkOrderInfoGrid.Padding.Left - WorkOrderInfoGrid.Padding.Right;

                // 再考虑列间距
                double columnSpacing = WorkOrderInfoGrid.ColumnSpacing;

                // 计算每列宽度
                double columnWidth = 0;

                // 根据列数计算每列宽度
                if (WorkOrderInfoGrid.ColumnDefinitions.Count == 3)
                {
                    // 三列布局 - 每列宽度是内容区域宽度的1/3减去间距的2/3
                    columnWidth = (contentWidth - (columnSpacing * 2)) / 3;
                }
                else if (WorkOrderInfoGrid.ColumnDefinitions.Count == 2)
                {
                    // 两列布局 - 每列宽度是内容区域宽度的1/2减去间距的1/2
                    columnWidth = (contentWidth - columnSpacing) / 2;
                }

                // 为输入框设置宽度请求
                if (columnWidth > 0)
                {
                    // Only visible EntryNoUnderline children are sized. Example: width 400,
                    // padding 10 per side and spacing 10 give a content width of 380, so three
                    // columns get (380-20)/3 = 120 and two get (380-10)/2 = 185. Any other column
                    // count leaves the width at 0 and no entry is changed.
                    foreach (var child in WorkOrderInfoGrid.Children)
                    {
                        if (child is QuadaFen.Controls.EntryNoUnderline)
                        {
                            var entry = (QuadaFen.Controls.EntryNoUnderline)child;

                            // 对于可见的输入框设置宽度
                            if (entry.IsVisible)
                            {
                                entry.WidthRequest = columnWidth;
                            }
                        }
                    }
                }
            }
        }

        // 优化计算方法，针对单列布局单独处理
        private void RepairInfoGridLayoutUpdate()
        {
            // Unlike the work-order grid, neither padding nor spacing is subtracted here, and
            // every EntryNoUnderline child gets the full width whether visible or not.
            if (RepairInfoGrid.Width > 0)
            {
                double gridWidth = RepairInfoGrid.Width;

                // 单列布局 - 每个控件占满宽度
                double columnWidth = gridWidth;

                foreach (var child in RepairInfoGrid.Children)
                {
                    if (child is QuadaFen.Controls.EntryNoUnderline)
                    {
                        var entry = (QuadaFen.Controls.EntryNoUnderline)child;
                        entry.WidthRequest = columnWidth;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the department-validation flag first so that a previous lookup's failure does not
        /// persist into this one.
        /// </summary>
        private async void Entry_TextUnfocused(object sender, EventArgs e)
        {
            _viewModel.IsWarrantyCardDeptValidationFail = false;

            string machineNo = _viewModel.MachineNo;

            // Empty or at least eight characters marks the number invalid until a card is found;
            // lengths 1 to 7 take the else branch, which clears related fields and shows the tip,
            // while lengths above 8 stop here with no lookup.
            if (string.IsNullOrEmpty(machineNo) || machineNo.Length >= 8)
            {
                _viewModel.ValidMachineNo = false;

                // Only exactly eight characters triggers the warranty-card lookup.
                if (!string.IsNullOrEmpty(machineNo) && machineNo.Length == 8)
                {
                    MachineNoEntryTips.IsVisible = false;

                    var serviceDepartments = _viewModel.ServiceDepartmentList;
                    if (serviceDepartments != null)
                    {
                        // The IDs of the currently loaded service departments decide whether the
                        // card's maintenance department may be adopted.
                        List<long> departmentIDList = serviceDepartments.Select(i => i.Id).ToList();
                        WarrantyCard warrantyCard = await Utility.GetWarrantyCardByMachineNo(machineNo);
                        if (warrantyCard != null)
                        {
                            _viewModel.ValidMachineNo = true;
                            _viewModel.MachineModel = warrantyCard.MachineModel;
                            _viewModel.EndCustomerName = warrantyCard.EndCustomerName;
                            _viewModel.PurchasingDate = warrantyCard.PickUpDate;
                            // For the one source value compared here, the existing contact person
                            // and telephone are kept instead of the card's alternative contact.
                            if (_viewModel.WorkOrderSource != "CC派工")
                            {
                                _viewModel.ContactPerson = warrantyCard.AlternativeContact;
                                _viewModel.ContactTel = warrantyCard.AlternativeContactTel;
                            }
                            _viewModel.WarrantyRegistrationNo = warrantyCard.WarrantyRegistrationNo;

                            // The department is adopted only if the card names one that is in the
                            // loaded list; the loop has no break, so the last item with a matching
                            // Id becomes the selection.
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

                                // A card without a department just clears the selection, while one
                                // naming a department outside the list also shows a toast and sets
                                // the failure flag.
                                if (warrantyCard.MaintenanceDept != null)
                                {
                                    await PopupToast.Display(AppResources.MachineBelongTips, null);
                                    _viewModel.IsWarrantyCardDeptValidationFail = true;
                                }
                            }
                        }
                        else
                        {
                            // No card for the number: related fields are cleared before the
                            // warning alert is shown.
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

        /// <summary>
        /// Resets only the model, customer name and department selection; contact, purchasing date,
        /// registration number and MaintenanceDept keep their values.
        /// </summary>
        private void ClearMachineNoRelatedInfo()
        {
            _viewModel.MachineModel = string.Empty;
            _viewModel.EndCustomerName = string.Empty;
            _viewModel.SelectedServiceDepartment = null;
        }

        /// <summary>
        /// On: the number, model and customer are set to "---", the number entry becomes read-only
        /// and its tips and image are hidden. Off: the fields are emptied and become editable
        /// again, with the required tip shown.
        /// </summary>
        private void OnToggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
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
                _viewModel.MachineModel = string.Empty;
                _viewModel.EndCustomerName = string.Empty;
                _viewModel.MachineNo = string.Empty;
                MachineNoEntry.IsReadOnly = false;
                MachineNumImage.IsVisible = true;
                MachineNoEntryRequiredTips.IsVisible = true;
                _viewModel.HasProductInfo = true;
            }

            // Either direction counts as an edit, so leaving the page afterwards goes through the
            // unsaved-data prompt.
            _viewModel.IsModified = true;
        }
    }
}
