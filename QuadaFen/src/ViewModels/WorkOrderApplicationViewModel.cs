/*
 * Drives a form that creates a work order. The constructor sets the report date and time to now
 * and starts loading service departments into ServiceDepartmentList. Submitting checks the
 * required fields. When HasProductInfo is set, it also checks the machine number's length,
 * ValidMachineNo and IsWarrantyCardDeptValidationFail as they currently stand. It then builds a
 * WorkOrder and hands it to the work order data store. On success it confirms, broadcasts a
 * refresh message, clears IsModified and navigates back; IsBusy and IsButtonEnabled cover the
 * whole submission.
 */
using System;
using QuadaFen.Models;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.Resources;
using Rg.Plugins.Popup.Services;
using QuadaFen.Views;

namespace QuadaFen.ViewModels
{
    public class WorkOrderApplicationViewModel : BaseViewModel
    {
        private readonly WorkOrderDataStore workOrderDataStore;
        private readonly ServiceDepartmentDataStore serviceDepartmentDataStore;
        /// <summary>
        /// Its Id becomes the work order's MaintenanceDept. OnSubmit reads it without a null check,
        /// so it must be set first; OnSubmitCommand ensures this through ValidateSubmit.
        /// </summary>
        private ServiceDepartment selectedServiceDepartment;
        private string machineNo;
        private string machineModel;
        private long? maintenanceDept;
        private bool isWarrantyCardDeptValidationFail;
        private string reportedBy;
        private string reporterTel;
        private string endCustomerName;
        private string constructionLocation;
        private string workOrderDescription;
        private bool validMachineNo;
        /// <summary>
        /// Starts true so the submit button works before any submission has run.
        /// </summary>
        private bool isButtonEnabled = true;

        /// <summary>
        /// Filled by InitializeAsync with one copied ServiceDepartment per department the data
        /// store returns.
        /// </summary>
        public ObservableCollection<ServiceDepartment> ServiceDepartmentList { get; set; }

        public ServiceDepartment SelectedServiceDepartment { get => selectedServiceDepartment; set => SetProperty(ref selectedServiceDepartment, value); }

        // machine no that user entered
        public string MachineNo { get => machineNo; set => SetProperty(ref machineNo, value); }
        public string MachineModel { get => machineModel; set => SetProperty(ref machineModel, value); }
        /// <summary>
        /// Copied unchanged into the work order.
        /// </summary>
        public string WarrantyRegistrationNo { get; set; }

        public long? MaintenanceDept { get => maintenanceDept; set => SetProperty(ref maintenanceDept, value); }
        public bool IsWarrantyCardDeptValidationFail { get => isWarrantyCardDeptValidationFail; set => SetProperty(ref isWarrantyCardDeptValidationFail, value); }
        public string ReportedBy { get => reportedBy; set => SetProperty(ref reportedBy, value); }
        public string ReporterTel { get => reporterTel; set => SetProperty(ref reporterTel, value); }
        /// <summary>
        /// Together with ReportTime this forms the submitted timestamp; ValidateSubmit requires
        /// both to be non-null.
        /// </summary>
        public DateTime? ReportDate { get; set; }
        public TimeSpan? ReportTime { get; set; }
        public string EndCustomerName { get => endCustomerName; set => SetProperty(ref endCustomerName, value); }
        public string ContactPerson { get; set; }
        public string ContactTel { get; set; }
        public DateTime? PurchasingDate { get; set; }
        public string ConstructionLocation { get => constructionLocation; set => SetProperty(ref constructionLocation, value); }
        public string WorkOrderDescription { get => workOrderDescription; set => SetProperty(ref workOrderDescription, value); }
        public string WorkOrderSource { get; set; }
        public Command SubmitCommand { get; }
        /// <summary>
        /// Chooses which branch ValidateSubmit and OnSubmitCommand take; true adds the machine
        /// number and model requirements.
        /// </summary>
        public bool HasProductInfo { get; set; }
        /// <summary>
        /// False from construction until OnSubmit first runs.
        /// </summary>
        public bool SubmittedFlag { get; set; }


