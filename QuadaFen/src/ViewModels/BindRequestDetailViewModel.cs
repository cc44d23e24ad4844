/*
 * Backs the detail page for one bind request. It loads the request by id from the equipment data
 * store into flat bindable properties, and fetches a pickable end-customer list when the request
 * has no customer. It submits an approve (status "10") or reject (status "20") update built from
 * the current property values. Loads are serialized by runningSemaphore, whose zero-timeout Wait
 * makes any overlapping load return at once. After a successful submit it broadcasts a RefreshList
 * message that BindRequestListViewModel filters on, hides the action buttons and navigates back
 * one page.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime;

using Xamarin.Essentials;
using Xamarin.Forms;

using QuadaFen.Api.Dto;
using QuadaFen.Models;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.Views;
using QuadaFen.Resources;

namespace QuadaFen.ViewModels
{
    public class BindRequestDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Guards LoadBindRequestById; Wait(0) never blocks, so a caller arriving while a load is
        /// in progress returns without loading.
        /// </summary>
        private readonly SemaphoreSlim runningSemaphore = new SemaphoreSlim(1);
        private readonly EquipmentDataStore equipmentDataStore;
        /// <summary>
        /// Cleared while an approve or reject submission runs and restored in its finally block, so
        /// the buttons cannot start a second submission in the meantime.
        /// </summary>
        private bool isButtonEnabled = true;
        /// <summary>
        /// True only when the loaded request's status maps to id "30"; set to false after a
        /// successful submit.
        /// </summary>
        private bool isButtonVisible;
        /// <summary>
        /// True only when the loaded request has no customer and its status maps to id "30";
        /// CustomerTapped does nothing while this is false.
        /// </summary>
        private bool isCustomerEditable;
        public Command ApproveCommand { get; }
        public Command RejectCommand { get; }

        public bool IsButtonEnabled
        {
            get
            {
                return this.isButtonEnabled;
            }
            set
            {
                this.SetProperty(ref this.isButtonEnabled, value);
            }
        }

        public bool IsButtonVisible
        {
            get
            {
                return this.isButtonVisible;
            }
            set
            {
                this.SetProperty(ref this.isButtonVisible, value);
            }
        }

        public bool IsCustomerEditable
        {
            get
            {
                return this.isCustomerEditable;
            }
            set
            {
                this.SetProperty(ref this.isCustomerEditable, value);
            }
        }

        /// <summary>
        /// Filled with one unchecked, visible MultPickerItem per end customer when the loaded
        /// request has no customer, and passed as the same instance to CustomerPickerPage.
        /// </summary>
        public FullyObservableCollection<MultPickerItem> CustomerList { get; set; }

        public BindRequestDetailViewModel(long id)
        {
            Logger.o.Info($"BindRequestDetailViewModel() BoundId={id}");

            // Assigning BoundId runs its setter, which starts LoadBindRequestById without awaiting
            // it. InitializeAsync below starts a second load, which returns immediately if the
            // first still holds runningSemaphore.
            this.BoundId = id;

            Title = AppResources.BindRequestDetailTitle;
            equipmentDataStore = Utility.GetEquipmentDataStore();
            // Detail is never replaced by a load; only its CustomerName and CustomerId are
            // written, and these feed the approve check and the CustomerBelonged field of the
            // update.
            this.Detail = new BindRequestDetail();
            this.CustomerList = new FullyObservableCollection<MultPickerItem>();

            Initialization = InitializeAsync();

            ApproveCommand = new Command(ApproveCommandFunction);
            RejectCommand = new Command(RejectCommandFunction);
        }

        /// <summary>
        /// Holds the task of the first load so callers can await its completion.
        /// </summary>
        public Task Initialization { get; private set; }

        protected async Task InitializeAsync()
        {
            Logger.o.Info("BindRequestDetailViewModel.InitializeAsync");
            await LoadBindRequestById(this.BoundId);
        }

        public BindRequestDetail Detail
        {
            get
            {
                return this.detail;
            }
            set
            {
                this.SetProperty(ref this.detail, value);
            }
        }

        public long BoundId
        {
            get
            {
                return this.boundId;
            }
            set
            {
                this.SetProperty(ref this.boundId, value);
                // The load starts on every assignment, even when SetProperty found the value
                // unchanged, and is not awaited. When LoadBindRequestById itself assigns BoundId,
                // this nested call finds the semaphore held and returns.
                LoadBindRequestById(value);
            }
        }

        public string Dealer
        {
            get
            {
                return this.dealer;
            }
            set
            {
                this.SetProperty(ref this.dealer, value);
            }
        }

        public string SerialNumber
        {
            get
            {
                return this.serialNumber;
            }
            set
            {
                this.SetProperty(ref this.serialNumber, value);
            }
        }

        public string Model
        {
            get
            {
                return this.model;
            }
            set
            {
                this.SetProperty(ref this.model, value);
            }
        }

        public string NameNote
        {
            get
            {
                return this.nameNote;
            }
            set
            {
                this.SetProperty(ref this.nameNote, value);
            }
        }

        public string EquipmentType
        {
            get
            {
                return this.equipmentType;
            }
            set
            {
                this.SetProperty(ref this.equipmentType, value);
            }
        }

        public string OrderType
        {
            get
            {
                return this.orderType;
            }
            set
            {
                this.SetProperty(ref this.orderType, value);
            }
        }

        public string Organization
        {
            get
            {
                return this.organization;
            }
            set
            {
                this.SetProperty(ref this.organization, value);
            }
        }

        public bool BoundStatus
        {
            get
            {
                return this.boundStatus;
            }
            set
            {
                this.SetProperty(ref this.boundStatus, value);
            }
        }

        public DateTime? PurchasingDate
        {
           get
            {
                return this.purchasingDate;
            }
            set
            {
                this.SetProperty(ref this.purchasingDate, value);
            }
        }

        public string Industry
        {
            get
            {
                return this.industry;
            }
            set
            {
                this.SetProperty(ref this.industry, value);
            }
        }

        public bool SecondHand
        {
            get
            {
                return this.secondHand;
            }
            set
            {
                this.SetProperty(ref this.secondHand, value);
            }
        }

        public string PreviousDealer
        {
            get
            {
                return this.previousDealer;
            }
            set
            {
                this.SetProperty(ref this.previousDealer, value);
            }
        }

        public string Applicant
        {
            get
            {
                return this.applicant;
            }
            set
            {
                this.SetProperty(ref this.applicant, value);
            }
        }

        public string ApprovalType
        {
            get
            {
                return this.approvalType;
            }
            set
            {
                this.SetProperty(ref this.approvalType, value);
            }
        }

        public DateTime? RequestDate
        {
            get
            {
                return this.requestDate;
            }
            set
            {
                this.SetProperty(ref this.requestDate, value);
            }
        }

        public string Customer
        {
            get
            {
                return this.customer;
            }
            set
            {
                this.SetProperty(ref this.customer, value);
            }
        }

        public string ApprovalStatusId
        {
            get
            {
                // The getter recomputes the id from ApprovalStatus on every read and stores it in
                // the backing field without raising PropertyChanged, so a value assigned through
                // the setter is replaced at the next read.
                return this.approvalStatusId = Utility.GetBindRequestStatusIdByName(this.ApprovalStatus);
            }
            set
            {
                this.SetProperty(ref this.approvalStatusId, value);
            }
        }

        public string ApprovalStatus
        {
            get
            {
                return this.approvalStatus;
            }
            set
            {
                this.SetProperty(ref this.approvalStatus, value);
            }
        }

        public string ApproverTel
        {
            get
            {
                return this.approverTel;
            }
            set
            {
                this.SetProperty(ref this.approverTel, value);
            }
        }

        public string AdministratorTel
        {
            get
            {
                return this.administratorTel;
            }
            set
            {
                this.SetProperty(ref this.administratorTel, value);
            }
        }

        public string Approver
        {
            get
            {
                return this.approver;
            }
            set
            {
                this.SetProperty(ref this.approver, value);
            }
        }

        public DateTime? ApprovalDate
        {
            get
            {
                return this.approvalDate;
            }
            set
            {
                this.SetProperty(ref this.approvalDate, value);
            }
        }

        public string Comments
        {
            get
            {
                return this.comments;
            }
            set
            {
                this.SetProperty(ref this.comments, value);
            }
        }

        public async Task LoadBindRequestById(long boundId)
        {
            Logger.o.Info("BindRequestDetailViewModel.LoadBindRequestById");

            // Returns at once, before the refreshing popup is shown, when another load holds the
            // semaphore.
            if (!runningSemaphore.Wait(0)) return;
            await PopupRefreshing.DisplayAsync();
            try
            {
                this.IsBusy = true;
                BindRequestDetail detail = await equipmentDataStore.GetBindRequestByBoundId(boundId);
                // A null result leaves every property as it was; only the busy flag, the popup and
                // the semaphore are reset in finally.
                if (detail != null)
                {
                    // The customer fields are written into the existing Detail instance.
                    // Detail.CustomerName is what ApproveCommandFunction checks, and
                    // Detail.CustomerId is what UpdateBindRequest submits.
                    Detail.CustomerName = detail.Customer;
                    Detail.CustomerId = detail.CustomerCode;

                    // Assigning BoundId re-enters LoadBindRequestById through the setter; that
                    // call cannot take the semaphore and returns without loading.
                    this.BoundId = detail.Id;
                    this.Dealer = detail.Dealer;
                    this.SerialNumber = detail.SerialNumber;
                    this.Model = detail.Model;
                    this.NameNote = detail.NameNote;
                    this.EquipmentType = detail.EquipmentType;
                    this.OrderType = detail.OrderType;
                    this.Organization = detail.Organization;
                    this.BoundStatus = detail.BoundStatus;
                    this.PurchasingDate = detail.PurchasingDate;
                    this.Industry = detail.Industry;
                    this.SecondHand = detail.SecondHand;
                    this.PreviousDealer = detail.PreviousDealer;
                    this.Applicant = detail.Applicant;
                    this.ApprovalType = detail.ApprovalType;
                    this.RequestDate = detail.RequestDate;
                    this.Customer = detail.Customer;
                    this.ApprovalStatus = detail.ApprovalStatus;
                    this.ApproverTel = detail.ApproverTel;
                    this.AdministratorTel = detail.AdministratorTel;
                    this.Approver = detail.Approver;
                    this.ApprovalDate = detail.ApprovalDate;
                    this.Comments = detail.Comments;
                    // Both flags depend on the status mapping to id "30". An empty Customer with
                    // that status makes the customer editable and the buttons visible. A filled
                    // Customer with that status shows the buttons but keeps the customer fixed.
                    this.IsCustomerEditable = string.IsNullOrEmpty(this.Customer) && (Utility.GetBindRequestStatusIdByName(ApprovalStatus) == "30");
                    this.IsButtonVisible = (Utility.GetBindRequestStatusIdByName(ApprovalStatus) == "30");

                    // The ApprovalStatusId getter derives the id from the ApprovalStatus just set;
                    // a non-empty id appends the page-type label to the title after a hyphen.
                    if(!string.IsNullOrEmpty(this.ApprovalStatusId))
                    {
                        this.Title = AppResources.BindRequestDetailTitle + "-" + Utility.GetBindrequestPageType(this.ApprovalStatusId);
                    }

                    // The end-customer list is fetched only when the request has no customer. Each
                    // customer is appended to the existing CustomerList, and each item keeps its
                    // source object in ReferredObject.
                    if (string.IsNullOrEmpty(detail.Customer))
                    {
                        var CustomerList = await equipmentDataStore.GetEndCustomerList();

                        if (CustomerList != null)
                        {
                            foreach (var customer in CustomerList)
                            {
                                var item = new MultPickerItem
                                {
                                    IsChecked = false,
                                    IsVisible = true,
                                    Id = customer.Id,
                                    Text = customer.EndCustomerName,
                                    ReferredObject = customer,
                                };
                                this.CustomerList.Add(item);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while fetching or mapping is logged and swallowed; properties
                // already assigned before the failure keep their new values.
                Logger.o.Error(ex);
            }
            finally
            {
                // Cleanup runs on every path after the try block is entered, clearing the busy
                // flag and closing the popup before the semaphore is released.
                this.IsBusy = false;
                Logger.o.Info("BINDREQUEST:PopupRefreshing.Close");
                await PopupRefreshing.Close();
                runningSemaphore.Release();
            }
            return;
        }

        public async Task<bool> UpdateBindRequest(string approvalStatus)
        {
            Logger.o.Info($"BindRequestDetailViewModel.UpdateBindRequest() BoundId={BoundId}");

            // Builds the update from the current state: the requested status, the id,
            // Detail.CustomerId as the owning customer, and the approver phone and comments as
            // typed. The data store's boolean result is returned as is.
            EQBindRequest dto = new EQBindRequest()
            {
                Id = this.BoundId,
                ApprovalStatus = approvalStatus,
                CustomerBelonged = Detail.CustomerId,
                ApproverContactNo = this.ApproverTel,
                ApprovalComments = this.Comments,
            };

            return await equipmentDataStore.UpdateBindRequest(dto);
        }

        /// <summary>
        /// Backing fields for the bindable properties above; each setter writes through
        /// SetProperty.
        /// </summary>
        BindRequestDetail detail;
        long boundId;
        string dealer;
        string serialNumber;
        string model;
        string nameNote;
        string equipmentType;
        string orderType;
        string organization;
        bool boundStatus;
        DateTime? purchasingDate;
        string industry;
        bool secondHand;
        string previousDealer;
        string applicant;
        string approvalType;
        DateTime? requestDate;
        string customer;
        string approvalStatusId;
        string approvalStatus;
        string approverTel;
        string administratorTel;
        string approver;
        DateTime? approvalDate;
        string comments;

        private async void ApproveCommandFunction()
        {
            Logger.o.Info("BindRequestDetailViewModel.ApproveCommandFunction");
            // Runs as an async void command handler. It disables the buttons for the whole
            // submission and re-enables them in finally, whatever the outcome.
            this.IsButtonEnabled = false;
            await PopupRefreshing.DisplayAsync();
            try
            {
                // Approval requires a customer name on Detail; without one an alert is shown and
                // nothing is sent.
                if (!string.IsNullOrEmpty(Detail.CustomerName))
                {
                    // Status "10" is sent for approval. If the store returns false, no message is
                    // shown and the page stays open.
                    if (await this.UpdateBindRequest("10"))
                    {
                        Logger.o.Info("BINDREQUEST:PopupRefreshing.Close");
                        // The popup is closed before the success alert is displayed; finally
                        // closes it again.
                        await PopupRefreshing.Close();
                        await PopupAlert.Display(AppResources.Submittedsuccessfully, "", AppResources.Close, true);

                        //刷新BindRequestListViewModel
                        MessagingCenter.Send("BindRequestListViewModel", "RefreshList");

                        // The RefreshList message above carries the string that the list view
                        // model compares before reloading. The action flags are then cleared so
                        // this page offers nothing more before it navigates back.
                        this.IsCustomerEditable = false;
                        this.IsButtonVisible = false;
                        // ".." navigates back one level in the Shell stack.
                        await Shell.Current.GoToAsync("..");
                    }
                }
                else
                {
                    await PopupAlert.Display(AppResources.SubmitFailed, AppResources.BindRequestCustomerRequired, AppResources.Return, true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions from the update, alerts or navigation are only logged; the user sees
                // no alert for them.
                Logger.o.Error(ex);
            }
            finally
            {
                Logger.o.Info("BINDREQUEST:PopupRefreshing.Close");
                await PopupRefreshing.Close();
                this.IsButtonEnabled = true;
            }
        }

        private async void RejectCommandFunction()
        {
            Logger.o.Info("BindRequestDetailViewModel.RejectCommandFunction");
            this.IsButtonEnabled = false;
            await PopupRefreshing.DisplayAsync();
            try
            {
                // Rejection requires comments first and then an approver phone number; each
                // missing field gets its own alert, and nothing is sent.
                if (!string.IsNullOrEmpty(Comments))
                {
                    if(!string.IsNullOrEmpty(ApproverTel))
                    {
                        // Status "20" is sent for rejection. If the store returns false, no
                        // message is shown and the page stays open.
                        if (await this.UpdateBindRequest("20"))
                        {
                            Logger.o.Info("BINDREQUEST:PopupRefreshing.Close");
                            await PopupRefreshing.Close();
                            await PopupAlert.Display(AppResources.Submittedsuccessfully, "", AppResources.Close, true);

                            //刷新BindRequestListViewModel
                            MessagingCenter.Send("BindRequestListViewModel", "RefreshList");

                            this.IsCustomerEditable = false;
                            this.IsButtonVisible = false;
                            await Shell.Current.GoToAsync("..");
                        }
                    }
                    else
                    {
                        await PopupAlert.Display(AppResources.SubmitFailed, AppResources.BindRequestApproverTelRequired, AppResources.Return, true);
                        // Returning here still runs the finally block, so the popup is closed and
                        // the buttons are re-enabled.
                        return;
                    }
                }
                else
                {
                    await PopupAlert.Display(AppResources.SubmitFailed, AppResources.BindRequestCommentsRequired, AppResources.Return, true);
                }
            }
            catch (Exception ex)
            {
                Logger.o.Error(ex);
            }
            finally
            {
                Logger.o.Info("BINDREQUEST:PopupRefreshing.Close");
                await PopupRefreshing.Close();
                this.IsButtonEnabled = true;
            }
        }

        public Command<BindRequestDetail> CustomerTapped
        {
            get
            {
                // A new Command is created on each read of this property; the handler ignores a
                // null item and does nothing unless IsCustomerEditable is true.
                return new Command<BindRequestDetail>(
                    async (BindRequestDetail item) =>
                    {
                        Logger.o.Info("BindRequestDetailViewModel.CustomerTapped");
                        if (item != null)
                        {
                            if (this.IsCustomerEditable == false)
                            {
                                return;
                            }

                            // The picker page receives the tapped detail and this view model's own
                            // CustomerList instance rather than a copy.
                            await Shell.Current.Navigation
                                .PushAsync(new CustomerPickerPage(item, this.CustomerList));
                        }
                    });
            }
        }
    }
}
