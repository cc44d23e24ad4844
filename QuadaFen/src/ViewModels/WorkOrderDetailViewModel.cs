/*
 * Loads one work order with its visits (segments) from the work order data store and exposes it as
 * bindable fields, in an edit mode or an execution mode chosen from the page type text. The
 * constructor builds the collections and commands and starts LoadWorkOrderNo, which fills the
 * fields, history rows, pick lists, picture sets and the visit list, and sets the flags for what
 * may be changed. Most submit and status handlers mark busy, open the refresh popup, validate,
 * call a store method, report the result, close the popup and go back on success. The execution
 * steps share Pictures, PartInfoList, CurrentLocation and WorkOrderSegmentNo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadaFen.Api.Dto;
using QuadaFen.Models;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.Views;
using Xamarin.Forms;

using QuadaFen.Resources;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using System.Collections.ObjectModel;
using QuadaFen.Api;
using Rg.Plugins.Popup.Pages;
using System.Threading;

namespace QuadaFen.ViewModels
{
    /// <summary>
    /// View model behind the work order detail page; one instance serves editing, dispatching and
    /// executing an order, with the mode chosen by the page type passed to the constructor.
    /// </summary>
    public class WorkOrderDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Taken once from Utility in the constructor and used by the load and by every submit
        /// helper below; the depart step asks Utility for the store again instead of using this
        /// field.
        /// </summary>
        private readonly WorkOrderDataStore workOrderDataStore;

        /// <summary>
        /// Scanned part records per visit number, copied from the loaded order. OnAssign sends a
        /// fresh record for each entry, but each record still shares the original inner
        /// PartInfoList object rather than a copy of it.
        /// </summary>
        public FullyObservableCollection<PartScanInfo> PartScanInfoList { get; set; }

        /// <summary>
        /// Parts of the visit being executed only. The load fills it for the visit matching
        /// WorkOrderSegmentNo, scans add or update rows, and the regular finish step empties it
        /// when it switches to the next visit.
        /// </summary>
        public FullyObservableCollection<PartInfo> PartInfoList { get; set; }
        /// <summary>
        /// Visits shown on the page. Edit mode holds a copy of every loaded visit and puts new ones
        /// at index 0; execution mode holds just the current visit, which the finish step can
        /// replace with the next one.
        /// </summary>
        public FullyObservableCollection<WorkOrderSegment> WorkOrderSegmentList { get; set; }
        /// <summary>
        /// Not bound: a plain list holding the same member objects as ServiceMemberList, passed
        /// unchanged to ServiceMemberPage. A null value is the signal that no member list was
        /// loaded.
        /// </summary>
        List<ServiceMember> AvailableServiceMembers { get; set; }
        /// <summary>
        /// Service types offered to new visits. For maintenance orders it keeps only the ids inside
        /// the MinServiceType/MaxServiceType window; for every other type it keeps the whole list
        /// from the loaded order.
        /// </summary>
        public ObservableCollection<ServiceType> ServiceTypeList { get; set; }
        public ObservableCollection<ServiceMember> ServiceMemberList { get; set; }
        /// <summary>
        /// Filled only in edit mode, one editable picture set per loaded visit; the execution steps
        /// read and upload Pictures instead.
        /// </summary>
        public ObservableCollection<FaultPictures> FaultPicturesList { get; set; }
        /// <summary>
        /// Holds copies of the order's departments. SelectedServiceDepartment is picked from these
        /// copies during the load, and its Id is what OnAssign and OnUpdate send as the maintenance
        /// department.
        /// </summary>
        public ObservableCollection<ServiceDepartment> ServiceDepartmentList { get; set; }
        private ServiceDepartment selectedServiceDepartment;
        public ServiceDepartment SelectedServiceDepartment { get { return selectedServiceDepartment; } set { SetProperty(ref selectedServiceDepartment, value); } }
        /// <summary>
        /// History rows in the order the load appends them; IsTop on a row is true when its status
        /// equals WorkOrderStatusId, marking the row that matches the current state.
        /// </summary>
        public ObservableCollection<WorkOrderLogInfo> WorkOrderLogInfoList { get; set; }
        private string workOrderNo;
        /// <summary>
        /// Order number from the constructor; the load and every store call key on it, while
        /// WorkOrderNumber is the header text that may show a visit number instead.
        /// </summary>
        public string WorkOrderNo { get { return workOrderNo; } set { workOrderNo = value; SetProperty(ref workOrderNo, value); } }
        /// <summary>
        /// Page type text from the caller. The load compares it with fixed strings and passes it to
        /// Utility.IsEditableWorkOrder and IsExcutableWorkOrder, so the exact text decides the
        /// mode, the edit flags and which store read is used.
        /// </summary>
        public string PageType { get; set; }
        /// <summary>
        /// Full number of the visit being executed. When empty at load, execution mode falls back
        /// to a visit in status 3, and OnUpdateSegmentItem to the first listed visit. The finish
        /// step and the OnEndingCommand loop reassign it.
        /// </summary>
        public string WorkOrderSegmentNo { get; set; }
        /// <summary>
        /// Short visit number that the part scan request sends. Set during the load only when a
        /// scanned-part record matches the current visit, and by the finish step when it moves on,
        /// so it can still be null when scanning starts.
        /// </summary>
        public string SegNo { get; set; }
        private string workOrderNumber;
        /// <summary>
        /// Header number: the order number once the load fills it, replaced in execution mode by
        /// the current visit's full number, and by the next visit's number after a regular finish.
        /// </summary>
        public string WorkOrderNumber
        {
            get
            {
                return workOrderNumber;
            }
            set
            {
                SetProperty(ref workOrderNumber, value);
            }
        }
        private int? minServiceType;
        /// <summary>
        /// Exclusive lower bound of the service type window for maintenance orders. Comparisons
        /// with a nullable int are lifted, so a null bound makes every range comparison false; the
        /// load replaces null with -1 so ids from 0 up can pass.
        /// </summary>
        public int? MinServiceType
        {
            get
            {
                return minServiceType;
            }
            set
            {
                SetProperty(ref minServiceType, value);
            }
        }
        private int? maxServiceType;
        /// <summary>
        /// Inclusive upper bound of the same window, 9999 when the order has none. When it is not
        /// above MinServiceType, the range test passes nothing and the offered list is the single
        /// type whose id equals this value. Example: min 4 and max 4 offer only type 4.
        /// </summary>
        public int? MaxServiceType
        {
            get
            {
                return maxServiceType;
            }
            set
            {
                SetProperty(ref maxServiceType, value);
            }
        }
        private string workOrderStatus;
        /// <summary>
        /// Status name for display. In execution mode the load overwrites the order's status name
        /// with the current visit's status name.
        /// </summary>
        public string WorkOrderStatus
        {
            get
            {
                return workOrderStatus;
            }
            set
            {
                SetProperty(ref workOrderStatus, value);
            }
        }
        private int workOrderStatusId;
        /// <summary>
        /// Numeric status behind IsTop on history rows and the part scan button. Execution mode
        /// replaces the order status with the current visit's WorkStatusId, so the button follows
        /// the visit rather than the order.
        /// </summary>
        public int WorkOrderStatusId
        {
            get
            {
                return workOrderStatusId;
            }
            set
            {
                SetProperty(ref workOrderStatusId, value);
            }
        }

        private string machineNo;
        /// <summary>
        /// Holds "---" when the order has no product info. With product info, each submit handler
        /// needs at least 8 characters here before any other check runs; OnAssign and OnUpdate turn
        /// "---" into an empty string.
        /// </summary>
        public string MachineNo
        {
            get
            {
                return machineNo;
            }
            set
            {
                SetProperty(ref machineNo, value);
            }
        }
        /// <summary>
        /// Checked by ValidateSubmit only when NoProductInfo is false; set to "---" by the load for
        /// orders without product info.
        /// </summary>
        private string machineModel;
        public string MachineModel
        {
            get
            {
                return machineModel;
            }
            set
            {
                SetProperty(ref machineModel, value);
            }
        }

        /// <summary>
        /// Plain auto-property: setting it raises no change notification. OnAssign and OnUpdate
        /// both send it unchanged.
        /// </summary>
        public string WarrantyRegistrationNo { get; set; }
        /// <summary>
        /// Loaded from the order and sent by OnUpdate only; OnAssign does not include the dealer.
        /// </summary>
        public string Dealer { get; set; }

        private long? maintenanceDept;
        /// <summary>
        /// Department id as loaded, used to find SelectedServiceDepartment. Both submit helpers
        /// send SelectedServiceDepartment.Id, so changing this value alone alters nothing that is
        /// sent.
        /// </summary>
        public long? MaintenanceDept
        {
            get
            {
                return maintenanceDept;
            }
            set
            {
                SetProperty(ref maintenanceDept, value);
            }
        }
        private string reportedBy;
        /// <summary>
        /// With ReporterTel, the second pair ValidateContact accepts when the contact pair is
        /// incomplete.
        /// </summary>
        public string ReportedBy
        {
            get
            {
                return reportedBy;
            }
            set
            {
                SetProperty(ref reportedBy, value);
            }
        }
        private string reporterTel;
        public string ReporterTel
        {
            get
            {
                return reporterTel;
            }
            set
            {
                SetProperty(ref reporterTel, value);
            }
        }

        private DateTime reportDate;
        /// <summary>
        /// Date part of the report time, set from Date so its time of day is midnight. OnAssign and
        /// OnUpdate add ReportTime to it; when the order had no report time both parts keep their
        /// defaults and the sum is DateTime.MinValue.
        /// </summary>
        public DateTime ReportDate
        {
            get
            {
                return reportDate;
            }
            set
            {
                SetProperty(ref reportDate, value);
            }
        }

        private TimeSpan reportTime;
        /// <summary>
        /// Time-of-day part edited apart from the date; it is joined to ReportDate only when the
        /// order is sent, never stored joined in this class.
        /// </summary>
        public TimeSpan ReportTime
        {
            get
            {
                return reportTime;
            }
            set
            {
                SetProperty(ref reportTime, value);
            }
        }

        /// <summary>
        /// Loaded from the order but not sent by OnAssign or OnUpdate.
        /// </summary>
        public string EndCustomerCode { get; set; }

        private string endCustomerName;
        /// <summary>
        /// Shown as "---" for orders without product info; both submit helpers send "---" back as
        /// an empty string, so the placeholder does not reach the store.
        /// </summary>
        public string EndCustomerName
        {
            get
            {
                return endCustomerName;
            }
            set
            {
                SetProperty(ref endCustomerName, value);
            }
        }
        private string contactPerson;
        /// <summary>
        /// With ContactTel, the first pair ValidateContact checks; a complete pair here is enough
        /// even if the reporter fields are empty.
        /// </summary>
        public string ContactPerson
        {
            get
            {
                return contactPerson;
            }
            set
            {
                SetProperty(ref contactPerson, value);
            }
        }
        private string contactTel;
        public string ContactTel
        {
            get
            {
                return contactTel;
            }
            set
            {
                SetProperty(ref contactTel, value);
            }
        }

        /// <summary>
        /// Logged and passed through by the load, OnAssign and OnUpdate; a null date stays null in
        /// each.
        /// </summary>
        private DateTime? purchasingDate;
        public DateTime? PurchasingDate
        {
            get
            {
                return purchasingDate;
            }
            set
            {
                SetProperty(ref purchasingDate, value);
            }
        }
        private string constructionLocation;
        public string ConstructionLocation
        {
            get
            {
                return constructionLocation;
            }
            set
            {
                SetProperty(ref constructionLocation, value);
            }
        }
        private string workOrderDescription;
        /// <summary>
        /// Required by ValidateSubmit on both of its paths, so no handler that calls it can send an
        /// order without a description. Whitespace alone counts as missing.
        /// </summary>
        public string WorkOrderDescription
        {
            get
            {
                return workOrderDescription;
            }
            set
            {
                SetProperty(ref workOrderDescription, value);
            }
        }
        public string AssignedBy { get; set; }
        public DateTime? AssignedOn { get; set; }
        /// <summary>
        /// Source text from the loaded order. Null or one fixed source value replaces the shown
        /// type with AppResources.None; in edit mode one value shows the delete button and another
        /// the reject button.
        /// </summary>
        private string workOrderSource;
        public string WorkOrderSource
        {
            get
            {
                return workOrderSource;
            }
            set
            {
                SetProperty(ref workOrderSource, value);
            }
        }
        private string workOrderType;
        /// <summary>
        /// Type name compared in both languages for the maintenance and zero-hour rules.
        /// OnAddSegment, ValidateSegmentFields and the IsOnSiteOrNot setter read the value as it
        /// stands after the load, which may be AppResources.None.
        /// </summary>
        public string WorkOrderType
        {
            get
            {
                return workOrderType;
            }
            set
            {
                SetProperty(ref workOrderType, value);
            }
        }
        private int? workOrderTypeId;
        /// <summary>
        /// Type id sent back unchanged by OnAssign and OnUpdate, even when the shown type name was
        /// replaced.
        /// </summary>
        public int? WorkOrderTypeId
        {
            get
            {
                return workOrderTypeId;
            }
            set
            {
                SetProperty(ref workOrderTypeId, value);
            }
        }
        private string rejectReason;
        /// <summary>
        /// Loaded from the order for display, then cleared and filled by the reject prompt before
        /// OnReject sends it.
        /// </summary>
        public string RejectReason
        {
            get
            {
                return rejectReason;
            }
            set
            {
                SetProperty(ref rejectReason, value);
            }
        }
        private string rejectedBy;
        public string RejectedBy
        {
            get
            {
                return rejectedBy;
            }
            set
            {
                SetProperty(ref rejectedBy, value);
            }
        }
        private DateTime? rejectedOn;
        public DateTime? RejectedOn
        {
            get
            {
                return rejectedOn;
            }
            set
            {
                SetProperty(ref rejectedOn, value);
            }
        }
        private DateTime? orderDispatchTime;
        /// <summary>
        /// Also used as the time of the dispatch row in the history list.
        /// </summary>
        public DateTime? OrderDispatchTime
        {
            get
            {
                return orderDispatchTime;
            }
            set
            {
                SetProperty(ref orderDispatchTime, value);
            }
        }
        /// <summary>
        /// Set by the end prompt and sent by OnAssign. It is not loaded with the order, so it
        /// starts null, and a failed end submit clears it so the next attempt asks again.
        /// </summary>
        public string CompleteFeedback { get; set; }
        /// <summary>
        /// Set to the device's current time when the end step passes its checks, before the prompt,
        /// and sent by OnAssign; a cancelled prompt leaves the value set.
        /// </summary>
        public DateTime? CompleteTime { get; set; }
        private string orderFeedbackResult;
        public string OrderFeedbackResult
        {
            get
            {
                return orderFeedbackResult;
            }
            set
            {
                SetProperty(ref orderFeedbackResult, value);
            }
        }
        private string dispatchFeedback;
        /// <summary>
        /// Loaded from the order and replaced by the dispatch prompt when the answer is non-blank
        /// and at most 50 characters. Example: a 50-character answer is kept, a 51-character one is
        /// refused. OnAssign sends whatever is held, so resubmit and end send the loaded text.
        /// </summary>
        public string DispatchFeedback
        {
            get
            {
                return dispatchFeedback;
            }
            set
            {
                SetProperty(ref dispatchFeedback, value);
            }
        }
        private string feedbackReason;
        public string FeedbackReason
        {
            get
            {
                return feedbackReason;
            }
            set
            {
                SetProperty(ref feedbackReason, value);
            }
        }
        private DateTime? feedbackTime;
        public DateTime? FeedbackTime
        {
            get
            {
                return feedbackTime;
            }
            set
            {
                SetProperty(ref feedbackTime, value);
            }
        }

        private string createdBy;
        public string CreatedBy
        {
            get
            {
                return createdBy;
            }
            set
            {
                SetProperty(ref createdBy, value);
            }
        }

        private bool isButtonEnabled = true;
        /// <summary>
        /// Starts true. Each submit and status handler sets it false while running and true again
        /// before the refresh popup closes, on success and on failure alike.
        /// </summary>
        public bool IsButtonEnabled { get { return isButtonEnabled; } set { SetProperty(ref isButtonEnabled, value); } }

        private bool hasSegment;
        /// <summary>
        /// Set true by the load when visits exist and by OnAddSegment; only OnDeleteSegment sets it
        /// false, when it removes the last visit.
        /// </summary>
        public bool HasSegment
        {
            get
            {
                return hasSegment;
            }
            set
            {
                SetProperty(ref hasSegment, value);
            }
        }
        private bool noProductInfo;
        /// <summary>
        /// Decides the validation path: true skips the machine number length, ValidMachineNo and
        /// warranty department checks in the submit handlers, and lets ValidateSubmit ignore
        /// machine number and model.
        /// </summary>
        public bool NoProductInfo
        {
            get
            {
                return noProductInfo;
            }
            set
            {
                SetProperty(ref noProductInfo, value);
            }
        }
        private bool isExecutable;
        /// <summary>
        /// Opposite of IsEditable after the load. True selects GetItemAsync and keeps only the
        /// current visit in WorkOrderSegmentList.
        /// </summary>
        public bool IsExecutable
        {
            get
            {
                return isExecutable;
            }
            set
            {
                SetProperty(ref isExecutable, value);
            }
        }

        private bool isEditable;
        /// <summary>
        /// True for page types Utility.IsEditableWorkOrder accepts; in the load it gates the
        /// delete, reject and end buttons and the report time lock.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                return isEditable;
            }
            set
            {
                SetProperty(ref isEditable, value);
            }
        }
        private bool isDeletable;
        /// <summary>
        /// The setter writes the field, calls SetProperty and then raises the notification by name,
        /// so listeners hear of every set, even one that keeps the value.
        /// </summary>
        public bool IsDeletable
        {
            get
            {
                return isDeletable;
            }
            set
            {
                isDeletable = value;
                SetProperty(ref isDeletable, value);
                OnPropertyChanged("IsDeletable");
            }
        }
        private bool isRedstarshown;
        /// <summary>
        /// Controls the required-field marks. The load sets it true in both modes; for maintenance
        /// orders the IsOnSiteOrNot setter then overwrites it with the on-site value.
        /// </summary>
        public bool IsRedstarshown
        {
            get
            {
                return isRedstarshown;
            }
            set
            {
                isRedstarshown = value;
                SetProperty(ref isRedstarshown, value);
                OnPropertyChanged("IsRedstarshown");
            }
        }

        private bool isSegmentEditable;
        /// <summary>
        /// True only for the listed execution and dispatch page types; besides the visit editors it
        /// gates OnSelectServiceMemberCommand.
        /// </summary>
        public bool IsSegmentEditable
        {
            get
            {
                return isSegmentEditable;
            }
            set
            {
                SetProperty(ref isSegmentEditable, value);
            }
        }

        private bool isMachineNoEditable;
        /// <summary>
        /// False for zero-hour and sample repair orders, which also lock the no-product-info
        /// switch; true for every other type.
        /// </summary>
        public bool IsMachineNoEditable
        {
            get
            {
                return isMachineNoEditable;
            }
            set
            {
                SetProperty(ref isMachineNoEditable, value);
            }
        }
        private bool isNoProductInfoEditable;
        /// <summary>
        /// Starts true after the load, then is locked for zero-hour and sample repair orders and
        /// for dispatched orders outside the complaint and consulting types.
        /// </summary>
        public bool IsNoProductInfoEditable
        {
            get
            {
                return isNoProductInfoEditable;
            }
            set
            {
                SetProperty(ref isNoProductInfoEditable, value);
            }
        }

        private bool showDeleteButton;
        /// <summary>
        /// Only edit mode can set either button: one source value shows delete, the other shows
        /// reject. Read-only modes set both false.
        /// </summary>
        public bool ShowDeleteButton
        {
            get
            {
                return showDeleteButton;
            }
            set
            {
                SetProperty(ref showDeleteButton, value);
            }
        }
        private bool showRejectButton;
        public bool ShowRejectButton
        {
            get
            {
                return showRejectButton;
            }
            set
            {
                SetProperty(ref showRejectButton, value);
            }
        }
        private bool showEndButton;
        /// <summary>
        /// Starts false and is set true only in edit mode for orders that are not on site.
        /// </summary>
        public bool ShowEndButton
        {
            get
            {
                return showEndButton;
            }
            set
            {
                SetProperty(ref showEndButton, value);
            }
        }

        private bool isOnSiteOrNot;
        /// <summary>
        /// Read from the order's "Y"/"N" flag and sent back the same way. False lets
        /// ValidateSegments pass with no visits, relaxes the maintenance visit checks and shows the
        /// end button in edit mode.
        /// </summary>
        public bool IsOnSiteOrNot
        {
            get
            {
                return isOnSiteOrNot;
            }
            set
            {
                // On maintenance orders the required marks follow the on-site switch.
                SetProperty(ref isOnSiteOrNot, value);

                if ("定期保养".Equals(WorkOrderType) || "Regular Maintenance".Equals(WorkOrderType))
                {
                    IsRedstarshown = value;
                }
                // Raised after SetProperty as well, so a notification goes out even when the value
                // did not change.
                OnPropertyChanged("IsOnSiteOrNot");
            }

        }

        private bool isSiteOrNotEditable;
        /// <summary>
        /// Editable only while the order status is 1 or 3 and the order is on site. Example: status
        /// 3 and off site locks it, so an off-site order cannot be switched back on this page.
        /// </summary>
        public bool IsSiteOrNotEditable
        {
            get
            {
                return isSiteOrNotEditable;
            }
            set
            {
                SetProperty(ref isSiteOrNotEditable, value);
            }
        }

        private bool isSiteOrNotVisible;
        /// <summary>
        /// Both visibility flags stay false only for the page type read through GetUpdateItemAsync;
        /// every other page type shows the switches.
        /// </summary>
        public bool IsSiteOrNotVisible
        {
            get
            {
                return isSiteOrNotVisible;
            }
            set
            {
                SetProperty(ref isSiteOrNotVisible, value);
            }
        }
        private bool isOfflineOrNotVisible;
        public bool IsOfflineOrNotVisible
        {
            get
            {
                return isOfflineOrNotVisible;
            }
            set
            {
                SetProperty(ref isOfflineOrNotVisible, value);
            }
        }
        private bool isReportTimeEditable;
        /// <summary>
        /// Set in edit mode only: for one source value editable unless the order status is 3 to 8,
        /// for the other source value locked. Outside edit mode it is locked. Example: status 1
        /// with the first source value is editable, status 5 is not.
        /// </summary>
        public bool IsReportTimeEditable
        {
            get
            {
                return isReportTimeEditable;
            }
            set
            {
                SetProperty(ref isReportTimeEditable, value);
            }
        }

        private FaultPictures pictures;
        /// <summary>
        /// Picture set of the current visit. The load fills it only when WorkOrderSegmentNo is
        /// known, and the regular finish step reloads it for the next visit; the validators and
        /// upload helpers read its slots directly.
        /// </summary>
        public FaultPictures Pictures
        {
            get
            {
                return pictures;
            }
            set
            {
                SetProperty(ref pictures, value);
            }
        }

        private StatusFlag statusFlag;
        public StatusFlag StatusFlag
        {
            get
            {
                return statusFlag;
            }
            set
            {
                SetProperty(ref statusFlag, value);
            }
        }

        private bool isMachineModelEditable;
        public bool IsMachineModelEditable
        {
            get
            {
                return isMachineModelEditable;
            }
            set
            {
                SetProperty(ref isMachineModelEditable, value);
            }
        }

        private bool isReportInfoDisabledColor;
        public bool IsReportInfoDisabledColor
        {
            get
            {
                return isReportInfoDisabledColor;
            }
            set
            {
                SetProperty(ref isReportInfoDisabledColor, value);
            }
        }

        private bool isZeroHour;
        /// <summary>
        /// Set from the loaded order type, not from the possibly replaced WorkOrderType. Chooses
        /// the zero-hour photo set in the finish and temporary leave steps; IsOtherWorkOrder is set
        /// to its opposite at the same time.
        /// </summary>
        public bool IsZeroHour
        {
            get
            {
                return isZeroHour;
            }
            set
            {
                SetProperty(ref isZeroHour, value);
            }
        }

        private bool isOtherWorkOrder;
        public bool IsOtherWorkOrder
        {
            get
            {
                return isOtherWorkOrder;
            }
            set
            {
                SetProperty(ref isOtherWorkOrder, value);
            }
        }

        private bool isWorkOrderLoaded;
        /// <summary>
        /// Load guard: it is only ever set to true in this class, so each instance runs
        /// LoadWorkOrderNo at most once.
        /// </summary>
        public bool IsWorkOrderLoaded
        {
            get
            {
                return isWorkOrderLoaded;
            }
            set
            {
                SetProperty(ref isWorkOrderLoaded, value);
            }
        }
        private string currentLocation;
        /// <summary>
        /// Location text from the geolocation helper, set by each status step after a non-null
        /// result and sent as the visit history location by OnUpdateSegmentItem.
        /// </summary>
        public string CurrentLocation
        {
            get
            {
                return currentLocation;
            }
            set
            {
                SetProperty(ref currentLocation, value);
            }
        }
        private bool validMachineNo;
        /// <summary>
        /// Set true at the start of the load; the submit handlers read it after the length check
        /// and show the not-found toast when it is false.
        /// </summary>
        public bool ValidMachineNo
        {
            get
            {
                return validMachineNo;
            }
            set
            {
                SetProperty(ref validMachineNo, value);
            }
        }

        private string reportTimeString;
        /// <summary>
        /// Formatted as yyyy/MM/dd HH:mm:ss, so a report at half past two in the afternoon ends in
        /// 14:30:00; empty when the order has no report time.
        /// </summary>
        public string ReportTimeString
        {
            get
            {
                return reportTimeString;
            }
            set
            {
                SetProperty(ref reportTimeString, value);
            }
        }
        private string offlineApproved;
        /// <summary>
        /// Display text only: AppResources.Yes when the order's flag is true, AppResources.No for
        /// false and for null.
        /// </summary>
        public string OfflineApproved
        {
            get
            {
                return offlineApproved;
            }
            set
            {
                SetProperty(ref offlineApproved, value);
            }
        }

        private bool isWarrantyCardDeptValidationFail;
        /// <summary>
        /// Read by the submit handlers on the product info path; true blocks them with the
        /// machine-belong toast before any field validation.
        /// </summary>
        public bool IsWarrantyCardDeptValidationFail
        {
            get
            {
                return isWarrantyCardDeptValidationFail;
            }
            set
            {
                SetProperty(ref isWarrantyCardDeptValidationFail, value);
            }
        }

        private bool isShowScanPartButton;
        /// <summary>
        /// Shown only for status 5. The load computes it from the order status and then again from
        /// WorkOrderStatusId after the visit loop, and the second value wins.
        /// </summary>
        public bool IsShowScanPartButton
        {
            get
            {
                return isShowScanPartButton;
            }
            set
            {
                SetProperty(ref isShowScanPartButton, value);
            }
        }

        /// <summary>
        /// Each command wraps an async void handler, so Execute returns at the handler's first
        /// await while the work goes on; IsBusy and IsButtonEnabled mark that work in progress.
        /// </summary>
        public Command AddPartScanInfoCommand { get; }
        public Command AddSegmentCommand { get; }
        public Command UpdateCommand { get; }
        public Command RejectCommand { get; }
        public Command WithDrawCommand { get; }
        public Command AssignCommand { get; }
        public Command DepartCommand { get; }
        public Command EndCommand { get; }
        public Command EndingCommand { get; }
        public Command TempEndCommand { get; }
        public Command ArriveCommand { get; }
        public Command TempLeaveCommand { get; }
        public Command FinishCommand { get; }
        public Command UpdateMyApplicationCommand { get; }
        public Command<string> DeleteSegmentCommand { get; }
        /// <summary>
        /// One token source shared by every geolocation request this instance makes.
        /// </summary>
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        /// <summary>
        /// Collections and commands are created before InitializeAsync is started, because the load
        /// writes into those collections. Everything in LoadWorkOrderNo up to its first await,
        /// including the load and busy guards, runs before the constructor returns.
        /// </summary>
        public WorkOrderDetailViewModel(string _pageType, string _workOrderNo, string _workOrderSegmentNo)
        {
            Logger.o.Info("WorkOrderDetailViewModel() WorkOrderNo=" + _workOrderNo + ", WorkOrderSegmentNo=" + _workOrderSegmentNo);
            PageType = _pageType;

            WorkOrderNo = _workOrderNo;
            WorkOrderSegmentNo = _workOrderSegmentNo;

            StatusFlag = new StatusFlag();
            ShowDeleteButton = false;
            ShowRejectButton = false;
            workOrderDataStore = Utility.GetWorkOrderDataStore();

            ServiceDepartmentList = new ObservableCollection<ServiceDepartment>();
            ServiceMemberList = new ObservableCollection<ServiceMember>();
            WorkOrderSegmentList = new FullyObservableCollection<WorkOrderSegment>();
            ServiceTypeList = new ObservableCollection<ServiceType>();
            FaultPicturesList = new ObservableCollection<FaultPictures>();
            WorkOrderLogInfoList = new ObservableCollection<WorkOrderLogInfo>();

            PartScanInfoList = new FullyObservableCollection<PartScanInfo>();
            PartInfoList = new FullyObservableCollection<PartInfo>();

            UpdateCommand = new Command(OnUpdateCommand);
            WithDrawCommand = new Command(OnWithDrawCommand);
            RejectCommand = new Command(OnRejectCommand);
            AddSegmentCommand = new Command(OnAddSegment);
            AssignCommand = new Command(OnAssignCommand);
            DepartCommand = new Command(OnDepartCommand);
            EndCommand = new Command(OnEndCommand);
            EndingCommand = new Command(OnEndingCommand);
            TempEndCommand = new Command(OnTempEndCommand);
            ArriveCommand = new Command(OnArriveCommand);
            TempLeaveCommand = new Command(OnTempLeave);
            FinishCommand = new Command(OnFinishCommand);
            UpdateMyApplicationCommand = new Command(OnUpdateMyApplicationCommand);
            DeleteSegmentCommand = new Command<string>(OnDeleteSegment);
            SelectServiceMemberCommand = new Command<WorkOrderSegment>(OnSelectServiceMemberCommand);

            AddPartScanInfoCommand = new Command(OnAddPartScanInfoCommand);

            Initialization = InitializeAsync();
        }
        /// <summary>
        /// The running load; awaiting it tells a caller when fields and lists are filled. It also
        /// completes when the load exits early.
        /// </summary>
        public Task Initialization { get; private set; }
        /// <summary>
        /// IsModified is cleared after LoadWorkOrderNo returns, whether the load filled the page or
        /// exited early.
        /// </summary>
        protected async Task InitializeAsync()
        {
            Logger.o.Info("WorkOrderDetailViewModel.InitializeAsync");
            await LoadWorkOrderNo();

            IsModified = false;
        }

        /// <summary>
        /// Submit needs a description and a department; with product info, the machine number and
        /// model must also be filled.
        /// </summary>
        public bool ValidateSubmit()
        {
            Logger.o.Info("WorkOrderDetailViewModel.ValidateSubmit");
            // With NoProductInfo the machine fields hold "---", which would pass a whitespace
            // check anyway, so only description and department are tested.
            if (NoProductInfo)
            {
                return !string.IsNullOrWhiteSpace(WorkOrderDescription) && SelectedServiceDepartment != null;
            }
            else
            {
                // Example: MachineNo "12345678", model "X1", description "leak" and a chosen
                // department pass; the same values with a model of spaces fail.
                return !string.IsNullOrWhiteSpace(MachineNo) && !string.IsNullOrWhiteSpace(MachineModel) &&
                       !string.IsNullOrWhiteSpace(WorkOrderDescription) && SelectedServiceDepartment != null;
            }
        }

        /// <summary>
        /// Either the contact pair or the reporter pair is enough, but each pair needs both name
        /// and phone.
        /// </summary>
        public bool ValidateContact()
        {
            Logger.o.Info("WorkOrderDetailViewModel.ValidateContact");
            // Whitespace-only values count as empty. Example: contact name filled but no phone,
            // with reporter name and phone filled, passes on the second test.
            if (!string.IsNullOrWhiteSpace(ContactPerson) && !string.IsNullOrWhiteSpace(ContactTel))
                return true;
            if (!string.IsNullOrWhiteSpace(ReportedBy) && !string.IsNullOrWhiteSpace(ReporterTel))
                return true;

            return false;
        }
        /// <summary>
        /// Regular finish requires four photos: working hours, repair spot, parts overview and old
        /// parts tag.
        /// </summary>
        public bool ValidatePicture()
        {
            // Neither photo check includes the machine plate slot; that one is required at arrival
            // instead.
            return Pictures.WorkingHour.HasPicture && Pictures.RepairingSpot.HasPicture
                    && Pictures.RepairingPartsOverview.HasPicture && Pictures.OldPartsTag.HasPicture;
        }
        /// <summary>
        /// Zero-hour finish requires working hours, engine plate, customer with warranty card and
        /// scene photo instead.
        /// </summary>
        public bool ValidateZonePicture()
        {
            return Pictures.WorkingHour.HasPicture && Pictures.EnginePlate.HasPicture
                    && Pictures.CustomerWithWarrantyCard.HasPicture && Pictures.ScenePhoto.HasPicture;
        }
        /// <summary>
        /// Every visit needs a service type; maintenance visits that are not on site are exempt
        /// from the member and description checks.
        /// </summary>
        public bool ValidateSegmentFields()
        {
            Logger.o.Info("WorkOrderDetailViewModel.ValidateSegmentFields");
            // An empty list passes; ValidateSegments is the check that asks on-site orders for at
            // least one visit.
            foreach (WorkOrderSegment woSegment in WorkOrderSegmentList)
            {
                // The type test reads order-level fields, so it gives the same answer for every
                // visit in the loop.
                if ("定期保养".Equals(WorkOrderType) || "Regular Maintenance".Equals(WorkOrderType))
                {
                  // Uses the order's on-site flag, not a per-visit value, so all visits of a
                  // maintenance order are held to the same rule.
                  if(IsOnSiteOrNot==true){
                    // Without parentheses && binds before ||, so this fails when both type fields
                    // are null, or no member is set, or the description is empty.
                    if (woSegment.SelectedServiceType == null && woSegment.ServiceType == null
                        || woSegment.ServiceMembers.Count == 0
                        || string.IsNullOrEmpty(woSegment.WorkDescription))
                        return false;
                  }
                  else {
                    if (woSegment.SelectedServiceType == null && woSegment.ServiceType == null)
                        return false;
                  }
                }
                else
                {
                    // Other order types get the full check regardless of the on-site flag.
                    // Example: one visit with a type and members but an empty description fails
                    // the whole list.
                    if (woSegment.SelectedServiceType == null && woSegment.ServiceType == null
                        || woSegment.ServiceMembers.Count == 0
                        || string.IsNullOrEmpty(woSegment.WorkDescription))
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Off-site orders may be submitted with no visits; on-site ones need at least one.
        /// </summary>
        public bool ValidateSegments()
        {
            Logger.o.Info("WorkOrderDetailViewModel.ValidateSegments");
            // Off-site orders pass here whatever the list holds.
            if (IsOnSiteOrNot == false)
                return true;
            if (WorkOrderSegmentList.Count == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Loads the pictures of one visit and fills every empty slot with a placeholder image
        /// name, so callers can read each slot without null checks; read-only pages get the camera
        /// image, editable ones the placeholder graphic.
        /// </summary>
        public async Task<FaultPictures> LoadPictures(string workOrderNo, string pageType, bool editable)
        {
            Logger.o.Info("WorkOrderDetailViewModel.LoadPictures");
            // The pictures of one visit come from Utility keyed by the number passed in; every
            // call in this class passes a full segment number.
            var item = await Utility.GetFaultPictures(workOrderNo, pageType, editable);
            // The checked set replaces the fetched one, so the null test below applies to the
            // result of ValidateFaultPictures.
            item = await Utility.ValidateFaultPictures(item);
            // A missing picture set is replaced by an empty one bound to the requested segment
            // number.
            if (item == null)
            {
                item = new FaultPictures();
                item.OrderSegNo = workOrderNo;
            }
            // Each null slot gets its own new placeholder object; slots that hold a picture are
            // kept as they are. Example: editable true and WorkingHour null set both Path and
            // ResizedPath to the placeholder graphic name.
            item.WholeMachine = item?.WholeMachine != null ? item?.WholeMachine
                                  : (!editable ? new PictureInfo() { Path = "global_camera", ResizedPath = "global_camera" }
                                  : new PictureInfo() { Path = "global_placeholdergraphic", ResizedPath = "global_placeholdergraphic" });
            item.WorkingHour = item?.WorkingHour != null ? item?.WorkingHour
                                 : (!editable ? new PictureInfo() { Path = "global_camera", ResizedPath = "global_camera" }
                                 : new PictureInfo() { Path = "global_placeholdergraphic", ResizedPath = "global_placeholdergraphic" });
            item.RepairingSpot = item?.RepairingSpot != null ? item?.RepairingSpot
                                   : (!editable ? new PictureInfo() { Path = "global_camera", ResizedPath = "global_camera" }
                                   : new PictureInfo() { Path = "global_placeholdergraphic", ResizedPath = "global_placeholdergraphic" });
            item.RepairingPartsOverview = item?.RepairingPartsOverview != null ? item?.RepairingPartsOverview
                                             : (!editable ? new PictureInfo() { Path = "global_camera", ResizedPath = "global_camera" }
                                             : new PictureInfo() { Path = "global_placeholdergraphic", ResizedPath = "global_placeholdergraphic" });
            item.OldPartsTag = item?.OldPartsTag != null ? item?.OldPartsTag
                                 : (!editable ? new PictureInfo() { Path = "global_camera", ResizedPath = "global_camera" }
                                 : new PictureInfo() { Path = "global_placeholdergraphic", ResizedPath = "global_placeholdergraphic" });
            item.NewPartsTag = item?.NewPartsTag != null ? item?.NewPartsTag
                                 : (!editable ? new PictureInfo() { Path = "global_camera", ResizedPath = "global_camera" }
                                 : new PictureInfo() { Path = "global_placeholdergraphic", ResizedPath = "global_placeholdergraphic" });
            item.FinalDisassemblyOverview = item?.FinalDisassemblyOverview != null ? item?.FinalDisassemblyOverview
                                              : (!editable ? new PictureInfo() { Path = "global_camera", ResizedPath = "global_camera" }
                                              : new PictureInfo() { Path = "global_placeholdergraphic", ResizedPath = "global_placeholdergraphic" });
            item.ComponentPartsPlate = item?.ComponentPartsPlate != null ? item?.ComponentPartsPlate
                                        : (!editable ? new PictureInfo() { Path = "global_camera", ResizedPath = "global_camera" }
                                        : new PictureInfo() { Path = "global_placeholdergraphic", ResizedPath = "global_placeholdergraphic" });
            item.WitnessInformation = item?.WitnessInformation != null ? item?.WitnessInformation
                                        : (!editable ? new PictureInfo() { Path = "global_camera", ResizedPath = "global_camera" }
                                        : new PictureInfo() { Path = "global_placeholdergraphic", ResizedPath = "global_placeholdergraphic" });
            item.EnginePlate = item?.EnginePlate != null ? item?.EnginePlate
                                : (!editable ? new PictureInfo() { Path = "global_camera", ResizedPath = "global_camera" }
                                : new PictureInfo() { Path = "global_placeholdergraphic", ResizedPath = "global_placeholdergraphic" });
            item.CustomerWithWarrantyCard = item?.CustomerWithWarrantyCard != null ? item?.CustomerWithWarrantyCard
                                            : (!editable ? new PictureInfo() { Path = "global_camera", ResizedPath = "global_camera" }
                                            : new PictureInfo() { Path = "global_placeholdergraphic", ResizedPath = "global_placeholdergraphic" });
            item.ScenePhoto = item?.ScenePhoto != null ? item?.ScenePhoto
                                : (!editable ? new PictureInfo() { Path = "global_camera", ResizedPath = "global_camera" }
                                : new PictureInfo() { Path = "global_placeholdergraphic", ResizedPath = "global_placeholdergraphic" });

            return item;
        }

        /// <summary>
        /// Adds one scanned part to the current visit; a part code already in the list only gets
        /// its quantity replaced, so scanning the same part twice does not add a row.
        /// </summary>
        private async void OnAddPartScanInfoCommand()
        {
            // Scanning needs the server, so it is refused in offline mode before the camera is
            // checked.
            if (Utility.GetOffLineOperationModeFlag())
            {
                // The offline notice does not return explicitly, but nothing follows the if chain,
                // so the method ends after it.
                await PopupMessage.DisplayAsync(AppResources.PartsScanNotSupport, "");
            }
            else if (!await Utility.IsCameraSupported())
            {
                await PopupAlert.Display(AppResources.CameraPermissionRequestTitle, AppResources.CameraPermissionRequestContent, AppResources.Confirm, true);
                return;
            }
            else if (Device.RuntimePlatform.Equals("Android"))
            {
                // Android pushes a scanner page with a green scan line and a flash toggle; the
                // result is handled in the callback after this method has already finished. Other
                // platforms get the part from PartScanService in one awaited call below.
                await Shell.Current.Navigation.PushAsync(
                                                       new ZXingCustomScanPage(new ZXingScanOverlay(new ZXingScanOverlayOptions()
                                                       {
                                                           ScanColor = Color.Green,
                                                           ShowFlash = true
                                                       }))
                                                       {
                                                           OnScanResult = async result =>
                                                           {
                                                               // A null result or null text drops the scan without
                                                               // a message.
                                                               if (result != null)
                                                               {
                                                                   string input = result.Text;
                                                                   if (input != null)
                                                                   {
                                                                       // The scanned text is sent base64 encoded; a null
                                                                       // reply drops the scan without a message.
                                                                       string base64str = Utility.Base64Encode(input);
                                                                       PartResultDto scanInfo = await ApiHelper.GetPartScanInfo(WorkOrderNo, SegNo, base64str);
                                                                       if (scanInfo == null)
                                                                       {
                                                                           return;
                                                                       }

                                                                       // Only code, name and quantity are taken from the
                                                                       // reply; its other fields are not used.
                                                                       PartInfo partInfo = new PartInfo();
                                                                       partInfo.PartCode = scanInfo.MaterialNumber;
                                                                       partInfo.PartName = scanInfo.MaterialDesc;
                                                                       partInfo.Quantity = scanInfo.Quantity;
                                                                       if (partInfo != null)
                                                                       {
                                                                           bool isUpdate = false;
                                                                           // Codes are compared with case-sensitive ordinal
                                                                           // string equality, so "ab1" and "AB1" count as
                                                                           // different parts. Every matching row gets the new
                                                                           // quantity, not just the first one.
                                                                           foreach (PartInfo parinfo in PartInfoList)
                                                                           {
                                                                               if (parinfo.PartCode.Equals(partInfo.PartCode))
                                                                               {
                                                                                   parinfo.Quantity = partInfo.Quantity;
                                                                                   isUpdate = true;
                                                                               }
                                                                           }
                                                                           // A part with no description is still added or
                                                                           // updated after the notice.
                                                                           if (string.IsNullOrEmpty(partInfo.PartName))
                                                                           {
                                                                               await PopupMessage.DisplayAsync(AppResources.NoPartDescriptionFound, "");
                                                                           }
                                                                           if (!isUpdate)
                                                                           {
                                                                               PartInfoList.Add(partInfo);
                                                                           }
                                                                       }
                                                                   }
                                                               }
                                                           }
                                                       });
            }
            else
            {
                // On this path a null part leaves the list unchanged and shows no message.
                PartInfo partInfo = await PartScanService.GetPartInfo(WorkOrderNo, SegNo);
                if (partInfo != null)
                {
                    bool isUpdate = false;
                    // Same merge rule as the Android callback: a known code updates the quantity,
                    // an unknown one is appended after the missing-description notice when needed.
                    foreach (PartInfo parinfo in PartInfoList)
                    {
                        if (parinfo.PartCode.Equals(partInfo.PartCode))
                        {
                            parinfo.Quantity = partInfo.Quantity;
                            isUpdate = true;
                        }
                    }
                    if (string.IsNullOrEmpty(partInfo.PartName))
                    {
                        await PopupMessage.DisplayAsync(AppResources.NoPartDescriptionFound, "");
                    }
                    if (!isUpdate)
                    {
                        PartInfoList.Add(partInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the order fields only, without visits or status; leaves the page only after a
        /// successful save.
        /// </summary>
        private async void OnUpdateMyApplicationCommand()
        {
            // Unlike OnUpdateCommand, this path does not validate visits or the contact pairs, and
            // OnUpdate sends no visits or status.
            Logger.o.Info("WorkOrderDetailViewModel.OnUpdateMyApplicationCommand");
            IsBusy = true;
            IsButtonEnabled = false;
            bool goBackFlag = false;

            await PopupRefreshing.DisplayAsync();

            // A false result from OnUpdate on either path shows no message; the handler just
            // closes the popup and stays on the page.
            if (NoProductInfo)
            {
                if (ValidateSubmit())
                {
                    if (await OnUpdate())
                    {
                        await PopupAlert.Display(AppResources.UpdateSucceeded, AppResources.OrderUpdateSucceeded, AppResources.Confirm, true);
                        // The sender is the fixed string "WorkOrderDetailViewModel", so
                        // subscribers must listen for that string sender with the RefreshList
                        // message.
                        MessagingCenter.Send($"WorkOrderDetailViewModel", "RefreshList");
                        goBackFlag = true;
                    }
                }
                else
                {
                    await PopupAlert.Display(AppResources.SubmitFailed, AppResources.FillAll, AppResources.Return, true);
                }
            }
            else if (string.IsNullOrWhiteSpace(MachineNo) || MachineNo.Length < 8)
            {
                // Example: "AB123" has five characters and stops here with a toast, before
                // ValidMachineNo or the warranty flag are read.
                await PopupToast.Display(AppResources.MachineNoSubmitTips);
            }
            else if (ValidMachineNo)
            {
                // The warranty department check comes before field validation, so an order with
                // both problems shows only the machine-belong toast.
                if (!IsWarrantyCardDeptValidationFail)
                {
                    if (ValidateSubmit())
                    {
                        if (await OnUpdate())
                        {
                            await PopupAlert.Display(AppResources.UpdateSucceeded, AppResources.OrderUpdateSucceeded, AppResources.Confirm, true);
                            MessagingCenter.Send($"WorkOrderDetailViewModel", "RefreshList");
                            goBackFlag = true;
                        }
                    }
                    else
                        await PopupAlert.Display(AppResources.SubmitFailed, AppResources.FillAll, AppResources.Return, true);
                }
                else
                {
                    await PopupToast.Display(AppResources.MachineBelongTips);
                }
            }
            else
            {
                await PopupToast.Display(AppResources.CannotFind);
            }

            // Busy state and buttons are restored before the popup closes so the page is usable
            // again even when no step succeeded.
            IsBusy = false;
            IsButtonEnabled = true;
            Logger.o.Info("WORKORDERDETAIL:PopupRefreshing.Close");
            await PopupRefreshing.Close();
            // Navigation back waits until the popup is closed.
            if (goBackFlag)
            {
                IsModified = false;
                await Shell.Current.GoToAsync("..");
            }
        }

        /// <summary>
        /// Finishes the current visit as status 8 after the required photos are uploaded; zero-hour
        /// orders use their own photo set.
        /// </summary>
        private async void OnFinishCommand()
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnFinishCommand");
            IsBusy = true;
            IsButtonEnabled = false;
            bool goBackFlag = false;

            await PopupRefreshing.DisplayAsync();

            // The location is requested before any photo check, so a missing photo is reported
            // only after the position comes back.
            var location = await Utility.GetGeolocation(cancellation.Token);
            // A null location stops the whole step without a message.
            if (location != null)
            {
                CurrentLocation = location;
                // Zero-hour orders close the page after finishing; only the regular path offers to
                // continue with another visit.
                if (IsZeroHour)
                {
                    if (ValidateZonePicture())
                    {
                        if (await OnUploadZeroHourFinishingPictures())
                        {
                            // Status 8 is written only after every photo upload succeeded; a
                            // failed write leaves the uploaded photos in place and shows
                            // try-again.
                            if (await OnUpdateSegmentItem(8))
                            {
                                await PopupAlert.Display(AppResources.Finished, AppResources.Finished, AppResources.Confirm, true);
                                MessagingCenter.Send($"WorkOrderDetailViewModel", "RefreshList");
                                goBackFlag = true;
                            }
                            else
                                await PopupAlert.Display(AppResources.SubmitFailed, AppResources.TryAgain, AppResources.Confirm, true);
                        }
                        else
                        {
                            await PopupAlert.Display(AppResources.SubmitFailed, AppResources.UploadFaultPictureFaild, AppResources.Confirm, true);
                        }
                    }
                    else
                    {
                        await PopupAlert.Display(AppResources.SubmitFailed, AppResources.PhotosRequired, AppResources.Return, true);
                    }

                }
                else
                {
                    if (ValidatePicture())
                    {
                        if (await OnUploadFinishingPictures())
                        {
                            if (await OnUpdateSegmentItem(8))
                            {
                                await PopupAlert.Display(AppResources.Finished, AppResources.Finished, AppResources.Confirm, true);
                                // After a regular finish the user may carry on with the next visit
                                // of the same order without leaving the page.
                                WorkOrderSegment DestSeg = await GetNextWorkOrderSegment();
                                // Both exits below, declining or having no next visit, also send
                                // OfflineModeChanged, which the zero-hour finish path does not.
                                if (DestSeg != null)
                                {
                                    // Confirming keeps the page open: goBackFlag stays false and
                                    // no RefreshList is sent, so only the popup closes below.
                                    if (await PopupAlert.DisplayAsync(AppResources.Notice, AppResources.OtherWarrant, AppResources.Confirm, AppResources.Cancel))
                                    {
                                        // The finished visit is remembered so the final completion
                                        // can close it too.
                                        Utility.AddOriginalSegnoList(WorkOrderSegmentNo);
                                        // The machine plate photo is kept and carried over, so the
                                        // next visit does not ask for it again.
                                        var machinePlatePic = Pictures.WholeMachine;
                                        // Copies the history before WorkOrderSegmentNo is
                                        // replaced, since the source is the visit just finished.
                                        await Utility.CopyFinishedSegHistory(WorkOrderSegmentNo, DestSeg.OrderSegNo);
                                        WorkOrderSegmentNo = DestSeg.OrderSegNo;
                                        WorkOrderNumber = DestSeg.OrderSegNo;
                                        SegNo = DestSeg.SegNo;
                                        // The store's visit object is added as returned, without
                                        // the per-visit service type copy that the load builds.
                                        WorkOrderSegmentList.Clear();
                                        WorkOrderSegmentList.Add(DestSeg);
                                        // PartScanInfoList is left as it was; only the current
                                        // visit's part rows are cleared.
                                        PartInfoList.Clear();
                                        // Pictures are reloaded for the new visit and then the
                                        // kept machine plate photo is put back in.
                                        Pictures = await LoadPictures(WorkOrderSegmentNo, PageType, false);
                                        // The reloaded set carries the next visit's number, so at
                                        // its next finish or leave the kept plate photo is
                                        // uploaded again under that number.
                                        Pictures.WholeMachine = machinePlatePic;
                                    }
                                    else
                                    {
                                        MessagingCenter.Send(this, "OfflineModeChanged");
                                        MessagingCenter.Send($"WorkOrderDetailViewModel", "RefreshList");
                                        goBackFlag = true;
                                    }
                                }
                                else
                                {
                                    MessagingCenter.Send(this, "OfflineModeChanged");
                                    MessagingCenter.Send($"WorkOrderDetailViewModel", "RefreshList");
                                    goBackFlag = true;
                                }
                            }
                            else
                                await PopupAlert.Display(AppResources.SubmitFailed, AppResources.TryAgain, AppResources.Confirm, true);
                        }
                        else
                        {
                            await PopupAlert.Display(AppResources.SubmitFailed, AppResources.UploadFaultPictureFaild, AppResources.Confirm, true);
                        }

                    }
                    else
                    {
                        await PopupAlert.Display(AppResources.SubmitFailed, AppResources.PhotosRequired, AppResources.Return, true);
                    }
                }
            }
            IsBusy = false;
            IsButtonEnabled = true;
            Logger.o.Info("WORKORDERDETAIL:PopupRefreshing.Close");
            await PopupRefreshing.Close();
            if (goBackFlag)
            {
                IsModified = false;
                await Shell.Current.GoToAsync("..");
            }
        }

        /// <summary>
        /// Marks a temporary leave as status 6; photos taken so far are uploaded first, with no
        /// photo check.
        /// </summary>
        private async void OnTempLeave()
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnTempLeave");
            IsBusy = true;
            IsButtonEnabled = false;
            bool goBackFlag = false;

            await PopupRefreshing.DisplayAsync();

            // Temporary leave needs no particular photo; whatever slots hold pictures are
            // uploaded, and an empty upload list still goes to Utility.UploadPictures, whose
            // result decides.
            var location = await Utility.GetGeolocation(cancellation.Token);
            if (location != null)
            {
                CurrentLocation = location;
                bool uploadflag = false;
                if (IsZeroHour)
                {
                    uploadflag = await OnUploadZeroHourFinishingPictures();
                }
                else
                {
                    uploadflag = await OnUploadFinishingPictures();
                }

                if (uploadflag)
                {
                    // Status 6 is written only after the uploads succeed, so a failed upload
                    // leaves the visit status unchanged.
                    if (await OnUpdateSegmentItem(6))
                    {
                        await PopupAlert.Display(AppResources.TemporaryLeft, AppResources.TemporaryLeft, AppResources.Confirm, true);
                        MessagingCenter.Send($"WorkOrderDetailViewModel", "RefreshList");
                        goBackFlag = true;
                    }
                    else
                        await PopupAlert.Display(AppResources.SubmitFailed, AppResources.TryAgain, AppResources.Confirm, true);
                }
                else
                {
                    await PopupAlert.Display(AppResources.SubmitFailed, AppResources.UploadFaultPictureFaild, AppResources.Confirm, true);
                }
            }

            IsBusy = false;
            IsButtonEnabled = true;
            Logger.o.Info("WORKORDERDETAIL:PopupRefreshing.Close");
            await PopupRefreshing.Close();
            if (goBackFlag)
            {
                IsModified = false;
                await Shell.Current.GoToAsync("..");
            }
        }

        /// <summary>
        /// Arrival is status 5 and needs the machine plate photo, the only one uploaded at this
        /// step.
        /// </summary>
        private async void OnArriveCommand()
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnArriveCommand");
            IsBusy = true;
            IsButtonEnabled = false;
            bool goBackFlag = false;

            await PopupRefreshing.DisplayAsync();

            var location = await Utility.GetGeolocation(cancellation.Token);
            if (location != null)
            {
                CurrentLocation = location;
                // Only the machine plate slot is required here; any other filled slot waits for
                // finish or temporary leave.
                if (Pictures.WholeMachine.HasPicture)
                {
                    if (await OnUploadArrivingPictures())
                    {
                        // Status 5 follows a successful plate upload; 5 is also the status that
                        // shows the part scan button when the page loads again.
                        if (await OnUpdateSegmentItem(5))
                        {
                            await PopupAlert.Display(AppResources.ArriveOKTitle, AppResources.ArriveOK, AppResources.Confirm, true);
                            MessagingCenter.Send($"WorkOrderDetailViewModel", "RefreshList");
                            goBackFlag = true;
                        }
                        else
                            await PopupAlert.Display(AppResources.SubmitFailed, AppResources.TryAgain, AppResources.Confirm, true);
                    }
                    else
                    {
                        await PopupAlert.Display(AppResources.SubmitFailed, AppResources.UploadFaultPictureFaild, AppResources.Confirm, true);
                    }
                }
                else
                {
                    await PopupAlert.Display(AppResources.SubmitFailed, AppResources.PhotoMachinePlateRequired, AppResources.Return, true);
                }
            }
            IsBusy = false;
            IsButtonEnabled = true;
            Logger.o.Info("WORKORDERDETAIL:PopupRefreshing.Close");

            await PopupRefreshing.Close();
            if (goBackFlag)
            {
                IsModified = false;
                await Shell.Current.GoToAsync("..");
            }
        }

        /// <summary>
        /// Temporary completion is status 7 and needs no photos.
        /// </summary>
        private async void OnTempEndCommand()
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnTempEndCommand");
            IsBusy = true;
            IsButtonEnabled = false;
            bool goBackFlag = false;

            await PopupRefreshing.DisplayAsync();

            var location = await Utility.GetGeolocation(cancellation.Token);
            if (location != null)
            {
                CurrentLocation = location;
                // No photos are checked or uploaded here, unlike temporary leave; only the
                // location is required.
                if (await OnUpdateSegmentItem(7))
                {
                    await PopupAlert.Display(AppResources.TemporaryCompleted, AppResources.TemporaryCompleted, AppResources.Confirm, true);
                    // Sends OfflineModeChanged with this instance as sender, as the ending and
                    // regular finish paths also do.
                    MessagingCenter.Send(this, "OfflineModeChanged");
                    MessagingCenter.Send($"WorkOrderDetailViewModel", "RefreshList");
                    goBackFlag = true;
                }
                else
                    await PopupAlert.Display(AppResources.SubmitFailed, AppResources.TryAgain, AppResources.Confirm, true);
            }

            IsBusy = false;
            IsButtonEnabled = true;
            Logger.o.Info("WORKORDERDETAIL:PopupRefreshing.Close");
            await PopupRefreshing.Close();
            if (goBackFlag)
            {
                IsModified = false;
                await Shell.Current.GoToAsync("..");
            }
        }

        /// <summary>
        /// Closes the current visit with status 9 and then every visit finished earlier on this
        /// page in the same run.
        /// </summary>
        private async void OnEndingCommand()
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnEndingCommand");
            IsBusy = true;
            IsButtonEnabled = false;
            bool goBackFlag = false;

            await PopupRefreshing.DisplayAsync();

            // The current visit is closed first with the WorkOrderSegmentNo in effect, or the
            // first listed visit when none is set.
            var location = await Utility.GetGeolocation(cancellation.Token);
            if (location != null)
            {
                CurrentLocation = location;
                // The remembered visits are closed only if the current one succeeded; their own
                // results are ignored.
                if (await OnUpdateSegmentItem(9))
                {
                    // This is the list the regular finish step adds each finished visit to before
                    // switching to the next one.
                    List<string> orgSegnos = Utility.GetOriginalSegnoList();
                    if (orgSegnos != null)
                    {
                        foreach (var orgSeg in orgSegnos)
                        {
                            // WorkOrderSegmentNo is overwritten in the loop, so after it the
                            // instance points at the last remembered visit.
                            WorkOrderSegmentNo = orgSeg;
                            // Each remembered visit gets status 9 with the same CurrentLocation
                            // and user; a false result does not stop the loop.
                            await OnUpdateSegmentItem(9);
                        }
                        // The list is cleared so the next order does not close these visits again.
                        Utility.SetOriginalSegnoList(null);
                    }
                    await PopupAlert.Display(AppResources.Completed, AppResources.Completed, AppResources.Confirm, true);
                    MessagingCenter.Send(this, "OfflineModeChanged");
                    MessagingCenter.Send($"WorkOrderDetailViewModel", "RefreshList");
                    goBackFlag = true;
                }
                else
                    await PopupAlert.Display(AppResources.SubmitFailed, AppResources.TryAgain, AppResources.Confirm, true);
            }

            IsBusy = false;
            IsButtonEnabled = true;
            Logger.o.Info("WORKORDERDETAIL:PopupRefreshing.Close");
            await PopupRefreshing.Close();
            if (goBackFlag)
            {
                IsModified = false;
                await Shell.Current.GoToAsync("..");
            }
        }

        /// <summary>
        /// Ends an off-site order with status 9 through the full order submit, asking for closing
        /// feedback.
        /// </summary>
        private async void OnEndCommand()
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnEndCommand");
            IsBusy = true;
            IsButtonEnabled = false;
            bool goBackFlag = false;

            await PopupRefreshing.DisplayAsync();

            // The location is requested before the department check, so a missing department still
            // waits for it. The department check is needed because OnAssign reads
            // SelectedServiceDepartment.Id.
            var location = await Utility.GetGeolocation(cancellation.Token);
            if (SelectedServiceDepartment == null)
            {
                await PopupAlert.Display(AppResources.SubmitFailed, AppResources.FillAll, AppResources.Return, true);
            }
            else if (location != null)
            {
                // CompleteTime records when the end step passed its checks, before the prompt, and
                // stays set if the prompt is cancelled.
                CompleteTime = DateTime.Now;
                CurrentLocation = location;

                // A cancelled prompt returns null and stops; an empty answer warns and asks again;
                // a failed submit clears the feedback and stops.
                while (string.IsNullOrEmpty(CompleteFeedback))
                {
                    string result = await PopupPrompt.DisplayAsync(AppResources.FeedbackEnd, AppResources.FeedbackEnd);

                    CompleteFeedback = result;
                    if (CompleteFeedback == null)
                    {
                        break;
                    }
                    if (string.IsNullOrEmpty(CompleteFeedback))
                    {
                        // This warning uses literal text rather than AppResources entries, unlike
                        // the other messages in this class.
                        await PopupAlert.Display("提示", "请填写结束反馈", "确定", true);
                    }
                    else if (await OnAssign(9))
                    {
                        await PopupAlert.Display(AppResources.FeedbackOkTitle, AppResources.FeedbackOk, AppResources.Confirm, true);
                        MessagingCenter.Send($"WorkOrderDetailViewModel", "RefreshList");
                        goBackFlag = true;
                        break;
                    }
                    else
                    {
                        // With the feedback cleared the loop condition would hold again, so the
                        // break that follows is what ends the step after the failure alert.
                        CompleteFeedback = string.Empty;
                        await PopupAlert.Display(AppResources.SubmitFailed, AppResources.TryAgain, AppResources.Confirm, true);
                        break;
                    }
                }
            }

            IsBusy = false;
            IsButtonEnabled = true;
            Logger.o.Info("WORKORDERDETAIL:PopupRefreshing.Close");
            await PopupRefreshing.Close();
            if (goBackFlag)
            {
                IsModified = false;
                await Shell.Current.GoToAsync("..");
            }
        }

        /// <summary>
        /// Departure is status 4 and is refused while another order is still being executed.
        /// </summary>
        private async void OnDepartCommand()
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnDepartCommand");
            IsBusy = true;
            IsButtonEnabled = false;
            bool goBackFlag = false;

            await PopupRefreshing.DisplayAsync();

            // A positive count from Utility blocks departure before the location is requested.
            if (Utility.GetCurrentExecutingCounter() > 0)
            {
                await PopupAlert.Display(AppResources.DepartFail, AppResources.HaveUnfinishedWorkOrder, AppResources.Return, true);
            }
            else
            {
                var location = await Utility.GetGeolocation(cancellation.Token);
                if (location != null)
                {
                    CurrentLocation = location;
                    // Status 4 is written for the current visit; with no WorkOrderSegmentNo the
                    // first listed visit is used and kept.
                    if (await OnUpdateSegmentItem(4))
                    {
                        // Online, the current visits are cached from the server after departure;
                        // offline this step is skipped.
                        if (!Utility.GetOffLineOperationModeFlag())
                        {
                            WorkOrder workorder = await Utility.GetWorkOrderDataStore().GetItemAsync(WorkOrderNo);
                            if (workorder != null)
                            {
                                Utility.SetCurrentSegments(workorder.WorkOrderSegments);
                            }
                        }
                        await PopupAlert.Display(AppResources.DepartOKTitle, AppResources.DepartOK, AppResources.Confirm, true);
                        MessagingCenter.Send($"WorkOrderDetailViewModel", "RefreshList");
                        goBackFlag = true;
                    }
                    else
                        await PopupAlert.Display(AppResources.SubmitFailed, AppResources.TryAgain, AppResources.Confirm, true);
                }
            }

            IsBusy = false;
            IsButtonEnabled = true;
            Logger.o.Info("WORKORDERDETAIL:PopupRefreshing.Close");
            await PopupRefreshing.Close();
            if (goBackFlag)
            {
                IsModified = false;
                await Shell.Current.GoToAsync("..");
            }
        }

        /// <summary>
        /// Resubmits the order with its visits using the default status 1.
        /// </summary>
        private async void OnUpdateCommand()
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnUpdateCommand");
            IsBusy = true;
            IsButtonEnabled = false;
            bool goBackFlag = false;

            await PopupRefreshing.DisplayAsync();
            // Unlike OnUpdateMyApplicationCommand, this path checks visits and the contact pair
            // and sends everything through OnAssign with status 1.
            if (NoProductInfo)
            {
                if (ValidateSubmit() && ValidateSegments() && ValidateSegmentFields())
                {
                    if (ValidateContact())
                    {
                        // The failure alert below appears only when PopupNavigation's stack is
                        // empty at that moment; otherwise a false result passes without a message
                        // from this handler.
                        if (await OnAssign())
                        {
                            await PopupAlert.Display(AppResources.Resubmit, AppResources.Renew, AppResources.Confirm, true);
                            // A successful resubmit goes back without sending RefreshList, unlike
                            // dispatch and the execution steps.
                            goBackFlag = true;
                        }
                        else if (PopupNavigation.Instance.PopupStack.Count() == 0)
                        {
                            Logger.o.Info("WorkOrderDetailViewModel.OnUpdateCommand.NoPOPUP");
                            await PopupAlert.Display(AppResources.SubmitFailed, AppResources.TryAgain, AppResources.Confirm, true);
                        }
                    }
                    else
                        await PopupAlert.Display(AppResources.Warning, AppResources.ReporterMustBeFill, AppResources.Return, true);
                }
                else
                {
                    await PopupAlert.Display(AppResources.SubmitFailed, AppResources.FillAll, AppResources.Return, true);
                }
            }
            else if (string.IsNullOrWhiteSpace(MachineNo) || MachineNo.Length < 8)
            {
                await PopupToast.Display(AppResources.MachineNoSubmitTips);
            }
            else if (ValidMachineNo)
            {
                if (!IsWarrantyCardDeptValidationFail)
                {
                    if (ValidateSubmit() && ValidateSegments() && ValidateSegmentFields())
                    {
                        if (ValidateContact())
                        {
                            if (await OnAssign())
                            {
                                await PopupAlert.Display(AppResources.Resubmit, AppResources.Renew, AppResources.Confirm, true);
                                goBackFlag = true;
                            }
                            else if (PopupNavigation.Instance.PopupStack.Count() == 0)
                            {
                                await PopupAlert.Display(AppResources.SubmitFailed, AppResources.TryAgain, AppResources.Confirm, true);
                            }
                        }
                        else
                            await PopupAlert.Display(AppResources.Warning, AppResources.ReporterMustBeFill, AppResources.Return, true);
                    }
                    else
                    {
                        await PopupAlert.Display(AppResources.SubmitFailed, AppResources.FillAll, AppResources.Return, true);
                    }
                }
                else
                {
                    await PopupToast.Display(AppResources.MachineBelongTips);
                }
            }
            else
            {
                await PopupToast.Display(AppResources.CannotFind);
            }
            IsBusy = false;
            IsButtonEnabled = true;
            Logger.o.Info("WORKORDERDETAIL:PopupRefreshing.Close");
            await PopupRefreshing.Close();
            if (goBackFlag)
            {
                IsModified = false;
                await Shell.Current.GoToAsync("..");
            }
        }

        /// <summary>
        /// Dispatches the order to technicians; after all checks the dispatcher must give a
        /// feedback text of at most 50 characters.
        /// </summary>
        private async void OnAssignCommand()
        {
            // Checks run in a fixed order, each with its own message: visit presence
            // (AssignWarrant), then required fields and visit fields, then the contact pair, and
            // the feedback prompt last.
            bool isFeedbackFilled = false;
            Logger.o.Info("WorkOrderDetailViewModel.OnAssignCommand");
            IsBusy = true;
            IsButtonEnabled = false;
            bool goBackFlag = false;

            await PopupRefreshing.DisplayAsync();

            // The product info path below puts the machine number length, ValidMachineNo and
            // warranty department checks in front of the same sequence.
            if (NoProductInfo)
            {
                Logger.o.Info("WorkOrderDetailViewModel.OnAssignCommand:1325");
                if (ValidateSegments())
                {
                    Logger.o.Info("WorkOrderDetailViewModel.OnAssignCommand:1327");
                    if (ValidateSubmit() && ValidateSegmentFields())
                    {
                        Logger.o.Info("WorkOrderDetailViewModel.OnAssignCommand:1330");
                        if (ValidateContact())
                        {
                            Logger.o.Info("WorkOrderDetailViewModel.OnAssignCommand:1333");

                            // The prompt comes only after every check passed, so a refused or
                            // cancelled feedback leaves DispatchFeedback as loaded.
                            string result = await PopupPrompt.DisplayAsync(AppResources.DispatchingFeedback, AppResources.DispatchingFeedbackMsg);
                            // A cancelled prompt stops without any message; an empty answer only
                            // shows a toast.
                            if (result == null)
                            {
                                isFeedbackFilled = false;
                            }
                            else if (!string.IsNullOrWhiteSpace(result))
                            {
                                // Over 50 characters the feedback is not stored and the dispatch
                                // does not run; the user has to start again.
                                if (result.Length > 50)
                                {
                                    await PopupAlert.Display(AppResources.Warning, AppResources.DispatchFeedbackResultTips, AppResources.Confirm, true);
                                }
                                else
                                {
                                    DispatchFeedback = result;
                                    isFeedbackFilled = true;
                                }
                            }
                            else
                            {
                                //派工反馈不能为空
                                await PopupToast.Display(AppResources.DispatchingFeedbackRequiredMsg);
                                isFeedbackFilled = false;
                            }

                            // Only a stored feedback of 1 to 50 characters reaches OnAssign, which
                            // sends it with order status 1.
                            if (isFeedbackFilled)
                            {
                                if (await OnAssign())
                                {
                                    goBackFlag = true;
                                    await PopupAlert.Display(AppResources.OrderDispatchSucceededTitle, AppResources.OrderDispatchSucceeded, AppResources.Confirm, true);

                                    // RefreshList is sent after the success alert is closed.
                                    MessagingCenter.Send($"WorkOrderDetailViewModel", "RefreshList");
                                }
                                else if (PopupNavigation.Instance.PopupStack.Count() == 0)
                                {
                                    await PopupAlert.Display(AppResources.SubmitFailed, AppResources.TryAgain, AppResources.Confirm, true);
                                }
                            }

                        }
                        else
                        {
                            await PopupAlert.Display(AppResources.Warning, AppResources.ReporterMustBeFill, AppResources.Return, true);
                        }
                    }
                    else
                    {
                        //派工必要信息需要完整才能派工，否则会有相应提示
                        await PopupAlert.Display(AppResources.SubmitFailed, AppResources.FillAll, AppResources.Return, true);
                    }
                }
                else
                {
                    await PopupAlert.Display(AppResources.SubmitFailed, AppResources.AssignWarrant, AppResources.Return, true);
                }
            }
            else if (string.IsNullOrWhiteSpace(MachineNo) || MachineNo.Length < 8)
            {
                await PopupToast.Display(AppResources.MachineNoSubmitTips);
            }
            else if (ValidMachineNo)
            {
                Logger.o.Info("WorkOrderDetailViewModel.OnAssignCommand:1399");
                if (!IsWarrantyCardDeptValidationFail)
                {
                    Logger.o.Info("WorkOrderDetailViewModel.OnAssignCommand:1401");
                    if (ValidateSegments())
                    {
                        Logger.o.Info("WorkOrderDetailViewModel.OnAssignCommand:1405");
                        if (ValidateSubmit() && ValidateSegmentFields())
                        {
                            Logger.o.Info("WorkOrderDetailViewModel.OnAssignCommand:1408");
                            if (ValidateContact())
                            {
                                Logger.o.Info("WorkOrderDetailViewModel.OnAssignCommand:1411");
                                string result = await PopupPrompt.DisplayAsync(AppResources.DispatchingFeedback, AppResources.DispatchingFeedbackMsg);
                                if (result == null)
                                {
                                    isFeedbackFilled = false;
                                }
                                else if (!string.IsNullOrWhiteSpace(result))
                                {
                                    if (result.Length > 50)
                                    {
                                        await PopupAlert.Display(AppResources.Warning, AppResources.DispatchFeedbackResultTips, AppResources.Confirm, true);
                                    }
                                    else
                                    {
                                        DispatchFeedback = result;
                                        isFeedbackFilled = true;
                                    }

                                }
                                else
                                {
                                    //派工反馈不能为空
                                    await PopupToast.Display(AppResources.DispatchingFeedbackRequiredMsg);
                                    isFeedbackFilled = false;
                                }
                                if (isFeedbackFilled)
                                {
                                    if (await OnAssign())
                                    {
                                        goBackFlag = true;
                                        await PopupAlert.Display(AppResources.OrderDispatchSucceededTitle, AppResources.OrderDispatchSucceeded, AppResources.Confirm, true);

                                        MessagingCenter.Send($"WorkOrderDetailViewModel", "RefreshList");
                                    }
                                    else if (PopupNavigation.Instance.PopupStack.Count() == 0)
                                    {
                                        await PopupAlert.Display(AppResources.SubmitFailed, AppResources.TryAgain, AppResources.Confirm, true);
                                    }
                                }

                            }
                            else
                            {
                                await PopupAlert.Display(AppResources.Warning, AppResources.ReporterMustBeFill, AppResources.Return, true);
                            }
                        }
                        else
                        {
                            //派工必要信息需要完整才能派工，否则会有相应提示
                            await PopupAlert.Display(AppResources.SubmitFailed, AppResources.FillAll, AppResources.Return, true);
                        }
                    }
                    else
                    {
                        await PopupAlert.Display(AppResources.SubmitFailed, AppResources.AssignWarrant, AppResources.Return, true);
                    }
                }
                else
                {
                    await PopupToast.Display(AppResources.MachineBelongTips);
                }
            }
            else
            {
                await PopupToast.Display(AppResources.CannotFind);
            }
            IsBusy = false;
            IsButtonEnabled = true;
            Logger.o.Info("WORKORDERDETAIL:PopupRefreshing.Close");
            await PopupRefreshing.Close();
            if (goBackFlag)
            {
                IsModified = false;
                await Shell.Current.GoToAsync("..");
            }
        }

        /// <summary>
        /// Withdraws the order by deleting it through the store after a confirmation shown over the
        /// refresh popup; declining only restores the buttons and closes the popup.
        /// </summary>
        private async void OnWithDrawCommand()
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnWithDrawCommand");
            IsBusy = true;
            IsButtonEnabled = false;
            bool goBackFlag = false;

            await PopupRefreshing.DisplayAsync();

            if (await PopupAlert.DisplayAsync(AppResources.ConfirmWithDraw, AppResources.OrderRemove, AppResources.Confirm, AppResources.Cancel))
            {
                if (await OnDelete())
                {
                    await PopupAlert.Display(AppResources.WithdrawSucceeded, AppResources.OrderWithdrawSucceeded, AppResources.Confirm, true);
                    MessagingCenter.Send($"WorkOrderDetailViewModel", "RefreshList");
                    goBackFlag = true;
                }
                else
                    await PopupAlert.Display(AppResources.SubmitFailed, AppResources.TryAgain, AppResources.Confirm, true);
            }

            IsBusy = false;
            IsButtonEnabled = true;
            Logger.o.Info("WORKORDERDETAIL:PopupRefreshing.Close");
            await PopupRefreshing.Close();
            if (goBackFlag)
            {
                IsModified = false;
                await Shell.Current.GoToAsync("..");
            }
        }

        /// <summary>
        /// Rejects the order with a reason; cancelling the prompt stops, an empty reason asks
        /// again.
        /// </summary>
        private async void OnRejectCommand()
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnRejectCommand");
            IsBusy = true;
            IsButtonEnabled = false;
            bool goBackFlag = false;

            await PopupRefreshing.DisplayAsync();

            // Any reason from an earlier reject is cleared so the prompt always asks for a new one.
            RejectReason = string.Empty;
            // Example: an empty answer shows the warning and asks again; answering "no stock"
            // submits once, and success or failure both end the loop.
            while (string.IsNullOrEmpty(RejectReason))
            {
                RejectReason = await PopupPrompt.DisplayAsync(AppResources.ConfirmReject, AppResources.RejectReasonPrompt, AppResources.RejectWorkOrder);
                if (RejectReason == null)
                {
                    break;
                }
                if (string.IsNullOrEmpty(RejectReason))
                {
                    await PopupAlert.Display(AppResources.Warning, AppResources.RejectReasonPrompt, AppResources.Confirm, true);
                }
                else
                {
                    if (await OnReject())
                    {
                        await PopupAlert.Display(AppResources.OrderRejected, AppResources.OrderHasBeenRejected, AppResources.Confirm, true);
                        MessagingCenter.Send($"WorkOrderDetailViewModel", "RefreshList");
                        goBackFlag = true;
                        break;
                    }
                    else
                    {
                        await PopupAlert.Display(AppResources.SubmitFailed, AppResources.TryAgain, AppResources.Confirm, true);
                        break;
                    }
                }
            }

            IsBusy = false;
            IsButtonEnabled = true;
            Logger.o.Info("WORKORDERDETAIL:PopupRefreshing.Close");
            await PopupRefreshing.Close();
            if (goBackFlag)
            {
                IsModified = false;
                await Shell.Current.GoToAsync("..");
            }
        }

        /// <summary>
        /// A null number makes the dialer throw ArgumentNullException, which is swallowed so the
        /// tap does nothing.
        /// </summary>
        public static void PlacePhoneCall(string number)
        {
            Logger.o.Info("WorkOrderDetailViewModel.PlacePhoneCall");

            // Only ArgumentNullException is caught; any other exception from PhoneDialer.Open
            // reaches the caller.
            try
            {
                PhoneDialer.Open(number);
            }
            catch (ArgumentNullException)
            {
            }
        }
        /// <summary>
        /// Created in the constructor with the other commands; its parameter is the visit whose
        /// members are being picked.
        /// </summary>
        public Command<WorkOrderSegment> SelectServiceMemberCommand { get; }

        /// <summary>
        /// Does nothing when visits are not editable or no member list was loaded, so a tap on a
        /// read-only page is ignored.
        /// </summary>
        private async void OnSelectServiceMemberCommand(WorkOrderSegment woSegment)
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnSelectServiceMemberCommand");
            if (IsSegmentEditable && AvailableServiceMembers != null)
            {
                // The picker gets the visit object from WorkOrderSegmentList itself, not a copy,
                // together with the shared member list.
                await Shell.Current.Navigation.PushAsync(new ServiceMemberPage(woSegment, AvailableServiceMembers));
            }
        }

        /// <summary>
        /// Sends the whole order with its visits and the given status, 1 by default and 9 when
        /// ending.
        /// </summary>
        public async Task<bool> OnAssign(int workOrderStatus = 1)
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnAssign");
            WorkOrder item = new WorkOrder();
            item.WorkOrderNo = WorkOrderNo;
            item.WorkOrderType = WorkOrderType;
            item.WorkOrderTypeId = WorkOrderTypeId;
            // The parameter is the order status only; each visit's status is copied unchanged
            // below, so OnAssign does not move a visit on.
            item.WorkOrderStatus = workOrderStatus;
            // "---" is the placeholder for missing product info and is sent as an empty string.
            item.MachineNo = "---".Equals(MachineNo) ? string.Empty : MachineNo;
            item.MachineModel = "---".Equals(MachineModel) ? string.Empty : MachineModel;
            item.EndCustomerName = "---".Equals(EndCustomerName) ? string.Empty : EndCustomerName;
            item.WorkOrderDescription = WorkOrderDescription;
            // Throws when no department is selected; the callers run ValidateSubmit first.
            item.MaintenanceDept = SelectedServiceDepartment.Id;
            item.ReportedBy = ReportedBy;
            item.ReporterTel = ReporterTel;
            item.ConstructionLocation = ConstructionLocation;
            // Date and time of day are edited apart and joined here, e.g. 2020/05/01 plus 14:30
            // gives 2020/05/01 14:30.
            item.ReportTime = ReportDate + ReportTime;
            item.WarrantyRegistrationNo = WarrantyRegistrationNo;
            item.ContactPerson = ContactPerson;
            item.ContactTel = ContactTel;
            Logger.o.Info("WorkOrderDetailViewModel.OnAssign.purchasingDate: " + PurchasingDate.ToString());
            item.PurchasingDate = PurchasingDate;
            // true sends "Y" and false "N"; the load reads "Y" and a missing flag as on site.
            item.OnSiteOrNot = IsOnSiteOrNot == true ? "Y" : "N";
            // Every call, including resubmit and end, stamps the signed-in user's CWSID and the
            // device's current time as the dispatcher.
            item.AssignedBy = AuthService.I.UserProfile.CWSID;
            item.AssignedOn = DateTime.Now;
            item.FeedbackReason = FeedbackReason;
            item.FeedbackTime = FeedbackTime;
            item.CompleteFeedback = CompleteFeedback;
            item.DispatchFeedback = DispatchFeedback;
            item.CompleteTime = CompleteTime;
            item.WorkOrderSegments = new List<WorkOrderSegment>();
            // Part data comes from PartScanInfoList; each record copy keeps the original's inner
            // part list object.
            item.PartScanInfoList = new List<PartScanInfo>();

            foreach (PartScanInfo partScanInfo in PartScanInfoList)
            {
                PartScanInfo partScanInfoItem = new PartScanInfo();
                partScanInfoItem.SegNo = partScanInfo.SegNo;
                partScanInfoItem.PartInfoList = partScanInfo.PartInfoList;
                item.PartScanInfoList.Add(partScanInfoItem);
            }

            // Visits are sent oldest first because new ones are inserted at the top of the list.
            foreach (var woSegment in WorkOrderSegmentList.Reverse())
            {
                WorkOrderSegment woSegmentItem = new WorkOrderSegment();
                woSegmentItem.SegNo = woSegment.SegNo;
                // New visits have no full segment number yet; it is built as order number, dash,
                // visit number, so visit 2 of order A gives "A-2".
                woSegmentItem.OrderSegNo = woSegment.OrderSegNo == null ? item.WorkOrderNo + "-" + woSegment.SegNo : woSegment.OrderSegNo;
                // The member list object is shared with the page's visit rather than copied.
                woSegmentItem.ServiceMembers = woSegment.ServiceMembers;
                // A type picked in the page wins over the stored type id.
                woSegmentItem.ServiceTypeId = woSegment.SelectedServiceType == null ? woSegment.ServiceTypeId : woSegment.SelectedServiceType.Id;
                woSegmentItem.WorkOrderNo = woSegmentItem.WorkOrderNo == null ? item.WorkOrderNo : woSegmentItem.WorkOrderNo;
                woSegmentItem.WorkDescription = woSegment.WorkDescription;
                woSegmentItem.WorkStatus = woSegment.WorkStatus;
                woSegmentItem.WorkStatusId = woSegment.WorkStatusId;
                item.WorkOrderSegments.Add(woSegmentItem);
            }

            // The same store method name is called with a WorkOrder here and with a
            // SegmentChangeHistory in OnUpdateSegmentItem; its boolean result is returned as is.
            return await workOrderDataStore.UpdateWorkOrderSegmentAsync(item);
        }

        /// <summary>
        /// Saves only the order fields; visits, parts and status are not sent.
        /// </summary>
        public async Task<bool> OnUpdate()
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnUpdate");
            WorkOrder item = new WorkOrder();
            item.WorkOrderNo = WorkOrderNo;
            item.WorkOrderType = WorkOrderType;
            item.WorkOrderTypeId = WorkOrderTypeId;
            item.MachineNo = "---".Equals(MachineNo) ? string.Empty : MachineNo;
            item.MachineModel = "---".Equals(MachineModel) ? string.Empty : MachineModel;
            item.EndCustomerName = "---".Equals(EndCustomerName) ? string.Empty : EndCustomerName;
            item.WorkOrderDescription = WorkOrderDescription;
            item.MaintenanceDept = SelectedServiceDepartment.Id;
            item.ReportedBy = ReportedBy;
            item.ReporterTel = ReporterTel;
            item.ConstructionLocation = ConstructionLocation;
            item.ReportTime = ReportDate + ReportTime;
            item.WarrantyRegistrationNo = WarrantyRegistrationNo;
            item.ContactPerson = ContactPerson;
            item.ContactTel = ContactTel;
            // Dealer is sent here but not by OnAssign; the dispatcher, feedback and completion
            // fields go only through OnAssign.
            item.Dealer = Dealer;
            Logger.o.Info("WorkOrderDetailViewModel.OnUpdate.purchasingDate: " + PurchasingDate.ToString());
            item.PurchasingDate = PurchasingDate;
            item.OnSiteOrNot = IsOnSiteOrNot == true ? "Y" : "N";

            return await workOrderDataStore.UpdateItemAsync(item);
        }

        /// <summary>
        /// Removes the whole order by number through the store; the withdraw command is its only
        /// caller in this class.
        /// </summary>
        public async Task<bool> OnDelete()
        {
            return await workOrderDataStore.DeleteItemAsync(WorkOrderNo);
        }

        /// <summary>
        /// Removes a visit after confirmation; only visits in status 0, 1 or 3 may go.
        /// </summary>
        public async void OnDeleteSegment(string segNo)
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnDeleteSegment");
            if (await PopupAlert.DisplayAsync(AppResources.Delete, AppResources.RemoveSeg, AppResources.Confirm, AppResources.Cancel))
            {
                foreach (WorkOrderSegment woSegment in WorkOrderSegmentList)
                {
                    // Compares the short visit number, such as "2", not the full segment number.
                    if (woSegment.SegNo.Equals(segNo))
                    {
                        if (woSegment.WorkStatusId == 0 || woSegment.WorkStatusId == 1 || woSegment.WorkStatusId == 3)//Only status of new or reject, making-appointment,assigned can delete
                        {
                            // Only the page list changes; the store learns of the removal when a
                            // later OnAssign sends the remaining visits.
                            WorkOrderSegmentList.Remove(woSegment);
                            if (WorkOrderSegmentList.Count() == 0)
                            {
                                HasSegment = false;
                            }
                        }
                        else
                        {
                            await PopupAlert.Display(AppResources.Delete, AppResources.NotRemoveTechnician, AppResources.Return, true);
                        }
                        // The loop stops after the first match, which also keeps it from going on
                        // after the list was changed.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first visit in status 3, or null when none is.
        /// </summary>
        public string GetDestinationSegNo()
        {
            Logger.o.Info("WorkOrderDetailViewModel.GetDestinationSegNo");
            // Searches the page list, so in execution mode it sees only the current visit.
            foreach (WorkOrderSegment woSegment in WorkOrderSegmentList)
            {
                if (woSegment.WorkStatusId == 3)
                {
                    return woSegment.OrderSegNo;
                }
            }
            return null;
        }
        /// <summary>
        /// Asks the store for the next visit of this order; the regular finish step uses the result
        /// to switch visits without leaving the page.
        /// </summary>
        public async Task<WorkOrderSegment> GetNextWorkOrderSegment()
        {
            Logger.o.Info("WorkOrderDetailViewModel.GetNextWorkOrderSegment");
            return await workOrderDataStore.GetNextWorkOrderSegmentAsync(WorkOrderNo);
        }
        /// <summary>
        /// Builds a reject record from the current RejectReason and returns the store's result as
        /// is.
        /// </summary>
        public async Task<bool> OnReject()
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnReject");
            WorkOrderRejectInfo item = new WorkOrderRejectInfo();
            item.WorkOrderNo = WorkOrderNo;
            item.RejectedOn = DateTime.Now;
            // The rejecting user is recorded by login name, while dispatch and visit history use
            // the CWSID.
            item.RejectedBy = AuthService.I.UserProfile.UserLoginName;
            item.RejectReason = RejectReason;

            return await workOrderDataStore.RejectWorkOrderAsync(item);
        }

        /// <summary>
        /// Writes one status change for the current visit with the user, location and time.
        /// </summary>
        public async Task<bool> OnUpdateSegmentItem(int status)
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnUpdateSegmentItem");
            // With no segment number, the first listed visit is used and kept for later calls.
            if (string.IsNullOrEmpty(WorkOrderSegmentNo))
            {
                WorkOrderSegmentNo = WorkOrderSegmentList?.FirstOrDefault()?.OrderSegNo;
            }
            SegmentChangeHistory item = new SegmentChangeHistory();
            item.WorkOrderNo = WorkOrderNo;
            item.OrderSegNo = WorkOrderSegmentNo;
            // Every entry is recorded under the signed-in user, whoever is listed among the
            // visit's members.
            item.ServiceMember = AuthService.I.UserProfile.CWSID;
            item.WorkStatus = status;
            // Utility looks up the status name from the number, so each entry carries both.
            item.WorkStatusName = Utility.GetStatusNameById(status);
            item.WorkLocation = CurrentLocation;
            // CreateDate is the device's local time at the moment the entry is built.
            item.CreateDate = DateTime.Now;

            return await workOrderDataStore.UpdateWorkOrderSegmentAsync(item);
        }

        /// <summary>
        /// Uploads every regular photo slot that holds a picture, including optional ones; the type
        /// doubles as the name.
        /// </summary>
        public async Task<bool> OnUploadFinishingPictures()
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnUploadFinishingPictures");
            // One entry per filled slot in a fixed order; with no filled slot the empty list still
            // goes to Utility.UploadPictures, whose result is returned.
            List<PictureDto> pictureDtos = new List<PictureDto>();
            if (Pictures.WholeMachine.HasPicture)
            {
                PictureDto item = new PictureDto();
                // OrderSegNo comes from the picture set itself, set by LoadPictures, so after a
                // visit switch uploads carry the next visit's number.
                item.OrderSegNo = Pictures?.OrderSegNo;
                item.Type = Pictures?.WholeMachine?.Type;
                item.Name = Pictures?.WholeMachine?.Type;
                item.Path = Pictures?.WholeMachine?.Path;

                pictureDtos.Add(item);
            }
            if (Pictures.WorkingHour.HasPicture)
            {
                PictureDto item = new PictureDto();
                item.OrderSegNo = Pictures?.OrderSegNo;
                item.Type = Pictures?.WorkingHour?.Type;
                item.Name = Pictures?.WorkingHour?.Type;
                item.Path = Pictures?.WorkingHour?.Path;

                pictureDtos.Add(item);
            }
            if (Pictures.RepairingSpot.HasPicture)
            {
                PictureDto item = new PictureDto();
                item.OrderSegNo = Pictures?.OrderSegNo;
                item.Type = Pictures?.RepairingSpot?.Type;
                item.Name = Pictures?.RepairingSpot?.Type;
                item.Path = Pictures?.RepairingSpot?.Path;

                pictureDtos.Add(item);
            }
            if (Pictures.RepairingPartsOverview.HasPicture)
            {
                PictureDto item = new PictureDto();
                item.OrderSegNo = Pictures?.OrderSegNo;
                item.Type = Pictures?.RepairingPartsOverview?.Type;
                item.Name = Pictures?.RepairingPartsOverview?.Type;
                item.Path = Pictures?.RepairingPartsOverview?.Path;

                pictureDtos.Add(item);
            }
            if (Pictures.OldPartsTag.HasPicture)
            {
                PictureDto item = new PictureDto();
                item.OrderSegNo = Pictures?.OrderSegNo;
                item.Type = Pictures?.OldPartsTag?.Type;
                item.Name = Pictures?.OldPartsTag?.Type;
                item.Path = Pictures?.OldPartsTag?.Path;

                pictureDtos.Add(item);
            }
            if (Pictures.NewPartsTag.HasPicture)
            {
                PictureDto item = new PictureDto();
                item.OrderSegNo = Pictures?.OrderSegNo;
                item.Type = Pictures?.NewPartsTag?.Type;
                item.Name = Pictures?.NewPartsTag?.Type;
                item.Path = Pictures?.NewPartsTag?.Path;

                pictureDtos.Add(item);
            }
            if (Pictures.FinalDisassemblyOverview.HasPicture)
            {
                PictureDto item = new PictureDto();
                item.OrderSegNo = Pictures?.OrderSegNo;
                item.Type = Pictures?.FinalDisassemblyOverview?.Type;
                item.Name = Pictures?.FinalDisassemblyOverview?.Type;
                item.Path = Pictures?.FinalDisassemblyOverview?.Path;

                pictureDtos.Add(item);
            }
            if (Pictures.ComponentPartsPlate.HasPicture)
            {
                PictureDto item = new PictureDto();
                item.OrderSegNo = Pictures?.OrderSegNo;
                item.Type = Pictures?.ComponentPartsPlate?.Type;
                item.Name = Pictures?.ComponentPartsPlate?.Type;
                item.Path = Pictures?.ComponentPartsPlate?.Path;

                pictureDtos.Add(item);
            }
            if (Pictures.WitnessInformation.HasPicture)
            {
                PictureDto item = new PictureDto();
                item.OrderSegNo = Pictures?.OrderSegNo;
                item.Type = Pictures?.WitnessInformation?.Type;
                item.Name = Pictures?.WitnessInformation?.Type;
                item.Path = Pictures?.WitnessInformation?.Path;

                pictureDtos.Add(item);
            }
            return await Utility.UploadPictures(pictureDtos);
        }
        /// <summary>
        /// Uploads the zero-hour photo set, again only the slots that hold a picture.
        /// </summary>
        public async Task<bool> OnUploadZeroHourFinishingPictures()
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnUploadZoneFinishingPictures");
            List<PictureDto> pictureDtos = new List<PictureDto>();
            // The machine plate and working hours slots are shared with the regular set; engine
            // plate, customer with warranty card and scene photo are the zero-hour ones.
            if (Pictures.WholeMachine.HasPicture)
            {
                PictureDto item = new PictureDto();
                item.OrderSegNo = Pictures?.OrderSegNo;
                item.Type = Pictures?.WholeMachine?.Type;
                item.Name = Pictures?.WholeMachine?.Type;
                item.Path = Pictures?.WholeMachine?.Path;

                pictureDtos.Add(item);
            }
            if (Pictures.WorkingHour.HasPicture)
            {
                PictureDto item = new PictureDto();
                item.OrderSegNo = Pictures?.OrderSegNo;
                item.Type = Pictures?.WorkingHour?.Type;
                item.Name = Pictures?.WorkingHour?.Type;
                item.Path = Pictures?.WorkingHour?.Path;

                pictureDtos.Add(item);
            }
            if (Pictures.EnginePlate.HasPicture)
            {
                PictureDto item = new PictureDto();
                item.OrderSegNo = Pictures?.OrderSegNo;
                item.Type = Pictures?.EnginePlate?.Type;
                item.Name = Pictures?.EnginePlate?.Type;
                item.Path = Pictures?.EnginePlate?.Path;

                pictureDtos.Add(item);
            }
            if (Pictures.CustomerWithWarrantyCard.HasPicture)
            {
                PictureDto item = new PictureDto();
                item.OrderSegNo = Pictures?.OrderSegNo;
                item.Type = Pictures?.CustomerWithWarrantyCard?.Type;
                item.Name = Pictures?.CustomerWithWarrantyCard?.Type;
                item.Path = Pictures?.CustomerWithWarrantyCard?.Path;

                pictureDtos.Add(item);
            }
            if (Pictures.ScenePhoto.HasPicture)
            {
                PictureDto item = new PictureDto();
                item.OrderSegNo = Pictures?.OrderSegNo;
                item.Type = Pictures?.ScenePhoto?.Type;
                item.Name = Pictures?.ScenePhoto?.Type;
                item.Path = Pictures?.ScenePhoto?.Path;

                pictureDtos.Add(item);
            }
            return await Utility.UploadPictures(pictureDtos);
        }

        /// <summary>
        /// Uploads the machine plate photo only; the caller checks that it exists.
        /// </summary>
        public async Task<bool> OnUploadArrivingPictures()
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnUploadArrivingPictures");
            // Always sends exactly one entry, built without a HasPicture test.
            List<PictureDto> pictureDtos = new List<PictureDto>();
            PictureDto item = new PictureDto();
            item.OrderSegNo = Pictures?.OrderSegNo;
            item.Type = Pictures?.WholeMachine?.Type;
            item.Name = Pictures?.WholeMachine?.Type;
            item.Path = Pictures?.WholeMachine?.Path;

            pictureDtos.Add(item);

            return await Utility.UploadPictures(pictureDtos);
        }

        /// <summary>
        /// Adds a new empty visit at the top of the list.
        /// </summary>
        public async void OnAddSegment()
        {
            Logger.o.Info("WorkOrderDetailViewModel.OnAddSegment");
            // Maintenance and zero-hour orders allow a single visit.
            if ("定期保养".Equals(WorkOrderType) || "Regular Maintenance".Equals(WorkOrderType) || "0小时交机服务".Equals(WorkOrderType) || "0 hour delivery service".Equals(WorkOrderType))
            {
                // Example: a maintenance or zero-hour order with one visit listed gets the failure
                // alert and no new visit; with an empty list it proceeds.
                if (WorkOrderSegmentList.Count >= 1)
                {
                    await PopupAlert.Display(AppResources.AddSegFailedTitle, AppResources.AddSegFailed, AppResources.Confirm, true);
                    return;
                }
            }

            // Maintenance visits cannot be deleted once added.
            if ("定期保养".Equals(WorkOrderType) || "Regular Maintenance".Equals(WorkOrderType))
            {
                IsDeletable = false;
            }

            // The new visit starts with no segment number, type or members and status 0. Its
            // number comes from the others: visits "1", "3" and "x" parse to 1, 3 and 0, giving
            // "4"; an empty list gives "1".
            WorkOrderSegment item = new WorkOrderSegment();
            item.OrderSegNo = null;
            item.ServiceType = null;
            item.ServiceMembers = new List<ServiceMember>();
            item.ServiceTypeList = new List<ServiceType>();
            // The visit number is the highest existing number plus one, so a deletion never
            // makes it repeat an existing number.
            item.SegNo = (WorkOrderSegmentList.Select(s => int.TryParse(s.SegNo, out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1).ToString();
            item.WorkDescription = "";
            item.WorkOrderNo = null;
            item.WorkStatus = null;
            // Status 0 is one of the statuses OnDeleteSegment allows, so the new visit can be
            // removed again.
            item.WorkStatusId = 0;
            item.Picture = null;
            if (ServiceTypeList != null)
            {
                // Each visit gets its own copies of the types. For maintenance orders the window
                // repeats the load's filter over a list that already passed it, so the same
                // entries come through.
                foreach (var serviceType in ServiceTypeList)
                {
                    if ("定期保养".Equals(WorkOrderType) || "Regular Maintenance".Equals(WorkOrderType))
                    {
                        // Same service type window as in the load, so a new visit offers the same
                        // choices as existing ones.
                        if (MinServiceType >= MaxServiceType && MinServiceType != null && MaxServiceType != null)
                        {
                            if (MaxServiceType == serviceType.Id)
                            {
                                ServiceType _item = new ServiceType();
                                _item.Id = serviceType.Id;
                                _item.Name = serviceType.Name;
                                item.ServiceTypeList.Add(_item);
                            }
                        }
                        if (serviceType.Id > MinServiceType && MinServiceType != null)
                        {
                            if (serviceType.Id <= MaxServiceType && MaxServiceType != null)
                            {
                                ServiceType _item = new ServiceType();
                                _item.Id = serviceType.Id;
                                _item.Name = serviceType.Name;
                                item.ServiceTypeList.Add(_item);
                            }
                        }
                    }
                    else
                    {
                        ServiceType _item = new ServiceType();
                        _item.Id = serviceType.Id;
                        _item.Name = serviceType.Name;
                        item.ServiceTypeList.Add(_item);
                    }
                }
            }
            // Index 0 puts the new visit at the top of the page.
            WorkOrderSegmentList.Insert(0, item);
            HasSegment = true;
        }

        public void OnAppearing()
        {
        }

        /// <summary>
        /// Runs once per instance from the constructor. It picks the mode from the page type, reads
        /// the order through one of three store calls, copies order fields, builds history rows
        /// newest first, fills the department, member and service type lists, and copies visits:
        /// every visit in edit mode, only the current one in execution mode. Flags for editability
        /// and buttons are set along the way, and the refresh popup is closed at the end or on a
        /// missing order.
        /// </summary>
        public async Task LoadWorkOrderNo()
        {
            Logger.o.Info("WorkOrderDetailViewModel.LoadWorkOrderNo");
            // The load runs once per instance; the flag is set before the busy check so a second
            // call returns even if the first bailed out.
            if (IsWorkOrderLoaded)
            {
                return;
            }
            IsWorkOrderLoaded = true;
            if (IsBusy)
            {
                return;
            }
            // IsBusy stays true until the end of the load or the missing-order exit.
            IsBusy = true;
            await PopupRefreshing.DisplayAsync();

            await PopupRefreshing.DisplayAsync();

            // Assumed valid on load; nothing in this class sets it to false.
            ValidMachineNo = true;

            // Without a segment number no picture set is loaded here, and Pictures keeps its
            // previous value.
            if (!string.IsNullOrEmpty(WorkOrderSegmentNo))
            {
                Pictures = await LoadPictures(WorkOrderSegmentNo, PageType, false);
            }

            // Both modes show the required marks; for maintenance orders the IsOnSiteOrNot setter
            // may turn them off later in this method.
            if (Utility.IsEditableWorkOrder(PageType))
            {
                IsEditable = true;
                IsDeletable = true;
                IsExecutable = false;
                IsRedstarshown = true;
            }
            else
            {
                IsEditable = false;
                IsDeletable = false;
                IsExecutable = true;
                IsRedstarshown = true;
            }

            if (!"我的报修".Equals(PageType))
            {
                IsSiteOrNotVisible = true;
                IsOfflineOrNotVisible = true;
            }

            // Visit editing follows this list of page types, separate from IsEditable, so an
            // execution page can still edit its visit.
            if ("待派工".Equals(PageType) || "待出发".Equals(PageType) || "执行中-待到达".Equals(PageType) ||
               "执行中-待完工".Equals(PageType) || "暂结".Equals(PageType) || "执行中-暂离".Equals(PageType) || "已接单".Equals(PageType))
            {
                IsSegmentEditable = true;
            }
            else
            {
                IsSegmentEditable = false;
            }

            WorkOrder item;
            // Execution pages read through GetItemAsync, one page type through GetUpdateItemAsync
            // and every other page through GetEditItemAsync, all keyed on the constructor's order
            // number.
            if (IsExecutable)
            {
                item = await workOrderDataStore.GetItemAsync(workOrderNo);
            }
            else if ("我的报修".Equals(PageType))
            {
                Logger.o.Info("WorkOrderDetailViewModel.LoadWorkOrderNo.GetUpdateItemAsync.2053");
                item = await workOrderDataStore.GetUpdateItemAsync(workOrderNo);
            }
            else
            {
                Logger.o.Info("WorkOrderDetailViewModel.LoadWorkOrder.GetEditItemAsync.2058");
                item = await workOrderDataStore.GetEditItemAsync(workOrderNo);
            }
            // On a missing order the refresh popup is closed and the busy flag cleared; no
            // field of the page is filled.
            if (item == null)
            {
                Logger.o.Info("WorkOrderDetailViewModel.LoadWorkOrderNo.Item NUll");
                IsBusy = false;
                await PopupRefreshing.Close();
                return;
            }

            // Starts as the order number; execution mode replaces it with a visit number during
            // the visit loop.
            WorkOrderNumber = workOrderNo;
            WorkOrderStatus = item.WorkOrderStatusName;
            WorkOrderStatusId = item.WorkOrderStatus;

            AssignedBy = item.AssignedBy;
            AssignedOn = item.AssignedOn;
            WorkOrderType = item.WorkOrderType;
            WorkOrderTypeId = item.WorkOrderTypeId;
            EndCustomerName = item.EndCustomerName;
            MaintenanceDept = item.MaintenanceDept;

            Logger.o.Info("WorkOrderDetailViewModel.LoadWorkOrderNo.item.PurchasingDate: " + item.PurchasingDate.ToString());
            PurchasingDate = item.PurchasingDate;
            EndCustomerCode = item.EndCustomerCode;
            EndCustomerName = item.EndCustomerName;
            MachineModel = item.MachineModel;
            CreatedBy = item.CreateByUser;
            MachineNo = item.MachineNo;
            WorkOrderDescription = item.WorkOrderDescription;
            ReportedBy = item.ReportedBy;
            ReporterTel = item.ReporterTel;
            ConstructionLocation = item.ConstructionLocation;
            WarrantyRegistrationNo = item.WarrantyRegistrationNo;
            Dealer = item.Dealer;
            ContactPerson = item.ContactPerson;
            ContactTel = item.ContactTel;
            OrderFeedbackResult = item.OrderFeedbackResult;
            DispatchFeedback = item.DispatchFeedback;
            FeedbackReason = item.FeedbackReason;
            FeedbackTime = item.FeedbackTime;
            RejectedBy = item.RejectedBy;
            RejectedOn = item.RejectedOn;
            RejectReason = item.RejectReason;
            WorkOrderSource = item.WorkOrderSource;
            OrderDispatchTime = item.OrderDispatchTime;
            ReportTimeString = item.ReportTime == null ? string.Empty : item.ReportTime.Value.ToString("yyyy/MM/dd HH:mm:ss");
            // A missing on-site flag counts as on site; only an explicit value other than "Y"
            // turns it off.
            IsOnSiteOrNot = item.OnSiteOrNot == null || item.OnSiteOrNot != null && item.OnSiteOrNot.Equals("Y") ? true : false;
            OfflineApproved = item.OfflineApproved == true ? AppResources.Yes : AppResources.No;
            // Starts editable; the type and source checks below may lock it.
            IsNoProductInfoEditable = true;


            // Missing bounds widen to -1 and 9999 so the range filters below let every service
            // type through; the backing fields are set directly, so no change notification is
            // raised for them.
            minServiceType = item.MinServiceType == null ? -1 : item.MinServiceType;
            maxServiceType = item.MaxServiceType == null ? 9999 : item.MaxServiceType;
            // Maintenance orders cannot be deleted; this reads the type before it may be replaced
            // further down.
            if ("定期保养".Equals(WorkOrderType) || "Regular Maintenance".Equals(WorkOrderType))
            {
                Logger.o.Info("WorkOrderDetailViewModel.LoadWorkOrderNo.定保工单");
                IsDeletable = false;
            }
            // Example: status 1 and on site make the switch editable; status 1 and off site, or
            // any status other than 1 and 3, lock it.
            if (item.WorkOrderStatus == 1 || item.WorkOrderStatus == 3)
            {
                if (IsOnSiteOrNot == true)
                {
                    IsSiteOrNotEditable = true;
                }
                else
                {
                    IsSiteOrNotEditable = false;
                }
            }
            else
            {
                IsSiteOrNotEditable = false;
            }
            if (item.WorkOrderStatus == 5)
            {
                IsShowScanPartButton = true;
            }
            else
            {
                IsShowScanPartButton = false;
            }
            // The displayed type is replaced after the type checks above have already used the
            // loaded value; later type checks in this method compare the replaced value, except
            // those that read item.WorkOrderType directly.
            if (WorkOrderSource == null || WorkOrderSource == "代理提报")
            {
                WorkOrderType = AppResources.None;
            }
            // Without a report time, ReportDate and ReportTime keep their defaults.
            if (item.ReportTime != null)
            {
                ReportDate = item.ReportTime.Value.Date;
                ReportTime = item.ReportTime.Value.TimeOfDay;
            }

            // History entries are added newest first: completion, rejection, the segment steps,
            // then dispatch and creation.
            if (item.CompleteTime != null)
            {
                // The completion row uses the last modifier's name and the order's CompleteTime.
                WorkOrderLogInfo workOrderLog = new WorkOrderLogInfo();
                workOrderLog.WorkOrderStatus = 9;
                workOrderLog.ChangedBy = item.LastModifyByUserName;
                workOrderLog.ChangedOn = item.CompleteTime;
                workOrderLog.ChangedHistory = Utility.GetLogStatusById(9);
                workOrderLog.IsTop = WorkOrderStatusId == 9 ? true : false;
                WorkOrderLogInfoList.Add(workOrderLog);
            }
            // A rejection row is added whenever a rejecting user is stored, even if the order has
            // moved on since.
            if (item.RejectedBy != null)
            {
                WorkOrderLogInfo workOrderLog = new WorkOrderLogInfo();
                workOrderLog.WorkOrderStatus = 2;
                workOrderLog.ChangedBy = item.RejectedBy;
                workOrderLog.ChangedOn = item.RejectedOn;
                workOrderLog.ChangedHistory = Utility.GetLogStatusById(2);
                workOrderLog.IsTop = WorkOrderStatusId == 2 ? true : false;
                WorkOrderLogInfoList.Add(workOrderLog);
            }

            // Every history entry of every visit becomes a candidate row; only entries with status
            // 9, 8, 5 or 4 pass the filters below, at most one each, so status 6 and 7 entries do
            // not show.
            if (item.WorkOrderSegments != null)
            {
                List<WorkOrderLogInfo> workOrderLogModelList = new List<WorkOrderLogInfo>();
                foreach (WorkOrderSegment woSegment in item.WorkOrderSegments)
                {
                    // Each loaded visit must carry a SegmentChangeHistory list, since it is
                    // iterated directly.
                    foreach (SegmentChangeHistory segmentChangeHistory in woSegment.SegmentChangeHistory)
                    {
                        WorkOrderLogInfo workOrderLog = new WorkOrderLogInfo();
                        workOrderLog.WorkOrderStatus = segmentChangeHistory.WorkStatus;
                        workOrderLog.SegNo = woSegment.SegNo;
                        workOrderLog.ChangedBy = segmentChangeHistory.ServiceMember;
                        workOrderLog.ChangedOn = segmentChangeHistory.CreateDate;
                        workOrderLog.ChangedHistory = Utility.GetLogStatusById(segmentChangeHistory.WorkStatus);
                        workOrderLogModelList.Add(workOrderLog);
                    }
                }

                // Only the latest completion and finish entries are kept, and only once the order
                // status has reached that step, so a reopened order hides them.
                foreach (WorkOrderLogInfo workOrderLogModel in workOrderLogModelList.Where(a => a.WorkOrderStatus == 9 && item.WorkOrderStatus >= 9).OrderByDescending(a => a.ChangedOn).Take(1))
                {
                    // Example: finishes logged at 10:00 and 11:00 with order status 9 add only the
                    // 11:00 row.
                    workOrderLogModel.IsTop = WorkOrderStatusId == 9 ? true : false;
                    WorkOrderLogInfoList.Add(workOrderLogModel);
                }

                foreach (WorkOrderLogInfo workOrderLogModel in workOrderLogModelList.Where(a => a.WorkOrderStatus == 8 && item.WorkOrderStatus >= 8).OrderByDescending(a => a.ChangedOn).Take(1))
                {
                    workOrderLogModel.IsTop = WorkOrderStatusId == 8 ? true : false;
                    WorkOrderLogInfoList.Add(workOrderLogModel);
                }

                // For arrival and departure the earliest entry is kept instead of the latest;
                // arrival stays marked on top while the order is in status 7 too.
                foreach (WorkOrderLogInfo workOrderLogModel in workOrderLogModelList.Where(a => a.WorkOrderStatus == 5).OrderBy(a => a.ChangedOn).Take(1))
                {
                    // Example: arrivals logged at 09:00 and 13:00 add only the 09:00 row.
                    workOrderLogModel.IsTop = WorkOrderStatusId == 5 || WorkOrderStatusId == 7 ? true : false;
                    WorkOrderLogInfoList.Add(workOrderLogModel);
                }

                foreach (WorkOrderLogInfo workOrderLogModel in workOrderLogModelList.Where(a => a.WorkOrderStatus == 4).OrderBy(a => a.ChangedOn).Take(1))
                {
                    workOrderLogModel.IsTop = WorkOrderStatusId == 4 ? true : false;
                    WorkOrderLogInfoList.Add(workOrderLogModel);
                }
            }
            if (item.AssignedBy != null)
            {
                WorkOrderLogInfo workOrderLog = new WorkOrderLogInfo();
                workOrderLog.WorkOrderStatus = 3;
                // The dispatcher id is turned into a member name using the member list loaded with
                // the order.
                workOrderLog.ChangedBy = workOrderDataStore.CWSIDToServiceMember(item.AssignedBy, item.MemberList);
                // The dispatch row takes its time from OrderDispatchTime; the creation row below
                // takes the report time as its time.
                workOrderLog.ChangedOn = item.OrderDispatchTime;
                workOrderLog.ChangedHistory = Utility.GetLogStatusById(3);
                workOrderLog.IsTop = WorkOrderStatusId == 3 ? true : false;
                WorkOrderLogInfoList.Add(workOrderLog);
            }
            if (item.CreateByUser != null)
            {
                WorkOrderLogInfo workOrderLog = new WorkOrderLogInfo();
                workOrderLog.WorkOrderStatus = 1;
                workOrderLog.ChangedBy = item.CreateByUserName;
                workOrderLog.ChangedOn = item.ReportTime;
                workOrderLog.ChangedHistory = Utility.GetLogStatusById(1);
                workOrderLog.IsTop = WorkOrderStatusId == 1 ? true : false;
                WorkOrderLogInfoList.Add(workOrderLog);
            }
            // Zero-hour detection reads item.WorkOrderType, so it is not affected by the shown
            // type having been replaced.
            if (item.WorkOrderType == "0小时交机服务" || item.WorkOrderType == "0 hour delivery service")
            {
                IsZeroHour = true;
                IsOtherWorkOrder = false;
            }
            else
            {
                IsZeroHour = false;
                IsOtherWorkOrder = true;
            }
            // Zero-hour and sample repair orders lock both the machine number and the
            // no-product-info switch.
            if (item.WorkOrderType == "0小时交机服务" || item.WorkOrderType == "0 hour delivery service" || item.WorkOrderType == "样机报修" || item.WorkOrderType == "Sample Repairing")
            {
                IsMachineNoEditable = false;
                IsNoProductInfoEditable = false;
            }
            else
            {
                IsMachineNoEditable = true;
            }

            if (IsEditable)
            {
                // Uses WorkOrderSource, which the load does not change after setting it, unlike
                // WorkOrderType.
                if (WorkOrderSource != null && WorkOrderSource.Equals("代理提报"))
                {
                    ShowDeleteButton = true;
                    if (item.WorkOrderStatus == 4 || item.WorkOrderStatus == 3 || item.WorkOrderStatus == 5 || item.WorkOrderStatus == 6 || item.WorkOrderStatus == 7 || item.WorkOrderStatus == 8)
                        IsReportTimeEditable = false;
                    else
                        IsReportTimeEditable = true;
                }
                else if (WorkOrderSource != null && WorkOrderSource.Equals("CC派工"))
                {
                    ShowRejectButton = true;
                    IsReportTimeEditable = false;
                }
                // The end button follows the loaded on-site flag, checked in edit mode only.
                if (IsOnSiteOrNot == false)
                {
                    ShowEndButton = true;
                }
            }
            else
            {
                ShowDeleteButton = false;
                ShowRejectButton = false;
                IsReportTimeEditable = false;
            }
            // Orders without a machine number are shown with "---" placeholders; the submit paths
            // turn "---" back into empty strings before sending.
            NoProductInfo = string.IsNullOrEmpty(MachineNo) || "---".Equals(MachineNo);
            if (NoProductInfo)
            {
                MachineModel = "---";
                EndCustomerName = "---";
                MachineNo = "---";
            }

            // Dispatched orders outside the complaint and consulting types always require product
            // info, overriding the placeholder check above and locking the switch.
            if (item.WorkOrderSource == "CC派工" && item.WorkOrderType != "Complaint Order" && item.WorkOrderType != "投诉抱怨" && WorkOrderType != "Consulting Order" && WorkOrderType != "业务咨询")
            {
                NoProductInfo = false;
                IsNoProductInfoEditable = false;
            }

            // Departments are copied, so the selection refers to a copy, whose Id the submit
            // helpers send.
            if (item.DepartmentList != null)
            {
                foreach (ServiceDepartment department in item.DepartmentList)
                {
                    ServiceDepartment _department = new ServiceDepartment();
                    _department.DepartmentCode = department.DepartmentCode;
                    _department.DepartmentName = department.DepartmentName;
                    _department.Id = department.Id;
                    ServiceDepartmentList.Add(_department);
                }
            }
            // Picks the department whose id equals the stored one; with duplicates the last match
            // wins, and with none the selection stays null, which blocks submit.
            foreach (ServiceDepartment dept in ServiceDepartmentList)
            {
                if (dept.Id.Equals(item.MaintenanceDept))
                {
                    SelectedServiceDepartment = dept;
                }
            }

            if (item.MemberList != null)
            {
                // Members are copied so edits in the picker page do not touch the loaded order;
                // the same copies fill both lists.
                AvailableServiceMembers = new List<ServiceMember>();
                // Display is set to the member name on each copy.
                foreach (ServiceMember member in item.MemberList)
                {
                    ServiceMember _member = new ServiceMember();
                    _member.Name = member.Name;
                    _member.Department = member.Department;
                    _member.CWSID = member.CWSID;
                    _member.Display = _member.Name;
                    ServiceMemberList.Add(_member);
                    AvailableServiceMembers.Add(_member);
                }
            }
            else
            {
                // A null list disables the member picker, since the select command checks for it.
                AvailableServiceMembers = null;
            }

            // Order-level type list for new visits; each visit's own list is built again further
            // down with the same window rules.
            if (item.ServiceList != null)
            {
                foreach (ServiceType serviceType in item.ServiceList)
                {
                    if ("定期保养".Equals(WorkOrderType) || "Regular Maintenance".Equals(WorkOrderType))
                    {
                        // When min equals max, the range check below passes nothing, since an id
                        // cannot be both above and at most the same number; this branch supplies
                        // the single type in that case.
                        if (MinServiceType >= MaxServiceType && MinServiceType != null && MaxServiceType != null)
                        {
                            if (MaxServiceType == serviceType.Id)
                            {
                                ServiceType _item = new ServiceType();
                                _item.Id = serviceType.Id;
                                _item.Name = serviceType.Name;
                                ServiceTypeList.Add(_item);
                            }
                        }
                        // With min -1 and max 9999 every id from 0 to 9999 passes; with min 2 and
                        // max 4 only ids 3 and 4 are kept, because the lower bound is exclusive
                        // and the upper one inclusive.
                        if (serviceType.Id > MinServiceType && MinServiceType != null)
                        {
                            if (serviceType.Id <= MaxServiceType && MaxServiceType != null)
                            {
                                ServiceType _item = new ServiceType();
                                _item.Id = serviceType.Id;
                                _item.Name = serviceType.Name;
                                ServiceTypeList.Add(_item);
                            }
                        }
                    }
                    else
                    {
                        ServiceType _item = new ServiceType();
                        _item.Id = serviceType.Id;
                        _item.Name = serviceType.Name;
                        ServiceTypeList.Add(_item);
                    }
                }
            }

            // Record copies share their inner part lists with the loaded order.
            if (item.PartScanInfoList != null)
            {
                foreach (PartScanInfo partScanInfo in item.PartScanInfoList)
                {
                    PartScanInfo partScanInfoItem = new PartScanInfo();
                    partScanInfoItem.SegNo = partScanInfo.SegNo;
                    partScanInfoItem.PartInfoList = partScanInfo.PartInfoList;

                    PartScanInfoList.Add(partScanInfoItem);
                }
            }

            if (item.WorkOrderSegments != null)
            {
                // An empty visit list leaves HasSegment at its previous value, false on a fresh
                // instance.
                if (item.WorkOrderSegments.Count != 0)
                {
                    HasSegment = true;
                }
                foreach (WorkOrderSegment woSegment in item.WorkOrderSegments)
                {
                    // In execution mode only the current visit is kept: the one matching the
                    // segment number given to the constructor, or, when none was given, any visit
                    // in status 3.
                    if (IsExecutable)
                    {
                        if (string.IsNullOrEmpty(WorkOrderSegmentNo))
                        {
                            if (woSegment.WorkStatusId == 3)//如果WorkOrderSegmentNo为空-如果当前任务状态是待执行则认这个工单segment为当前工单segment
                            {
                                // Each visit is copied field by field; ServiceMembers and
                                // SegmentChangeHistory stay shared with the loaded visit.
                                WorkOrderSegment _item = new WorkOrderSegment();
                                _item.OrderSegNo = woSegment.OrderSegNo;
                                _item.ServiceType = woSegment.ServiceType;
                                _item.ServiceTypeId = woSegment.ServiceTypeId;
                                _item.ServiceMembers = woSegment.ServiceMembers;
                                _item.SegNo = woSegment.SegNo;
                                _item.WorkDescription = woSegment.WorkDescription;
                                _item.WorkOrderNo = woSegment.WorkOrderNo;
                                _item.WorkStatus = woSegment.WorkStatus;
                                _item.WorkStatusId = woSegment.WorkStatusId;
                                _item.Picture = woSegment.Picture;
                                _item.SegmentChangeHistory = woSegment.SegmentChangeHistory;
                                // The option whose id equals the visit's ServiceTypeId becomes the
                                // selection. Example: window min 2, max 4 and a stored type 5
                                // offer 3 and 4 and leave SelectedServiceType null.
                                if (item.ServiceList != null)
                                {
                                    foreach (ServiceType serviceType in item.ServiceList)
                                    {
                                        if ("定期保养".Equals(WorkOrderType) || "Regular Maintenance".Equals(WorkOrderType))
                                        {
                                            Logger.o.Info("WorkOrderDetailViewModel2353" + MinServiceType.ToString());
                                            Logger.o.Info("WorkOrderDetailViewModel2354" + MaxServiceType.ToString());
                                            if (MinServiceType >= MaxServiceType && MinServiceType != null && MaxServiceType != null)
                                            {
                                                if (MaxServiceType == serviceType.Id)
                                                {
                                                    ServiceType _item2 = new ServiceType();
                                                    _item2.Id = serviceType.Id;
                                                    _item2.Name = serviceType.Name;
                                                    _item.ServiceTypeList.Add(_item2);
                                                    if (serviceType.Id == woSegment.ServiceTypeId)
                                                        _item.SelectedServiceType = _item2;
                                                }
                                            }
                                            if (serviceType.Id > MinServiceType && MinServiceType != null)
                                            {
                                                if (serviceType.Id <= MaxServiceType && MaxServiceType != null)
                                                {
                                                    ServiceType _item2 = new ServiceType();
                                                    _item2.Id = serviceType.Id;
                                                    _item2.Name = serviceType.Name;
                                                    _item.ServiceTypeList.Add(_item2);
                                                    if (serviceType.Id == woSegment.ServiceTypeId)
                                                        _item.SelectedServiceType = _item2;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            ServiceType _item2 = new ServiceType();
                                            _item2.Id = serviceType.Id;
                                            _item2.Name = serviceType.Name;
                                            _item.ServiceTypeList.Add(_item2);
                                            if (serviceType.Id == woSegment.ServiceTypeId)
                                                _item.SelectedServiceType = _item2;
                                        }
                                    }
                                }
                                else
                                {
                                    // Without an order type list, the visit gets one option built
                                    // from its own stored type, which is also selected.
                                    ServiceType serviceType = new ServiceType()
                                    {
                                        Id = woSegment.ServiceTypeId,
                                        Name = woSegment.ServiceType
                                    };
                                    _item.ServiceTypeList.Add(serviceType);
                                    _item.SelectedServiceType = serviceType;
                                }
                                // Each visit in status 3 is added, so more than one is listed when
                                // several are in that status.
                                WorkOrderSegmentList.Add(_item);

                                // Without a segment number the header status and number follow the
                                // last status 3 visit found in the loop.
                                WorkOrderStatus = woSegment.WorkStatus;
                                WorkOrderStatusId = woSegment.WorkStatusId;
                                WorkOrderNumber = woSegment.OrderSegNo;
                            }
                        }
                        else
                        {
                            // Matches the full segment number with a case-sensitive comparison.
                            if (woSegment.OrderSegNo.Equals(WorkOrderSegmentNo))
                            {
                                WorkOrderSegment _item = new WorkOrderSegment();
                                _item.OrderSegNo = woSegment.OrderSegNo;
                                _item.ServiceType = woSegment.ServiceType;
                                _item.ServiceTypeId = woSegment.ServiceTypeId;
                                _item.ServiceMembers = woSegment.ServiceMembers;
                                _item.SegNo = woSegment.SegNo;
                                _item.WorkDescription = woSegment.WorkDescription;
                                _item.WorkOrderNo = woSegment.WorkOrderNo;
                                _item.WorkStatus = woSegment.WorkStatus;
                                _item.WorkStatusId = woSegment.WorkStatusId;
                                _item.Picture = woSegment.Picture;
                                _item.SegmentChangeHistory = woSegment.SegmentChangeHistory;
                                if (item.ServiceList != null)
                                {
                                    foreach (ServiceType serviceType in item.ServiceList)
                                    {
                                        if ("定期保养".Equals(WorkOrderType) || "Regular Maintenance".Equals(WorkOrderType))
                                        {
                                            Logger.o.Info("WorkOrderDetailViewModel2422" + MinServiceType.ToString());
                                            Logger.o.Info("WorkOrderDetailViewModel2423" + MaxServiceType.ToString());
                                            if (MinServiceType >= MaxServiceType && MinServiceType != null && MaxServiceType != null)
                                            {
                                                if (MaxServiceType == serviceType.Id)
                                                {
                                                    ServiceType _item2 = new ServiceType();
                                                    _item2.Id = serviceType.Id;
                                                    _item2.Name = serviceType.Name;
                                                    _item.ServiceTypeList.Add(_item2);
                                                    if (serviceType.Id == woSegment.ServiceTypeId)
                                                        _item.SelectedServiceType = _item2;
                                                }
                                            }
                                            if (serviceType.Id > MinServiceType && MinServiceType != null)
                                            {
                                                if (serviceType.Id <= MaxServiceType && MaxServiceType != null)
                                                {
                                                    ServiceType _item2 = new ServiceType();
                                                    _item2.Id = serviceType.Id;
                                                    _item2.Name = serviceType.Name;
                                                    _item.ServiceTypeList.Add(_item2);
                                                    if (serviceType.Id == woSegment.ServiceTypeId)
                                                        _item.SelectedServiceType = _item2;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            ServiceType _item2 = new ServiceType();
                                            _item2.Id = serviceType.Id;
                                            _item2.Name = serviceType.Name;
                                            _item.ServiceTypeList.Add(_item2);
                                            if (serviceType.Id == woSegment.ServiceTypeId)
                                                _item.SelectedServiceType = _item2;
                                        }
                                    }
                                }
                                else
                                {
                                    ServiceType serviceType = new ServiceType()
                                    {
                                        Id = woSegment.ServiceTypeId,
                                        Name = woSegment.ServiceType
                                    };
                                    _item.ServiceTypeList.Add(serviceType);
                                    _item.SelectedServiceType = serviceType;
                                }
                                WorkOrderSegmentList.Add(_item);

                                WorkOrderStatus = woSegment.WorkStatus;
                                WorkOrderStatusId = woSegment.WorkStatusId;
                                // Scanned parts are loaded only for the matched visit, and this
                                // also sets SegNo, which the part scan request needs.
                                foreach (PartScanInfo partScanInfo in item.PartScanInfoList)
                                {
                                    // Several records with the same visit number all add their
                                    // parts, and each one sets SegNo.
                                    if (partScanInfo.SegNo.Equals(woSegment.SegNo))
                                    {
                                        SegNo = woSegment.SegNo;
                                        // These PartInfo objects are the same ones held by the
                                        // PartScanInfoList copies, so a scan that updates an
                                        // existing part's quantity is also seen by OnAssign; a
                                        // newly added part exists only in PartInfoList.
                                        foreach (PartInfo Info in partScanInfo.PartInfoList)
                                        {
                                            PartInfoList.Add(Info);
                                        }
                                    }
                                }
                            }

                            // Runs for every visit in the loop, so the header shows the requested
                            // segment number even when no visit matched it.
                            WorkOrderNumber = WorkOrderSegmentNo;
                        }
                    }
                    else
                    {
                        // Edit mode keeps every visit, with the same copy and service type rules
                        // as execution mode.
                        WorkOrderSegment _item = new WorkOrderSegment();
                        _item.OrderSegNo = woSegment.OrderSegNo;
                        _item.ServiceType = woSegment.ServiceType;
                        _item.ServiceTypeId = woSegment.ServiceTypeId;
                        _item.ServiceMembers = woSegment.ServiceMembers;
                        _item.SegNo = woSegment.SegNo;
                        _item.WorkDescription = woSegment.WorkDescription;
                        _item.WorkOrderNo = woSegment.WorkOrderNo;
                        _item.WorkStatus = woSegment.WorkStatus;
                        _item.WorkStatusId = woSegment.WorkStatusId;
                        _item.Picture = woSegment.Picture;
                        _item.SegmentChangeHistory = woSegment.SegmentChangeHistory;
                        if (item.ServiceList != null)
                        {
                            foreach (ServiceType serviceType in item.ServiceList)
                            {
                                if ("定期保养".Equals(WorkOrderType) || "Regular Maintenance".Equals(WorkOrderType))
                                {
                                    if (MinServiceType >= MaxServiceType && MinServiceType != null && MaxServiceType != null)
                                    {
                                        if (MaxServiceType == serviceType.Id)
                                        {
                                            ServiceType _item2 = new ServiceType();
                                            _item2.Id = serviceType.Id;
                                            _item2.Name = serviceType.Name;
                                            _item.ServiceTypeList.Add(_item2);
                                            if (serviceType.Id == woSegment.ServiceTypeId)
                                                _item.SelectedServiceType = _item2;
                                        }
                                    }
                                    if (serviceType.Id > MinServiceType && MinServiceType != null)
                                    {
                                        if (serviceType.Id <= MaxServiceType && MaxServiceType != null)
                                        {
                                            ServiceType _item2 = new ServiceType();
                                            _item2.Id = serviceType.Id;
                                            _item2.Name = serviceType.Name;
                                            _item.ServiceTypeList.Add(_item2);
                                            if (serviceType.Id == woSegment.ServiceTypeId)
                                                _item.SelectedServiceType = _item2;
                                        }
                                    }
                                }
                                else
                                {
                                    ServiceType _item2 = new ServiceType();
                                    _item2.Id = serviceType.Id;
                                    _item2.Name = serviceType.Name;
                                    _item.ServiceTypeList.Add(_item2);
                                    if (serviceType.Id == woSegment.ServiceTypeId)
                                        _item.SelectedServiceType = _item2;
                                }
                            }
                        }
                        else
                        {
                            ServiceType serviceType = new ServiceType()
                            {
                                Id = woSegment.ServiceTypeId,
                                Name = woSegment.ServiceType
                            };
                            _item.ServiceTypeList.Add(serviceType);
                            _item.SelectedServiceType = serviceType;
                        }
                        WorkOrderSegmentList.Add(_item);

                        // Edit mode loads editable picture placeholders for every visit, one set
                        // per segment.
                        FaultPictures item2 = await LoadPictures(woSegment.OrderSegNo, PageType, true);
                        // LoadPictures returns a new set when none is stored, so each visit gets
                        // an entry here.
                        if (item2 != null)
                        {
                            FaultPicturesList.Add(item2);
                        }
                    }
                }
            }
            // Rechecked after the visit loop because in execution mode the status may have been
            // replaced by the current visit's status.
            if (WorkOrderStatusId == 5)
            {
                IsShowScanPartButton = true;
            }
            else
            {
                IsShowScanPartButton = false;
            }

            // Busy is cleared and the popup closed before the location warm-up, so the page is
            // usable while the position is fetched.
            IsBusy = false;
            Logger.o.Info("WorkOrderDetailViewModel2570.POPUP Closing");
            await PopupRefreshing.Close();

            // The location request here only warms up the position fix for the later depart and
            // arrive steps; its result is discarded.
            if (Utility.IsExcutableWorkOrder(PageType))
            {
                // ConfigureAwait(false) lets the continuation run off the UI context; nothing
                // follows in this method, so no bound property is touched there.
                await Utility.GetGeolocation(cancellation.Token).ConfigureAwait(false);
            }
        }
    }
}