        public bool ValidMachineNo { get => validMachineNo; set => SetProperty(ref validMachineNo, value); }

        public bool IsButtonEnabled { get => isButtonEnabled; set => SetProperty(ref isButtonEnabled, value); }

        /// <summary>
        /// With product info, machine number and model are also required. The description,
        /// department, report date and report time are always required.
        /// </summary>
        public bool ValidateSubmit()
        {
            // have product information
            if (HasProductInfo)
            {
                // Example: with HasProductInfo true, a filled machine number but a blank or
                // whitespace-only model gives false, whatever the other fields hold.
                if (!string.IsNullOrWhiteSpace(MachineNo)
                    && !string.IsNullOrWhiteSpace(MachineModel)
                    && !string.IsNullOrWhiteSpace(WorkOrderDescription)
                    && SelectedServiceDepartment != null
                    && ReportDate != null
                    && ReportTime != null
                    )
                {
                    return true;
                }
            }
            // no product information
            else
            {
                if (!string.IsNullOrWhiteSpace(WorkOrderDescription)
                    && SelectedServiceDepartment != null
                    && ReportDate != null
                    && ReportTime != null
                    )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Holds the department load started in the constructor; awaiting it shows when
        /// ServiceDepartmentList is filled, and any error from the data store surfaces through this
        /// task.
        /// </summary>
        public Task Initialization { get; private set; }

        protected async Task InitializeAsync()
        {

            Logger.o.Info("WorkOrderApplicationViewModel.InitializeAsync");

            foreach (var sd in await serviceDepartmentDataStore.GetItemsAsync())
            {
                // Only Id, DepartmentCode and DepartmentName are copied into the new object.
                var obj = new ServiceDepartment
                {
                    Id = sd.Id,
                    DepartmentCode = sd.DepartmentCode,
                    DepartmentName = sd.DepartmentName
                };

                ServiceDepartmentList.Add(obj);
            }
            // Loading the department list sets properties, so the form is marked unmodified again
            // once it finishes.
            IsModified = false;
        }

        public WorkOrderApplicationViewModel()
        {
            Logger.o.Info("WorkOrderApplicationViewModel()");

            SubmittedFlag = false;

            #region Set default for report information
            // Today's date at midnight, so subtracting it from now leaves only the time of day.
            ReportDate = DateTime.Now.Date;
            // Time of day, for example 14:05 when now is 14:05 today; OnSubmit adds it back to
            // ReportDate.
            ReportTime = DateTime.Now - ReportDate;
            #endregion

            workOrderDataStore = Utility.GetWorkOrderDataStore();
            serviceDepartmentDataStore = Utility.GetServiceDepartmentDataStore();
            ServiceDepartmentList = new ObservableCollection<ServiceDepartment>();
            // The load is started but not awaited, so the constructor returns while
            // ServiceDepartmentList may still be empty.
            Initialization = InitializeAsync();

            SubmitCommand = new Command(OnSubmitCommand);
        }

        /// <summary>
        /// async void: exceptions here are not observed by a caller. The button is off for the
        /// whole run and is turned back on at the end on every path that returns normally.
        /// </summary>
        private async void OnSubmitCommand()
        {
            // Both flags are set before any await, so the button is off before the first popup or
            // request.
            IsBusy = true;
            IsButtonEnabled = false;
            // if have product information
            if (HasProductInfo)
            {
                // Machine numbers shorter than 8 characters are rejected before the lookup and
                // ownership checks are consulted.
                if (string.IsNullOrWhiteSpace(MachineNo) || MachineNo.Length < 8)
                {
                    // Example: a 7-character machine number shows this tip, and the lookup and
                    // ownership flags are not consulted.
                    await PopupToast.Display(AppResources.MachineNoSubmitTips);
                }
                // if machine no is valid
                else if (ValidMachineNo)
                {
                    // if machine ownership check passed
                    if (!IsWarrantyCardDeptValidationFail)
                    {
                        // Reached only after length, lookup and ownership checks have passed, so
                        // this adds the field requirements of the product-info branch.
                        if (ValidateSubmit())
                        {
                            // On a false result there is no message and the page stays open, with
                            // the button enabled again.
                            if (await OnSubmit())
                            {
                                await PopupAlert.Display(AppResources.Submittedsuccessfully, AppResources.Created, AppResources.Confirm);
                                // Tells list pages to refresh; the sender is the class name and
                                // the message is "RefreshList".
                                MessagingCenter.Send(nameof(WorkOrderApplicationViewModel), "RefreshList");
                                // Cleared before navigating back so the page is not held as having
                                // unsaved changes.
                                IsModified = false;
                                await Shell.Current.GoToAsync("..");
                            }
                        }
                        else
                        {
                            await PopupAlert.Display(AppResources.SubmitFailed, AppResources.FillAll, AppResources.Return);
                        }
                    }
                    else
                    {
                        // Shown when the machine number was found but the ownership check failed.
                        await PopupToast.Display(AppResources.MachineBelongTips);
                    }
                }
                else
                {
                    // Shown when the machine number passed the length check but ValidMachineNo is
                    // false.
                    await PopupToast.Display(AppResources.CannotFind);
                }
            }
            // if no product information
            else
            {
                // Without product info there is no machine number check; only the common required
                // fields are validated.
                if (ValidateSubmit())
                {
                    if (await OnSubmit())
                    {
                        await PopupAlert.Display(AppResources.Submittedsuccessfully, AppResources.Created, AppResources.Confirm);
                        MessagingCenter.Send(nameof(WorkOrderApplicationViewModel), "RefreshList");
                        IsModified = false;
                        await Shell.Current.GoToAsync("..");
                    }
                }
                else
                {
                    await PopupAlert.Display(AppResources.SubmitFailed, AppResources.FillAll, AppResources.Return);
                }
            }
            // Runs after every branch, including success after navigating back and each failure
            // popup.
            IsBusy = false;
            IsButtonEnabled = true;
        }

        /// <summary>
        /// Builds the WorkOrder from the form fields and returns the data store's result, which
        /// OnSubmitCommand uses to decide between closing the page and staying on it.
        /// </summary>
        public async Task<bool> OnSubmit()
        {
            Logger.o.Info("WorkOrderApplicationViewModel.OnSubmit");
            
            // Set before the request, so it stays true even when AddItemAsync reports failure.
            SubmittedFlag = true;

            // The value "---" in machine number, model or end customer name is sent as an empty
            // string; for example, MachineNo "---" becomes "". Other values pass through
            // unchanged.
            WorkOrder workOrder = new WorkOrder
            {
                MachineNo = ("---".Equals(MachineNo)) ? string.Empty : MachineNo,
                MachineModel = ("---".Equals(MachineModel)) ? string.Empty : MachineModel,
                EndCustomerName = ("---".Equals(EndCustomerName)) ? string.Empty : EndCustomerName,
                WorkOrderDescription = WorkOrderDescription,
                MaintenanceDept = SelectedServiceDepartment.Id,
                ReportedBy = ReportedBy,
                ReporterTel = ReporterTel,
                ReportTime = (ReportDate + ReportTime),
                WorkOrderStatus = 0,    
                WorkHour = 0,
                WarrantyRegistrationNo = WarrantyRegistrationNo,
                ConstructionLocation = ConstructionLocation,
                PurchasingDate = PurchasingDate,
                ContactPerson = ContactPerson,
                ContactTel = ContactTel,
                OnSiteOrNot = "Y",
                OfflineApproved = true
            };
            
            // Logs the purchasing date before sending; a null date logs as an empty string.
            Logger.o.Info($"WorkOrderApplicationViewModel.OnSubmit.purchasingDate: {PurchasingDate.ToString()}");

            // The work order is passed as built; no retry is made here on failure.
            return await workOrderDataStore.AddItemAsync(workOrder);
        }

        /// <summary>
        /// Only logs; the form keeps its values and the department list when the page appears
        /// again.
        /// </summary>
        public void OnAppearing()
        {
            Logger.o.Info("WorkOrderApplicationViewModel.OnAppearing");
        }

    }
}
