/*
 * Converts between the app's work order models (WorkOrder, WorkOrderSegment, parts, change
 * history, service members) and the DTOs sent to and received from the server through ApiHelper,
 * copying fields in both directions. Several reads check Utility's offline flag first: when it is
 * set they answer from the cached current work order, current segments or executing list instead
 * of the server. The segment status update is the one write that, offline, goes into the
 * QueueHelper queue and patches those same caches in place of a server call. The class declares no
 * fields, so every call works only from its arguments, the Utility caches and the server response.
 * Service members travel as CWSID strings and become ServiceMember objects by lookup in a member
 * list, with a placeholder member built for any id that has no match.
 */
using QuadaFen.Api;
using QuadaFen.Api.Dto;
using QuadaFen.Models;
using QuadaFen.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuadaFen.Services
{
    /// <summary>
    /// Implements IDataStore&lt;WorkOrder&gt;, but the generic GetItemsAsync and SearchItemsAsync
    /// throw NotSupportedException. Lists are read through the condition-based and
    /// segment-status-based paging methods instead.
    /// </summary>
    public class WorkOrderDataStore : IDataStore<WorkOrder>
    {
        /// <summary>
        /// The constructor only logs. No state is set up, so an instance can be created wherever
        /// one is needed.
        /// </summary>
        public WorkOrderDataStore()
        {
            Logger.o.Info("WorkOrderDataStore.WorkOrderDataStore");
        }

        /// <summary>
        /// Maps the model onto a WorkOrderSegmentDto and asks the server to create the work order.
        /// The result is true only when the server returns a DTO whose WorkOrderNo is set. A
        /// response without an assigned number therefore counts as failure even though the call
        /// itself completed.
        /// </summary>
        public async Task<bool> AddItemAsync(WorkOrder item)
        {
            Logger.o.Info("WorkOrderDataStore.AddItemAsync");

            // The naming flips between the two sides: the DTO's WorkOrderStatus gets the model's
            // display text (WorkOrderStatusName), and WorkOrderStatusId gets the model's numeric
            // WorkOrderStatus. The readers further down undo the same swap.
            WorkOrderSegmentDto dto = new WorkOrderSegmentDto()
            {
                MachineNo = item.MachineNo,
                MachineModel = item.MachineModel,
                WorkOrderDescription = item.WorkOrderDescription,
                MaintenanceDept = item.MaintenanceDept,
                EndCustomerName = item.EndCustomerName,
                ReportedBy = item.ReportedBy,
                ReporterTel = item.ReporterTel,
                ConstructionLocation = item.ConstructionLocation,
                ReportTime = item.ReportTime,
                WorkOrderStatus = item.WorkOrderStatusName,
                WorkOrderStatusId = item.WorkOrderStatus,
                WorkHour = item.WorkHour,
                WarrantyRegistrationNo = item.WarrantyRegistrationNo
            };
            Logger.o.Info("WorkOrderDataStore.AddItemAsync.purchasingDate", item.PurchasingDate);
            dto.PurchasingDate = item.PurchasingDate;
            dto.ContactPerson = item.ContactPerson;
            dto.ContactTel = item.ContactTel;
            dto.OnSiteOrNot = item.OnSiteOrNot;
            dto.Dealer = item.Dealer;
            dto.CreateByUser = item.CreateByUser;
            dto.CreateDate = item.CreateDate;
            // The model holds OfflineApproved as a bool, while the DTO uses a string flag: true
            // becomes "Y" and false becomes "N". Every reader in this class turns it back by
            // comparing with "Y", so the value survives the round trip.
            dto.OfflineApproved = item.OfflineApproved ? "Y" : "N";


            WorkOrderSegmentDto result = await ApiHelper.CreateWorkOrder(dto);
            // A null response and a response with a null WorkOrderNo both give false.
            if (result != null && result.WorkOrderNo != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Passes the id straight to the segment deletion call and returns its result unchanged. No
        /// cached data is touched, and the offline flag is not consulted.
        /// </summary>
        public async Task<bool> DeleteItemAsync(string id)
        {
            Logger.o.Info("WorkOrderDataStore.DeleteItemAsync");
            return await ApiHelper.DeleteWorkOrderSegment(id);
        }

        /// <summary>
        /// Copies the five reject fields into a WorkOrderRejectInfoDto and returns the server's
        /// result. Like delete, this always goes to the server, whatever the offline flag says.
        /// </summary>
        public async Task<bool> RejectWorkOrderAsync(WorkOrderRejectInfo info)
        {
            Logger.o.Info("WorkOrderDataStore.RejectWorkOrderAsync");

            WorkOrderRejectInfoDto dto = new WorkOrderRejectInfoDto()
            {
                RejectedBy = info.RejectedBy,
                RejectedOn = info.RejectedOn,
                RejectReason = info.RejectReason,
                RejectRemark = info.RejectRemark,
                WorkOrderNo = info.WorkOrderNo
            };

            return await ApiHelper.UpdateWorkOrderRejectInfo(dto);
        }

        /// <summary>
        /// Finds the segment to work on next. Both paths return a fresh WorkOrderSegment built from
        /// the first segment, in list order, whose WorkStatusId is 3. The result is null when no
        /// segment qualifies, when the list is empty or missing, or when the server response is
        /// null.
        /// </summary>
        public async Task<WorkOrderSegment> GetNextWorkOrderSegmentAsync(string id)
        {
            Logger.o.Info("WorkOrderDataStore.GetNextWorkOrderSegmentAsync");

            // Offline path: the id argument is ignored, and the search runs over the segments
            // cached for the current work order.
            if (Utility.GetOffLineOperationModeFlag())
            {
                var ret = Utility.GetCurrentSegments();
                if (ret != null && ret.Count > 0)
                {
                    foreach (WorkOrderSegment retItem in ret)
                    {
                        // Offline, any cached segment with status 3 qualifies. Unlike the online
                        // branch, there is no check against the logged-in user's CWSID.
                        if (retItem.WorkStatusId == 3)
                        {
                            // A new object is built rather than returning the cached one, so
                            // setting properties on the returned segment does not change the
                            // cached one. ServiceMembers is not assigned here, so it keeps
                            // whatever the WorkOrderSegment constructor gives it.
                            WorkOrderSegment workOrderSegment = new WorkOrderSegment();
                            workOrderSegment.OrderSegNo = retItem.OrderSegNo;
                            workOrderSegment.ServiceType = retItem.ServiceType;
                            workOrderSegment.ServiceTypeId = retItem.ServiceTypeId;
                            workOrderSegment.SegNo = retItem.SegNo;
                            workOrderSegment.WorkDescription = retItem.WorkDescription;
                            workOrderSegment.WorkOrderNo = retItem.WorkOrderNo;
                            workOrderSegment.WorkStatus = retItem.WorkStatus;
                            workOrderSegment.WorkStatusId = retItem.WorkStatusId;
                            workOrderSegment.Picture = retItem.Picture;

                            ServiceType serviceType = new ServiceType
                            {
                                Id = retItem.ServiceTypeId,
                                Name = retItem.ServiceType
                            };
                            // ServiceTypeList gains exactly one entry, the segment's own type, and
                            // SelectedServiceType refers to that same instance.
                            workOrderSegment.ServiceTypeList.Add(serviceType);
                            workOrderSegment.SelectedServiceType = serviceType;
                            return workOrderSegment;
                        }
                    }
                }
                // Reached when the cache is null or empty, or when no cached segment has status 3.
                return null;
            }
            else
            {
                // Online, the whole work order is fetched by number and its segment list is
                // scanned.
                WorkOrderSegmentDto workOrderResult = await ApiHelper.GetWorkOrderByWorkOrderNo(id);

                if (workOrderResult == null)
                    return null;

                if (workOrderResult.WORD_OrderSegmentDto != null && workOrderResult.WORD_OrderSegmentDto.Count > 0)
                {
                    foreach (WORD_OrderSegmentDto workOrderSegmentItem in workOrderResult.WORD_OrderSegmentDto)
                    {
                        // A segment qualifies only when its status is 3 and its ServiceMember id
                        // list contains the logged-in user's CWSID. Contains on a string list
                        // compares exactly, so an id differing only in letter case does not match,
                        // unlike the case-insensitive lookup in CWSIDListToServiceMembers.
                        if (workOrderSegmentItem.WorkStatusId == 3
                                                                    && workOrderSegmentItem.ServiceMember.Contains(AuthService.I.UserProfile.CWSID))
                        {
                            // ServiceMembers is resolved here with the async lookup, which reads
                            // the member store. Because the method returns inside the loop, only
                            // the first qualifying segment pays for that read.
                            WorkOrderSegment workOrderSegment = new WorkOrderSegment
                            {
                                OrderSegNo = workOrderSegmentItem.OrderSegNo,
                                ServiceType = workOrderSegmentItem.ServiceType,
                                ServiceTypeId = workOrderSegmentItem.ServiceTypeId,
                                ServiceMembers = await CWSIDListToServiceMembers(workOrderSegmentItem.ServiceMember),
                                SegNo = workOrderSegmentItem.SegNo,
                                WorkDescription = workOrderSegmentItem.WorkDescription,
                                WorkOrderNo = workOrderSegmentItem.WorkOrderNo,
                                WorkStatus = workOrderSegmentItem.WorkStatus,
                                WorkStatusId = workOrderSegmentItem.WorkStatusId,
                                Picture = workOrderSegmentItem.Picture
                            };
                            ServiceType serviceType = new ServiceType
                            {
                                Id = workOrderSegmentItem.ServiceTypeId,
                                Name = workOrderSegmentItem.ServiceType
                            };
                            workOrderSegment.ServiceTypeList.Add(serviceType);
                            workOrderSegment.SelectedServiceType = serviceType;

                            return workOrderSegment;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the display name for one CWSID from the given list, using an exact,
        /// case-sensitive match. When First finds no match it throws, and any exception (including
        /// ArgumentNullException for a null list) lands in the catch. The catch builds a
        /// placeholder whose Name is the literal "未找到" followed by the id, so an unknown "ab12"
        /// yields "未找到ab12" rather than an error.
        /// </summary>
        public string CWSIDToServiceMember(string cwsId, List<ServiceMember> fullMemberList)
        {
            Logger.o.Info("WorkOrderDataStore.CWSIDToServiceMember");

            ServiceMember serviceMember;
            try
            {
                serviceMember = fullMemberList.First(s => s.CWSID == cwsId);
            }
            catch (Exception)
            {
                serviceMember = new ServiceMember
                {
                    CWSID = cwsId,
                    Name = "未找到" + cwsId,
                    Department = "服务器数据错误"
                };
            }
            return serviceMember?.Name;
        }

        /// <summary>
        /// Turns a list of CWSIDs into ServiceMember objects from the member store, matching
        /// case-insensitively: "AB12" matches a member whose CWSID is "ab12". The result keeps
        /// nameList's order and length, with one entry per id, so duplicate ids give duplicate
        /// members.
        /// </summary>
        private async Task<List<ServiceMember>> CWSIDListToServiceMembers(List<string> nameList)
        {
            Logger.o.Info("WorkOrderDataStore.CWSIDListToServiceMembers");

            // The member store is read with false for the IDataStore forceRefresh argument.
            var fullList = await Utility.GetServiceMemberDataStore().GetItemsAsync(false);
            List<ServiceMember> result = new List<ServiceMember>();
            // First pass assumes every id has a match. The first missing id makes First throw,
            // which throws away the partial result and moves to the recovery pass.
            try
            {
                foreach (string serviceMemberCWSID in nameList)
                {
                    //some wo may have invalid staff cwsid
                    var serviceMember = fullList.First(s => s.CWSID?.ToLower() == serviceMemberCWSID?.ToLower());
                    result.Add(serviceMember);
                }
            }
            catch (Exception)
            {
                // Recovery pass: reads the member store again and rebuilds the list from scratch,
                // catching each miss separately. One unknown id then yields a placeholder (Name
                // "未找到" plus the id, Department "服务器数据错误") instead of failing the whole list.
                // Example: ids ["a", "x"] where only "a" exists give [member a, placeholder x].
                fullList = await Utility.GetServiceMemberDataStore().GetItemsAsync(false);
                result = new List<ServiceMember>();
                foreach (string serviceMemberCWSID in nameList)
                {
                    //some wo may have invalid staff cwsid
                    ServiceMember serviceMember;
                    try
                    {
                        serviceMember = fullList.First(s => s.CWSID.ToLower() == serviceMemberCWSID.ToLower());
                    }
                    catch (Exception)
                    {
                        serviceMember = new ServiceMember
                        {
                            CWSID = serviceMemberCWSID,
                            Name = "未找到" + serviceMemberCWSID,
                            Department = "服务器数据错误"
                        };
                    }
                    result.Add(serviceMember);
                }

            }

            return result;
        }

        /// <summary>
        /// Synchronous overload for when a member list is already in hand, as in GetEditItemAsync.
        /// Matching here is exact and case-sensitive, unlike the async overload. Each miss becomes
        /// a placeholder with the same text, so a non-null nameList gives one entry per id in the
        /// same order.
        /// </summary>
        private List<ServiceMember> CWSIDListToServiceMembers(List<string> nameList, List<ServiceMember> fullMemberList)
        {
            Logger.o.Info("WorkOrderDataStore.CWSIDListToServiceMembers");

            List<ServiceMember> result = new List<ServiceMember>();
            foreach (string serviceMemberCWSID in nameList)
            {
                //some wo may have invalid staff cwsid
                ServiceMember serviceMember;
                try
                {
                    serviceMember = fullMemberList.First(s => s.CWSID == serviceMemberCWSID);
                }
                catch (Exception)
                {
                    serviceMember = new ServiceMember
                    {
                        CWSID = serviceMemberCWSID,
                        Name = "未找到" + serviceMemberCWSID,
                        Department = "服务器数据错误"
                    };
                }
                result.Add(serviceMember);
            }

            return result;
        }

        /// <summary>
        /// Reverse of the lookups: projects each member to its CWSID, in order. Placeholders keep
        /// the original id in CWSID, so ids that failed to resolve on load go back out exactly as
        /// they came in.
        /// </summary>
        private List<string> ServiceMembersToCWSIDList(List<ServiceMember> members)
        {
            Logger.o.Info("WorkOrderDataStore.ServiceMembersToCWSIDList");

            List<string> result = new List<string>();
            foreach (ServiceMember member in members)
            {
                result.Add(member.CWSID);
            }

            return result;
        }

        /// <summary>
        /// Builds the WorkOrder for the edit screen from a single response. The order of steps
        /// matters. Departments are converted first because each member looks up its department
        /// name in that list. Members are converted before segments because segment service members
        /// are resolved against memberList rather than the member store. The result is null only
        /// when the whole response is null. A response without editWorkOrderModel still yields a
        /// WorkOrder with its department, member and service lists filled.
        /// </summary>
        public async Task<WorkOrder> GetEditItemAsync(string id)
        {
            Logger.o.Info("WorkOrderDataStore.GetEditItemAsync");

            WorkOrderEditDto workOrderResult = await ApiHelper.GetWorkOrderEditByWorkOrderNo(id);

            if (workOrderResult == null)
                return null;

            var workOrderEditData = workOrderResult.editWorkOrderModel;
            var woModelData = new WorkOrder();
            //department
            List<ServiceDepartment> departmentList = new List<ServiceDepartment>();
            if (workOrderResult.departmentList != null)
            {
                // Convert.ToInt32 parses each option's Value. A non-numeric value throws
                // FormatException and aborts the whole load, while a null value becomes 0.
                foreach (SelectListItem selectListItem in workOrderResult.departmentList)
                {
                    ServiceDepartment department = new ServiceDepartment
                    {
                        DepartmentCode = null,
                        DepartmentName = selectListItem.Text,
                        Id = Convert.ToInt32(selectListItem.Value)
                    };
                    departmentList.Add(department);
                }
            }
            woModelData.DepartmentList = departmentList;

            //member
            List<ServiceMember> memberList = new List<ServiceMember>();
            if (workOrderResult.memberList != null)
            {
                foreach (MD_ServiceMemberDto memberDto in workOrderResult.memberList)
                {
                    ServiceMember member = new ServiceMember
                    {
                        Name = memberDto.Name,
                        DepartmentId = memberDto.Department
                    };
                    // FirstOrDefault with ?. leaves Department null, instead of throwing, when the
                    // member's DepartmentId has no entry in departmentList.
                    member.Department = departmentList.FirstOrDefault(s => s.Id == member.DepartmentId)?.DepartmentName;
                    member.CWSID = memberDto.CWSID;
                    // Display is simply the member's name.
                    member.Display = member.Name;
                    memberList.Add(member);
                }
            }

            woModelData.MemberList = memberList;

            if (workOrderEditData != null)
            {
                woModelData.WorkOrderSource = workOrderEditData.WorkOrderSource;
                woModelData.WorkOrderStatusName = workOrderEditData.WorkOrderStatus;
                woModelData.WorkOrderStatus = workOrderEditData.WorkOrderStatusId;

                woModelData.WorkOrderType = workOrderEditData.WorkOrderType;
                woModelData.WorkOrderTypeId = workOrderEditData.WorkOrderTypeId;

                woModelData.WarrantyRegistrationNo = workOrderEditData.WarrantyRegistrationNo;
                woModelData.MachineModel = workOrderEditData.MachineModel;
                woModelData.MachineNo = workOrderEditData.MachineNo;
                woModelData.WorkOrderNo = workOrderEditData.WorkOrderNo;

                Logger.o.Info("WorkOrderDataStore.GetEditItemAsync.purchasingDate", workOrderEditData.PurchasingDate);

                woModelData.PurchasingDate = workOrderEditData.PurchasingDate;
                woModelData.ReportTime = workOrderEditData.ReportTime;
                woModelData.EndCustomerName = workOrderEditData.EndCustomerName;
                woModelData.WorkOrderDescription = workOrderEditData.WorkOrderDescription;
                woModelData.MaintenanceDept = workOrderEditData.MaintenanceDept;
                woModelData.AssignedBy = workOrderEditData.AssignedBy;
                woModelData.AssignedOn = workOrderEditData.AssignedOn;
                woModelData.ReportedBy = workOrderEditData.ReportedBy;
                woModelData.ReporterTel = workOrderEditData.ReporterTel;
                woModelData.ConstructionLocation = workOrderEditData.ConstructionLocation;
                woModelData.ContactPerson = workOrderEditData.ContactPerson;
                woModelData.ContactTel = workOrderEditData.ContactTel;
                woModelData.Dealer = workOrderEditData.Dealer;
                woModelData.OrderFeedbackResult = workOrderEditData.OrderFeedbackResult;
                woModelData.FeedbackReason = workOrderEditData.FeedbackReason;
                woModelData.FeedbackTime = workOrderEditData.FeedbackTime;
                woModelData.RejectedBy = workOrderEditData.RejectedBy;
                woModelData.RejectedOn = workOrderEditData.RejectedOn;
                woModelData.RejectReason = workOrderEditData.RejectReason;
                woModelData.OrderDispatchTime = workOrderEditData.OrderDispatchTime;
                woModelData.OnSiteOrNot = workOrderEditData.OnSiteOrNot;
                // Only the exact string "Y" counts as approved; "N", null or any other value gives
                // false.
                woModelData.OfflineApproved = workOrderEditData.OfflineApproved == "Y";
                woModelData.CreateByUser = workOrderEditData.CreateByUser;
                woModelData.CreateByUserName = workOrderEditData.CreateByUserName;
                woModelData.CompleteTime = workOrderEditData.CompleteTime;
                woModelData.LastModifyByUser = workOrderEditData.LastModifyByUser;
                woModelData.LastModifyByUserName = workOrderEditData.LastModifyByUserName;
                // MaxServiceType and MinServiceType come from the outer response, not from the
                // edit model, but are only copied when the edit model is present.
                woModelData.MaxServiceType = workOrderResult.maxServiceType;
                woModelData.MinServiceType = workOrderResult.minServiceType;
                Logger.o.Info("WorkOrderDataStore.GetEditItemAsync.CreateByUser" + woModelData.CreateByUser);

                // Two parallel lists are built: one PartScanInfo per segment, tagged with that
                // segment's SegNo. UpdateWorkOrderSegmentAsync later joins parts back to their
                // segment by SegNo, not by position.
                List<WorkOrderSegment> workOrderSegmentList = new List<WorkOrderSegment>();
                List<PartScanInfo> partScanInfoList = new List<PartScanInfo>();
                if (workOrderEditData.WORD_OrderSegmentDto != null && workOrderEditData.WORD_OrderSegmentDto.Count > 0)
                {
                    foreach (var workOrderSegmentItem in workOrderEditData.WORD_OrderSegmentDto)
                    {
                        PartScanInfo partScanInfo = new PartScanInfo
                        {
                            SegNo = workOrderSegmentItem.SegNo,
                            PartInfoList = new List<PartInfo>()
                        };

                        // A segment without parts still gets a PartScanInfo with an empty
                        // PartInfoList, so both lists stay the same length.
                        if (workOrderSegmentItem.CsaPartDto != null)
                        {
                            foreach (CsaPartDto item in workOrderSegmentItem.CsaPartDto)
                            {
                                PartInfo partInfoItem = new PartInfo
                                {
                                    PartCode = item.MaterialNumber,
                                    PartName = item.MaterialDesc,
                                    Quantity = item.Quantity
                                };
                                partScanInfo.PartInfoList.Add(partInfoItem);
                            }
                        }

                        // Service members are resolved with the synchronous overload against
                        // memberList from this same response. No member store read happens per
                        // segment, and unknown ids become placeholders.
                        WorkOrderSegment vm = new WorkOrderSegment
                        {
                            OrderSegNo = workOrderSegmentItem.OrderSegNo,
                            ServiceType = workOrderSegmentItem.ServiceType,
                            ServiceTypeId = workOrderSegmentItem.ServiceTypeId,
                            ServiceMembers = CWSIDListToServiceMembers(workOrderSegmentItem.ServiceMember, memberList),
                            SegNo = workOrderSegmentItem.SegNo,
                            WorkDescription = workOrderSegmentItem.WorkDescription,
                            WorkOrderNo = workOrderSegmentItem.WorkOrderNo,
                            WorkStatus = workOrderSegmentItem.WorkStatus,
                            WorkStatusId = workOrderSegmentItem.WorkStatusId,
                            Picture = workOrderSegmentItem.Picture
                        };

                        // Change history is copied only when the DTO carries it. Otherwise
                        // SegmentChangeHistory keeps whatever the WorkOrderSegment constructor
                        // set.
                        if (workOrderSegmentItem.WORD_OrderSegmentChangeHistoryDto != null)
                        {
                            List<SegmentChangeHistory> segChgHistoryList = new List<SegmentChangeHistory>();
                            foreach (WORD_OrderSegmentChangeHistoryDto item in workOrderSegmentItem.WORD_OrderSegmentChangeHistoryDto)
                            {
                                SegmentChangeHistory segmentChangeHistory = new SegmentChangeHistory
                                {
                                    Id = item.Id,
                                    OrderSegNo = item.OrderSegNo,
                                    ServiceMember = item.ServiceMember,
                                    WorkOrderNo = item.WorkOrderNo,
                                    WorkStatus = item.WorkStatus,
                                    WorkStatusName = item.WorkStatusName,
                                    WorkLocation = item.WorkLocation,
                                    CreateDate = item.CreateDate
                                };
                                segChgHistoryList.Add(segmentChangeHistory);
                            }
                            vm.SegmentChangeHistory = segChgHistoryList;
                        }

                        workOrderSegmentList.Add(vm);
                        partScanInfoList.Add(partScanInfo);
                    }
                }
                woModelData.WorkOrderSegments = workOrderSegmentList;
                woModelData.PartScanInfoList = partScanInfoList;
            }

            //service type
            List<ServiceType> serviceTypeList = new List<ServiceType>();
            // Service type options come from the outer response and are set even when
            // editWorkOrderModel is null. The Value parsing rule is the same as for departments.
            if (workOrderResult.serviceList != null)
            {
                foreach (SelectListItem selectListItem in workOrderResult.serviceList)
                {
                    ServiceType serviceType = new ServiceType
                    {
                        Id = Convert.ToInt32(selectListItem.Value),
                        Name = selectListItem.Text
                    };
                    serviceTypeList.Add(serviceType);
                };
            }
            woModelData.ServiceList = serviceTypeList;

            return woModelData;
        }

        /// <summary>
        /// Loads the smaller data set for the update screen: basic fields and departments only,
        /// with no segments, members or parts. Returns null for a null response. When
        /// WorkOrderBasicInfoDto is missing, the result carries only the department list.
        /// </summary>
        public async Task<WorkOrder> GetUpdateItemAsync(string id)
        {
            Logger.o.Info("WorkOrderDataStore.GetUpdateItemAsync");

            WorkOrderUpdateDto workOrderResult = await ApiHelper.GetWorkOrderUpdateByWorkOrderNo(id);

            if (workOrderResult == null)
                return null;

            var workOrderBasicInfo = workOrderResult.WorkOrderBasicInfoDto;
            WorkOrder workOrder = new WorkOrder();
            if (workOrderBasicInfo != null)
            {
                workOrder.WorkOrderStatusName = workOrderBasicInfo.WorkOrderStatusName;
                workOrder.WorkOrderStatus = workOrderBasicInfo.WorkOrderStatus;

                workOrder.WarrantyRegistrationNo = workOrderBasicInfo.WarrantyRegistrationNo;
                workOrder.MachineModel = workOrderBasicInfo.MachineModel;
                workOrder.MachineNo = workOrderBasicInfo.MachineNo;
                workOrder.WorkOrderNo = workOrderBasicInfo.WorkOrderNo;

                workOrder.PurchasingDate = workOrderBasicInfo.PurchasingDate;
                workOrder.ReportTime = workOrderBasicInfo.ReportTime;
                workOrder.EndCustomerName = workOrderBasicInfo.EndCustomerName;
                workOrder.WorkOrderDescription = workOrderBasicInfo.WorkOrderDescription;
                workOrder.MaintenanceDept = workOrderBasicInfo.MaintenanceDept;
                workOrder.ReportedBy = workOrderBasicInfo.ReportedBy;
                workOrder.ReporterTel = workOrderBasicInfo.ReporterTel;
                workOrder.ConstructionLocation = workOrderBasicInfo.ConstructionLocation;

                workOrder.ContactPerson = workOrderBasicInfo.ContactPerson;
                workOrder.ContactTel = workOrderBasicInfo.ContactTel;
                workOrder.Dealer = workOrderBasicInfo.Dealer;
                // As in GetEditItemAsync, the service type bounds are read from the outer response
                // but copied only inside the basic-info branch.
                workOrder.MaxServiceType = workOrderResult.MaxServiceType;
                workOrder.MinServiceType = workOrderResult.MinServiceType;
                Logger.o.Info("WorkOrderDataStore416" + workOrderResult.MaxServiceType);
                Logger.o.Info("WorkOrderDataStore417" + workOrderResult.MinServiceType);
            }

            // Departments are parsed the same way as in GetEditItemAsync, so a non-numeric Value
            // throws here too.
            List<ServiceDepartment> departmentList = new List<ServiceDepartment>();
            if (workOrderResult.DepartmentList != null)
            {
                foreach (SelectListItem selectListItem in workOrderResult.DepartmentList)
                {
                    ServiceDepartment department = new ServiceDepartment
                    {
                        DepartmentCode = null,
                        DepartmentName = selectListItem.Text,
                        Id = Convert.ToInt32(selectListItem.Value)
                    };
                    departmentList.Add(department);
                }
            }
            workOrder.DepartmentList = departmentList;

            return workOrder;
        }

        /// <summary>
        /// Returns a full work order with segments, parts and change history. In offline mode it
        /// returns the cached current work order and ignores id.
        /// </summary>
        public async Task<WorkOrder> GetItemAsync(string id)
        {
            Logger.o.Info("WorkOrderDataStore.GetItemAsync");

            if (Utility.GetOffLineOperationModeFlag())
            {
                return Utility.GetCurrentWorkOrder();
            }
            else
            {
                WorkOrderSegmentDto workOrderResult = await ApiHelper.GetWorkOrderByWorkOrderNo(id);
                // The offline flag is read again once the request returns. If it is set at that
                // point, the cached work order is returned and the response is discarded.
                if (Utility.GetOffLineOperationModeFlag())
                {
                    return Utility.GetCurrentWorkOrder();
                }
                // A null response without the offline flag gives null.
                if (workOrderResult == null)
                    return null;

                WorkOrder workOrder = new WorkOrder
                {
                    WorkOrderSource = workOrderResult.WorkOrderSource,
                    WorkOrderStatusName = workOrderResult.WorkOrderStatus,
                    WorkOrderStatus = workOrderResult.WorkOrderStatusId,

                    WorkOrderType = workOrderResult.WorkOrderType,
                    WorkOrderTypeId = workOrderResult.WorkOrderTypeId,

                    WarrantyRegistrationNo = workOrderResult.WarrantyRegistrationNo,
                    MachineModel = workOrderResult.MachineModel,
                    MachineNo = workOrderResult.MachineNo,
                    WorkOrderNo = workOrderResult.WorkOrderNo,

                    PurchasingDate = workOrderResult.PurchasingDate,
                    ReportTime = workOrderResult.ReportTime,
                    EndCustomerName = workOrderResult.EndCustomerName,
                    WorkOrderDescription = workOrderResult.WorkOrderDescription,
                    MaintenanceDept = workOrderResult.MaintenanceDept,
                    AssignedOn = workOrderResult.AssignedOn,
                    AssignedBy = workOrderResult.AssignedBy,
                    ReportedBy = workOrderResult.ReportedBy,
                    ReporterTel = workOrderResult.ReporterTel,
                    ConstructionLocation = workOrderResult.ConstructionLocation,

                    ContactPerson = workOrderResult.ContactPerson,
                    ContactTel = workOrderResult.ContactTel,
                    Dealer = workOrderResult.Dealer,
                    OrderFeedbackResult = workOrderResult.OrderFeedbackResult,
                    FeedbackReason = workOrderResult.FeedbackReason,
                    FeedbackTime = workOrderResult.FeedbackTime,
                    RejectedBy = workOrderResult.RejectedBy,
                    RejectedOn = workOrderResult.RejectedOn,
                    RejectReason = workOrderResult.RejectReason,
                    OrderDispatchTime = workOrderResult.OrderDispatchTime,
                    OnSiteOrNot = workOrderResult.OnSiteOrNot,
                    OfflineApproved = workOrderResult.OfflineApproved == "Y"
                };

                // The same parallel segment and PartScanInfo lists as in GetEditItemAsync are
                // built, keyed by SegNo.
                List<WorkOrderSegment> workOrderSegmentList = new List<WorkOrderSegment>();
                List<PartScanInfo> partScanInfoList = new List<PartScanInfo>();

                if (workOrderResult.WORD_OrderSegmentDto != null && workOrderResult.WORD_OrderSegmentDto.Count > 0)
                {
                    foreach (var workOrderSegmentItem in workOrderResult.WORD_OrderSegmentDto)
                    {
                        PartScanInfo partScanInfo = new PartScanInfo
                        {
                            SegNo = workOrderSegmentItem.SegNo,
                            PartInfoList = new List<PartInfo>()
                        };

                        if (workOrderSegmentItem.CsaPartDto != null)
                        {
                            foreach (CsaPartDto item in workOrderSegmentItem.CsaPartDto)
                            {
                                PartInfo partInfoItem = new PartInfo
                                {
                                    PartCode = item.MaterialNumber,
                                    PartName = item.MaterialDesc,
                                    Quantity = item.Quantity
                                };
                                partScanInfo.PartInfoList.Add(partInfoItem);
                            }
                        }

                        // Unlike GetEditItemAsync, members are looked up in the member store by
                        // the async overload. That means one store read per segment, and two when
                        // a lookup misses. Matching is case-insensitive.
                        WorkOrderSegment workOrderSegment = new WorkOrderSegment
                        {
                            OrderSegNo = workOrderSegmentItem.OrderSegNo,
                            ServiceType = workOrderSegmentItem.ServiceType,
                            ServiceTypeId = workOrderSegmentItem.ServiceTypeId,
                            ServiceMembers = await CWSIDListToServiceMembers(workOrderSegmentItem.ServiceMember),
                            SegNo = workOrderSegmentItem.SegNo,
                            WorkDescription = workOrderSegmentItem.WorkDescription,
                            WorkOrderNo = workOrderSegmentItem.WorkOrderNo,
                            WorkStatus = workOrderSegmentItem.WorkStatus,
                            WorkStatusId = workOrderSegmentItem.WorkStatusId,
                            Picture = workOrderSegmentItem.Picture
                        };

                        if (workOrderSegmentItem.WORD_OrderSegmentChangeHistoryDto != null)
                        {
                            List<SegmentChangeHistory> segChgHistoryList = new List<SegmentChangeHistory>();
                            foreach (WORD_OrderSegmentChangeHistoryDto item in workOrderSegmentItem.WORD_OrderSegmentChangeHistoryDto)
                            {
                                SegmentChangeHistory segmentChangeHistory = new SegmentChangeHistory
                                {
                                    Id = item.Id,
                                    OrderSegNo = item.OrderSegNo,
                                    ServiceMember = item.ServiceMember,
                                    WorkOrderNo = item.WorkOrderNo,
                                    WorkStatus = item.WorkStatus,
                                    WorkStatusName = item.WorkStatusName,
                                    WorkLocation = item.WorkLocation,
                                    CreateDate = item.CreateDate
                                };
                                segChgHistoryList.Add(segmentChangeHistory);
                            }
                            workOrderSegment.SegmentChangeHistory = segChgHistoryList;
                        }

                        workOrderSegmentList.Add(workOrderSegment);
                        partScanInfoList.Add(partScanInfo);
                        // MyWorkOrderSegNo is overwritten on every pass, so it ends as the
                        // OrderSegNo of the last segment in the list. With segments "S1" then "S2"
                        // it becomes "S2", and it stays unset when there are no segments.
                        workOrder.MyWorkOrderSegNo = workOrderSegment.OrderSegNo;
                    }
                }
                workOrder.WorkOrderSegments = workOrderSegmentList;
                workOrder.PartScanInfoList = partScanInfoList;

                return workOrder;
            }
        }

        /// <summary>
        /// Requests one page of work orders matching the filters and maps each one to a WorkOrder
        /// with lightweight segments. offset and limit pass through unchanged. A source or on-site
        /// value of "全部" is sent as null rather than as that text. Type and Dealer are always sent
        /// as null.
        /// </summary>
        public async Task<PageWorkOrderList> GetItemsByConditionsAsync(string createByUser, List<long> departmentIds, string workOrderSource, int[] workOrderStatus, string onSiteOrNot, string searchCriteria, int offset, int limit, bool orderByLastUpdatedTime = false)
        {
            Logger.o.Info("WorkOrderDataStore.GetItemsByConditionsAsync");

            List<WorkOrder> workOrderItems = new List<WorkOrder>();

            PagedWOResultRequestDto dto = new PagedWOResultRequestDto
            {
                limit = limit,
                offset = offset,
                CreateByUser = createByUser,
                WorkOrderNoOrMachineNo = searchCriteria,
                WorkOrderSource = workOrderSource == "全部" ? null : workOrderSource,
                OnSiteOrNot = onSiteOrNot == "全部" ? null : onSiteOrNot,
                Status = workOrderStatus,
                Type = null,
                Dealer = null,
                OrderByLastUpdatedTime = orderByLastUpdatedTime
            };
            // Department ids are sent as strings, so [12, 7] becomes ["12", "7"]. A null or empty
            // list sends null, not an empty array.
            if (departmentIds != null && departmentIds.Count > 0)
            {
                dto.Department = new string[departmentIds.Count];
                for (int i = 0; i < departmentIds.Count; i++)
                {
                    dto.Department[i] = departmentIds[i].ToString();
                }
            }
            else
            {
                dto.Department = null;
            }

            PagedWorkOrderResult pagedResult = await ApiHelper.GetWorkOrders(dto);

            // A null result becomes an empty page with Amount 0 and IsOffline left at its default.
            if (pagedResult == null)
                return new PageWorkOrderList { Amount = 0, WorkOrderList = null };

            // A result with null data also gives Amount 0 and a null WorkOrderList, but passes the
            // result's isOffline flag through.
            if (pagedResult.data == null)
                return new PageWorkOrderList { Amount = 0, IsOffline = pagedResult.isOffline, WorkOrderList = null };

            foreach (WorkOrderSegmentDto item in pagedResult.data)
            {
                // Rows for the list view carry no parts, change history or service members. Their
                // segments hold only scalar fields.
                WorkOrder vm = new WorkOrder
                {
                    WorkOrderSource = item.WorkOrderSource,
                    WorkOrderStatusName = item.WorkOrderStatus,
                    WorkOrderStatus = item.WorkOrderStatusId,

                    WorkOrderType = item.WorkOrderType,
                    WorkOrderTypeId = item.WorkOrderTypeId,

                    WarrantyRegistrationNo = item.WarrantyRegistrationNo,
                    MachineModel = item.MachineModel,
                    MachineNo = item.MachineNo,
                    WorkOrderNo = item.WorkOrderNo,

                    PurchasingDate = item.PurchasingDate,
                    ReportTime = item.ReportTime,
                    EndCustomerName = item.EndCustomerName,
                    WorkOrderDescription = item.WorkOrderDescription,
                    MaintenanceDept = item.MaintenanceDept,
                    ReportedBy = item.ReportedBy,
                    ReporterTel = item.ReporterTel,
                    ConstructionLocation = item.ConstructionLocation,

                    ContactPerson = item.ContactPerson,
                    ContactTel = item.ContactTel,
                    Dealer = item.Dealer,
                    WorkOrderLevel = item.WorkOrderLevel,
                    OfflineApproved = item.OfflineApproved == "Y"
                };
                List<WorkOrderSegment> workOrderSegmentList = new List<WorkOrderSegment>();
                if (item.WORD_OrderSegmentDto != null && item.WORD_OrderSegmentDto.Count > 0)
                {
                    foreach (var workOrderSegmentItem in item.WORD_OrderSegmentDto)
                    {
                        WorkOrderSegment workOrderSegment = new WorkOrderSegment
                        {
                            OrderSegNo = workOrderSegmentItem.OrderSegNo,
                            ServiceType = workOrderSegmentItem.ServiceType,
                            ServiceTypeId = workOrderSegmentItem.ServiceTypeId,
                            SegNo = workOrderSegmentItem.SegNo,
                            WorkDescription = workOrderSegmentItem.WorkDescription,
                            WorkOrderNo = workOrderSegmentItem.WorkOrderNo,
                            WorkStatus = workOrderSegmentItem.WorkStatus,
                            WorkStatusId = workOrderSegmentItem.WorkStatusId,
                            Picture = workOrderSegmentItem.Picture
                        };
                        workOrderSegmentList.Add(workOrderSegment);
                    }
                }
                vm.WorkOrderSegments = workOrderSegmentList;
                workOrderItems.Add(vm);
            }

            // Amount comes from the server's amount field, not from the number of items mapped on
            // this page.
            return new PageWorkOrderList { WorkOrderList = workOrderItems, Amount = pagedResult.amount };
        }

        /// <summary>
        /// Loads work items filtered by segment status. Offline, it returns a filtered copy of the
        /// cached executing list. Online, it returns a server page in which each row stands for one
        /// segment rather than a whole order.
        /// </summary>
        public async Task<PageWorkOrderList> GetSegmentItemsByWorkOrderSegmentStatusAsync(string workOrderSegmentStatus, string searchCriteria, int skipCount, int requestedAmount)
        {
            Logger.o.Info("WorkOrderDataStore.GetSegmentItemsByWorkOrderSegmentStatusAsync");

            List<WorkOrder> workOrderItems = new List<WorkOrder>();

            if (Utility.GetOffLineOperationModeFlag())
            {
                // Offline, only the literal statuses "执行中" and "全部" return anything; any other
                // value yields an empty page with Amount 0. searchCriteria, skipCount and
                // requestedAmount are ignored, so the whole filtered list comes back as one page.
                if (workOrderSegmentStatus.Equals("执行中") || workOrderSegmentStatus.Equals("全部"))
                {
                    var ret = Utility.GetExecutingWorkOrderList();
                    foreach (var retItem in ret)
                    {
                        // Only cached orders whose WorkOrderStatus is 4, 5, 6 or 8 are kept, and
                        // the same set applies to both accepted strings. The cached objects
                        // themselves are added, not copies, so changing a returned item changes
                        // the cache.
                        if (retItem.WorkOrderStatus == 4
                            || retItem.WorkOrderStatus == 5
                            || retItem.WorkOrderStatus == 6
                            || retItem.WorkOrderStatus == 8)
                        {
                            workOrderItems.Add(retItem);
                        }
                    }
                }
                return new PageWorkOrderList { Amount = workOrderItems.Count, WorkOrderList = workOrderItems };
            }
            else
            {
                // Utility turns the status name into an id. OnsiteOrNot is fixed to "Y" for every
                // request.
                PagedMYWOResultRequestDto pagedMyWoDto = new PagedMYWOResultRequestDto
                {
                    Status = Utility.GetWorkOrderStatusIdByName(workOrderSegmentStatus),
                    OnsiteOrNot = "Y",
                    WorkOrderNoOrMachineNo = searchCriteria,
                    offset = skipCount,
                    limit = requestedAmount
                };

                PagedWorkOrderResult pagedResult = await ApiHelper.GetWorkOrdersBySegStatus(pagedMyWoDto);


                if (pagedResult == null)
                    return new PageWorkOrderList { Amount = 0, WorkOrderList = null };

                if (pagedResult.data == null)
                    return new PageWorkOrderList { Amount = 0, IsOffline = pagedResult.isOffline, WorkOrderList = null };

                foreach (WorkOrderSegmentDto item in pagedResult.data)
                {
                    // Each row is a segment. The order-level status fields take the segment's
                    // WorkStatus and WorkStatusId, MyWorkOrderSegNo takes its OrderSegNo, and
                    // WorkOrderSegments is explicitly null, so segment details need a separate
                    // load such as GetItemAsync.
                    WorkOrder vm = new WorkOrder
                    {
                        WorkOrderSource = item.WorkOrderSource,
                        WorkOrderStatusName = item.WorkStatus,
                        WorkOrderStatus = item.WorkStatusId,

                        WorkOrderType = item.WorkOrderType,
                        WorkOrderTypeId = item.WorkOrderTypeId,

                        WarrantyRegistrationNo = item.WarrantyRegistrationNo,
                        MachineModel = item.MachineModel,
                        MachineNo = item.MachineNo,
                        WorkOrderNo = item.WorkOrderNo,

                        PurchasingDate = item.PurchasingDate,
                        ReportTime = item.ReportTime,
                        EndCustomerName = item.EndCustomerName,
                        WorkOrderDescription = item.WorkOrderDescription,
                        MaintenanceDept = item.MaintenanceDept,
                        ReportedBy = item.ReportedBy,
                        ReporterTel = item.ReporterTel,
                        ConstructionLocation = item.ConstructionLocation,

                        ContactPerson = item.ContactPerson,
                        ContactTel = item.ContactTel,
                        Dealer = item.Dealer,
                        OnSiteOrNot = item.OnSiteOrNot,
                        CreateByUser = item.CreateByUser,
                        MyWorkOrderSegNo = item.OrderSegNo,
                        WorkOrderSegments = null,
                        OrderDispatchTime = item.OrderDispatchTime,
                        OfflineApproved = item.OfflineApproved == "Y",
                        WorkOrderLevel = item.WorkOrderLevel
                    };

                    workOrderItems.Add(vm);
                }
                return new PageWorkOrderList { WorkOrderList = workOrderItems, Amount = pagedResult.amount };
            }
        }
        /// <summary>
        /// Not supported; every call throws NotSupportedException.
        /// </summary>
        public Task<IEnumerable<WorkOrder>> GetItemsAsync(bool forceRefresh = false)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported; every call throws NotSupportedException.
        /// </summary>
        public Task<IEnumerable<WorkOrder>> SearchItemsAsync(WorkOrder item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sends only the basic fields edited on the update screen and returns the server's boolean
        /// unchanged. OnSiteOrNot, OfflineApproved, assignment data and segments are not placed in
        /// this DTO.
        /// </summary>
        public async Task<bool> UpdateItemAsync(WorkOrder item)
        {
            Logger.o.Info("WorkOrderDataStore.UpdateItemAsync");

            WorkOrderBasicInfoDto dto = new WorkOrderBasicInfoDto()
            {
                WorkOrderNo = item.WorkOrderNo,
                WorkOrderStatus = item.WorkOrderStatus,
                MachineNo = item.MachineNo,
                MachineModel = item.MachineModel,
                WorkOrderDescription = item.WorkOrderDescription,
                MaintenanceDept = item.MaintenanceDept,
                EndCustomerName = item.EndCustomerName,
                ReportedBy = item.ReportedBy,
                ReporterTel = item.ReporterTel,
                ConstructionLocation = item.ConstructionLocation,
                ReportTime = item.ReportTime,
                WarrantyRegistrationNo = item.WarrantyRegistrationNo
            };
            Logger.o.Info("WorkOrderDataStore.UpdateItemAsync.purchasingDate", item.PurchasingDate);
            dto.PurchasingDate = item.PurchasingDate;
            dto.ContactPerson = item.ContactPerson;
            dto.ContactTel = item.ContactTel;
            dto.Dealer = item.Dealer;

            return await ApiHelper.UpdateWorkOrder(dto);
        }

        /// <summary>
        /// Sends the whole work order, including its segments and their parts. Status, assignment,
        /// feedback and completion fields are copied, and each segment is rebuilt from the model
        /// with its member objects turned back into CWSIDs.
        /// </summary>
        public async Task<bool> UpdateWorkOrderSegmentAsync(WorkOrder item)
        {
            Logger.o.Info("WorkOrderDataStore.UpdateWorkOrderSegmentAsync");

            WorkOrderSegmentDto dto = new WorkOrderSegmentDto
            {
                WorkOrderNo = item.WorkOrderNo,

                WorkOrderType = item.WorkOrderType,
                WorkOrderTypeId = item.WorkOrderTypeId
            };
            // The status id is included only when the model's status is 9. For any other value,
            // WorkOrderStatusId stays at the DTO's default.
            if (item.WorkOrderStatus == 9)
            {
                dto.WorkOrderStatusId = item.WorkOrderStatus;
            }
            dto.MachineNo = item.MachineNo;
            dto.MachineModel = item.MachineModel;
            dto.WorkOrderDescription = item.WorkOrderDescription;
            dto.MaintenanceDept = item.MaintenanceDept;
            dto.EndCustomerName = item.EndCustomerName;
            dto.ReportedBy = item.ReportedBy;
            dto.ReporterTel = item.ReporterTel;
            dto.ConstructionLocation = item.ConstructionLocation;
            dto.ReportTime = item.ReportTime;
            dto.WarrantyRegistrationNo = item.WarrantyRegistrationNo;
            Logger.o.Info("WorkOrderDataStore.UpdateWorkOrderSegmentAsync.purchasingDate", item.PurchasingDate);
            dto.PurchasingDate = item.PurchasingDate;
            dto.ContactPerson = item.ContactPerson;
            dto.ContactTel = item.ContactTel;
            dto.Dealer = item.Dealer;
            dto.OnSiteOrNot = item.OnSiteOrNot;

            //setting workorder assigned by and assigned time
            dto.AssignedBy = item.AssignedBy;
            dto.AssignedOn = item.AssignedOn;

            dto.FeedbackReason = item.FeedbackReason;
            dto.FeedbackTime = item.FeedbackTime;
            dto.CompleteFeedback = item.CompleteFeedback;
            dto.DispatchFeedback = item.DispatchFeedback;
            dto.CompleteTime = item.CompleteTime;

            //deal with workorder segment info here
            dto.WORD_OrderSegmentDto = new List<WORD_OrderSegmentDto>();

            // A null WorkOrderSegments sends an empty segment list, since the list was created
            // just above.
            if (item.WorkOrderSegments != null)
            {
                foreach (WorkOrderSegment segment in item.WorkOrderSegments)
                {
                    WORD_OrderSegmentDto segmentDto = new WORD_OrderSegmentDto();
                    segmentDto.SegNo = segment.SegNo;
                    segmentDto.OrderSegNo = segment.OrderSegNo;
                    // Placeholder members from loading still carry their original id, so
                    // unresolved ids go back to the server unchanged.
                    segmentDto.ServiceMember = ServiceMembersToCWSIDList(segment.ServiceMembers);
                    segmentDto.ServiceType = segment.ServiceType;
                    segmentDto.ServiceTypeId = segment.ServiceTypeId;
                    segmentDto.WorkOrderNo = segment.WorkOrderNo;
                    segmentDto.WorkDescription = segment.WorkDescription;
                    segmentDto.WorkStatus = segment.WorkStatus;
                    segmentDto.WorkStatusId = segment.WorkStatusId;
                    // Parts are joined by SegNo: every PartScanInfo whose SegNo equals this
                    // segment's contributes its parts, so duplicate entries merge. Example:
                    // entries for SegNo 1 (part P) and SegNo 2 (part Q) give segment 2 only Q.
                    // Each part is stamped with the segment's SegNo and with its OrderSegNo as
                    // OrderNo.
                    segmentDto.CsaPartDto = new List<CsaPartDto>();
                    if (item.PartScanInfoList != null)
                    {
                        foreach (PartScanInfo partScanInfoitem in item.PartScanInfoList)
                        {
                            if (partScanInfoitem.SegNo.Equals(segment.SegNo))
                            {
                                if (partScanInfoitem.PartInfoList != null)
                                {
                                    foreach (PartInfo partInfo in partScanInfoitem.PartInfoList)
                                    {
                                        CsaPartDto csaPartDto = new CsaPartDto();
                                        csaPartDto.SegNo = segment.SegNo;
                                        csaPartDto.OrderNo = segment.OrderSegNo;
                                        csaPartDto.MaterialDesc = partInfo.PartName;
                                        csaPartDto.MaterialNumber = partInfo.PartCode;
                                        csaPartDto.Quantity = partInfo.Quantity;
                                        segmentDto.CsaPartDto.Add(csaPartDto);
                                    }


                                }
                            }
                        }
                    }
                    dto.WORD_OrderSegmentDto.Add(segmentDto);
                }
            }
            return await ApiHelper.UpdateWorkOrderSegment(dto);
        }

        /// <summary>
        /// Records a segment status change. Online, it is sent straight to the server. Offline, it
        /// is queued as an "UpdateWorkOrderSegment" operation, an "OfflineQueueChanged" message is
        /// sent, and the three cached copies are patched so later offline reads show the new
        /// status. The method then returns true without contacting the server.
        /// </summary>
        public async Task<bool> UpdateWorkOrderSegmentAsync(SegmentChangeHistory item)
        {
            Logger.o.Info("WorkOrderDataStore.UpdateWorkOrderSegmentAsync");

            // WorkStatusName is not part of the DTO; the offline branch uses it only to patch the
            // caches.
            WORD_OrderSegmentChangeHistoryDto dto = new WORD_OrderSegmentChangeHistoryDto
            {
                OrderSegNo = item.OrderSegNo,
                ServiceMember = item.ServiceMember,
                WorkOrderNo = item.WorkOrderNo,
                Id = item.Id,
                WorkLocation = item.WorkLocation,
                WorkStatus = item.WorkStatus,
                CreateDate = item.CreateDate
            };

            if (Utility.GetOffLineOperationModeFlag())
            {
                //add and enqueue the operation here locally, will deal with dto later
                Operation op = new Operation
                {
                    Type = "UpdateWorkOrderSegment",
                    SegmentChangeHistory = dto
                };
                // The operation is queued before any cache is changed, and the message is sent
                // with this store as its sender.
                QueueHelper.Enqueue(op);
                MessagingCenter.Send<WorkOrderDataStore>(this, "OfflineQueueChanged");

                //need to update current wo and current wo segment and current cached executing wo list cached
                WorkOrder workOrder = Utility.GetCurrentWorkOrder();
                if (workOrder != null)
                {
                    workOrder.WorkOrderStatus = item.WorkStatus;
                    workOrder.WorkOrderStatusName = item.WorkStatusName;
                    if (workOrder.WorkOrderSegments != null)
                    {
                        foreach (WorkOrderSegment workOrderSegment in workOrder.WorkOrderSegments)
                        {
                            if (workOrderSegment.OrderSegNo.Equals(item.OrderSegNo))
                            {
                                workOrderSegment.WorkStatusId = item.WorkStatus;
                                workOrderSegment.WorkStatus = item.WorkStatusName;
                            }
                        }
                    }
                    Utility.SetCurrentWorkOrder(workOrder);
                }

                // The cached current segments get the same per-segment update and are written back
                // with SetCurrentSegments.
                List<WorkOrderSegment> workOrderSegments = Utility.GetCurrentSegments();
                if (workOrderSegments != null)
                {
                    foreach (WorkOrderSegment currentWorkOrderSegment in workOrderSegments)
                    {
                        if (currentWorkOrderSegment.OrderSegNo.Equals(item.OrderSegNo))
                        {
                            currentWorkOrderSegment.WorkStatusId = item.WorkStatus;
                            currentWorkOrderSegment.WorkStatus = item.WorkStatusName;
                        }
                    }
                    Utility.SetCurrentSegments(workOrderSegments);
                }

                // In the executing list, only orders whose MyWorkOrderSegNo equals the changed
                // OrderSegNo are touched. Example: for rows "S1" and "S2" and a change to "S2",
                // only the "S2" row's status changes. Its inner segment loop is skipped when
                // WorkOrderSegments is null, as it is for rows from the online segment query.
                IEnumerable<WorkOrder> workOrders = Utility.GetExecutingWorkOrderList();
                if (workOrders != null)
                {
                    foreach (WorkOrder wo in workOrders)
                    {
                        if (wo.MyWorkOrderSegNo == item.OrderSegNo)
                        {
                            wo.WorkOrderStatus = item.WorkStatus;
                            wo.WorkOrderStatusName = item.WorkStatusName;
                            if (wo.WorkOrderSegments != null)
                            {
                                foreach (WorkOrderSegment workOrderSegment in wo.WorkOrderSegments)
                                {
                                    if (workOrderSegment.OrderSegNo.Equals(item.OrderSegNo))
                                    {
                                        workOrderSegment.WorkStatusId = item.WorkStatus;
                                        workOrderSegment.WorkStatus = item.WorkStatusName;
                                    }
                                }
                            }
                        }
                    }
                    Utility.SetExecutingWorkOrderList(workOrders);
                }

                return true;
            }
            // Online, the server's result is returned, and no cached data is changed on this path.
            return await ApiHelper.UpdateSegmentItem(dto);
        }
    }
}
