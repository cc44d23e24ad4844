// Stands in for the app's backend: work orders, their segments (visits) with status history, photos
// per segment and type, and the part-scan lookup. Status ids: 1 to dispatch, 2 rejected, 3 to depart,
// 4 to arrive, 5 to finish, 6 temporarily left, 7 tentatively closed, 8 finished, 9 completed.
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace QuadaFen.Stubs
{
    public sealed partial class StubServer
    {
        static readonly string[] StatusNames = { null, "待派工", "已退单", "待出发", "执行中-待到达", "执行中-待完工", "执行中-暂离", "暂结", "执行中-已完工", "已完成" };

        /// <summary>A visit may enter a status only from these statuses.</summary>
        static readonly Dictionary<int, int[]> AllowedFrom = new()
        {
            [4] = new[] { 3, 7 }, [5] = new[] { 4 }, [6] = new[] { 5 }, [7] = new[] { 6 }, [8] = new[] { 5 }, [9] = new[] { 8 }
        };

        /// <summary>The order fields a dispatcher or the applicant may edit (not the dealer, which scopes who sees it).</summary>
        static readonly string[] BasicFields =
        {
            "machineNo", "machineModel", "warrantyRegistrationNo", "maintenanceDept", "reportedBy", "reporterTel",
            "reportTime", "endCustomerCode", "endCustomerName", "appointmentTime", "contactPerson", "contactTel",
            "purchasingDate", "serviceCarNumber", "workHour", "constructionLocation", "workOrderDescription"
        };

        static readonly string[] DispatchFields =
        {
            "onSiteOrNot", "workOrderType", "workOrderTypeId", "assignedBy", "assignedOn", "feedbackReason", "feedbackTime",
            "completeFeedback", "dispatchFeedback", "completeTime"
        };

        static int Status(JsonNode o, string key) => (int)(J.L(o?[key]) ?? 0);

        static IEnumerable<JsonObject> Segments(JsonObject wo) =>
            (wo["worD_OrderSegmentDto"] as JsonArray ?? (JsonArray)(wo["worD_OrderSegmentDto"] = new JsonArray())).OfType<JsonObject>();

        static void SetStatus(JsonObject o, string idKey, string nameKey, int status)
        {
            o[idKey] = status;
            o[nameKey] = StatusNames[status];
        }

        /// <summary>The order follows its visits: the lowest status of those not completed, 9 when all are.</summary>
        static void UpdateOrderStatus(JsonObject wo)
        {
            var open = Segments(wo).Select(s => Status(s, "workStatusId")).Where(s => s != 9).ToList();
            var status = !Segments(wo).Any() ? Status(wo, "workOrderStatusId") : open.Count == 0 ? 9 : open.Min();
            SetStatus(wo, "workOrderStatusId", "workOrderStatus", status);
            if (status == 9)
            {
                wo["completeTime"] ??= J.Now();
            }
        }

        static void Touch(JsonObject wo, JsonObject me)
        {
            wo["lastModifyByUser"] = J.S(me["login"]);
            wo["lastModifyByUserName"] = J.S(me[Store.IsEnglish(me) ? "nameEN" : "nameCN"]);
            wo["lastModifyDate"] = J.Now();
        }

        bool Visible(JsonObject me, JsonObject wo) => Store.SeesAll(me) || J.S(wo["dealer"]) == J.S(me["dealer"])
            || Segments(wo).Any(s => IsMember(me, s));

        static bool IsMember(JsonObject me, JsonObject seg) =>
            J.List(seg["serviceMember"]).Contains(J.S(me["cwsid"]), StringComparer.OrdinalIgnoreCase);

        JsonObject Order(JsonObject me, string no)
        {
            var wo = Store.All("workOrders").FirstOrDefault(w => J.S(w["workOrderNo"]) == no);
            return wo != null && Visible(me, wo) ? wo : null;
        }

        (JsonObject Order, JsonObject Seg) FindSegment(string orderSegNo)
        {
            foreach (var wo in Store.All("workOrders"))
            {
                var seg = Segments(wo).FirstOrDefault(s => J.S(s["orderSegNo"]) == orderSegNo);
                if (seg != null)
                {
                    return (wo, seg);
                }
            }
            return (null, null);
        }

        JsonObject ServiceType(JsonNode id) => Store.All("lookups").FirstOrDefault(l => J.S(l["list"]) == "serviceTypes" && J.S(l["value"]) == J.S(id));

        JsonObject OrderType(JsonObject wo) => Store.All("lookups").FirstOrDefault(l => J.S(l["list"]) == "workOrderTypes" && J.S(l["value"]) == J.S(wo["workOrderTypeId"]));

        JsonArray Items(JsonObject me, string list) => new JsonArray(Store.All("lookups").Where(l => J.S(l["list"]) == list)
            .Select(l => Item(J.S(l["value"]), Text(me, l))).ToArray<JsonNode>());

        JsonArray DepartmentItems(JsonObject me) => new JsonArray(MyDepartments(me)
            .Select(d => Item(J.S(d["id"]), J.S(d[Store.IsEnglish(me) ? "departmentName_EN" : "departmentName_CN"]))).ToArray<JsonNode>());

        string NextOrderNo()
        {
            var prefix = "WO" + DateTime.Now.ToString("yyyyMMdd");
            var last = Store.All("workOrders").Select(w => J.S(w["workOrderNo"]) ?? "").Where(n => n.StartsWith(prefix))
                .Select(n => int.TryParse(n.Substring(prefix.Length), out var i) ? i : 0).DefaultIfEmpty(0).Max();
            return prefix + (last + 1).ToString("D3");
        }

        void MapWorkOrders()
        {
            App.MapGet("/api/work-orders/create-form", (HttpContext c) =>
            {
                lock (Store.Lock)
                {
                    var me = Me(c);
                    return Ok(new JsonObject
                    {
                        ["MainDealer"] = J.S(me["dealer"]),
                        ["Departments"] = DepartmentItems(me),
                        ["ServiceCars"] = Items(me, "serviceCars")
                    });
                }
            });

            App.MapPost("/api/work-orders", async (HttpContext c) =>
            {
                var wo = await Body(c);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var type = Store.All("lookups").First(l => J.S(l["list"]) == "workOrderTypes");
                    wo["workOrderNo"] = NextOrderNo();
                    SetStatus(wo, "workOrderStatusId", "workOrderStatus", 1);
                    wo["workOrderSource"] = "代理提报";
                    wo["workOrderTypeId"] ??= J.L(type["value"]);
                    wo["workOrderType"] ??= Text(me, type);
                    wo["dealer"] ??= J.S(me["dealer"]);
                    wo["onSiteOrNot"] ??= "Y";
                    wo["offlineApproved"] ??= "N";
                    wo["reportTime"] ??= J.Now();
                    wo["createDate"] = J.Now();
                    wo["createByUser"] = J.S(me["login"]);
                    wo["createByUserName"] = J.S(me[Store.IsEnglish(me) ? "nameEN" : "nameCN"]);
                    wo["worD_OrderSegmentDto"] = new JsonArray();
                    Touch(wo, me);
                    Store.Arr("workOrders").Add(wo);
                    return Ok(wo);
                }
            });

            App.MapGet("/api/work-orders/{no}", (HttpContext c, string no) =>
            {
                lock (Store.Lock)
                {
                    var wo = Order(Me(c), no);
                    return wo == null ? NotFound() : Ok(wo);
                }
            });

            App.MapGet("/api/work-orders/{no}/edit-form", (HttpContext c, string no) =>
            {
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var wo = Order(me, no);
                    if (wo == null)
                    {
                        return NotFound();
                    }
                    var members = Store.All("members").Where(m => J.S(m["DealerCode"]) == J.S(wo["dealer"]))
                        .Select(m => J.Pick(m, "CWSID", "Name", "ServiceLevel", "Contact", "OnJob", "Department", "DealerCode"));
                    var type = OrderType(wo);
                    return Ok(new JsonObject
                    {
                        ["workOrderStatusId"] = Status(wo, "workOrderStatusId"),
                        ["editWorkOrderModel"] = J.Clone(wo),
                        ["departmentList"] = DepartmentItems(me),
                        ["memberList"] = new JsonArray(members.ToArray<JsonNode>()),
                        ["assignedByList"] = new JsonArray(),
                        ["carList"] = Items(me, "serviceCars"),
                        ["serviceList"] = Items(me, "serviceTypes"),
                        ["minServiceType"] = J.L(type?["minServiceType"]),
                        ["maxServiceType"] = J.L(type?["maxServiceType"])
                    });
                }
            });

            App.MapGet("/api/work-orders/{no}/update-form", (HttpContext c, string no) =>
            {
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var wo = Order(me, no);
                    if (wo == null)
                    {
                        return NotFound();
                    }
                    var basic = J.Pick(wo, BasicFields.Append("workOrderNo").Append("dealer").ToArray());
                    basic["workOrderStatus"] = Status(wo, "workOrderStatusId");
                    basic["workOrderStatusName"] = J.S(wo["workOrderStatus"]);
                    var type = OrderType(wo);
                    return Ok(new JsonObject
                    {
                        ["WorkOrderBasicInfoDto"] = basic,
                        ["DepartmentList"] = DepartmentItems(me),
                        ["CarList"] = Items(me, "serviceCars"),
                        ["IsAuthorized"] = J.S(wo["createByUser"]) == J.S(me["login"]),
                        ["MinServiceType"] = J.L(type?["minServiceType"]),
                        ["MaxServiceType"] = J.L(type?["maxServiceType"])
                    });
                }
            });

            // The applicant edits an order that is still waiting for dispatch.
            App.MapPut("/api/work-orders/{no}", async (HttpContext c, string no) =>
            {
                var b = await Body(c);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var wo = Order(me, no);
                    if (wo == null)
                    {
                        return NotFound();
                    }
                    if (Status(wo, "workOrderStatusId") != 1)
                    {
                        return Fail(1001, "The work order status has changed.");
                    }
                    foreach (var key in BasicFields)
                    {
                        wo[key] = J.Clone(b[key]);
                    }
                    Touch(wo, me);
                    return Ok();
                }
            });

            // Dispatch, resubmit and end: the order fields and the full list of visits.
            App.MapPut("/api/work-orders/{no}/segments", async (HttpContext c, string no) =>
            {
                var b = await Body(c);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var wo = Order(me, no);
                    if (wo == null)
                    {
                        return NotFound();
                    }
                    switch (Status(wo, "workOrderStatusId"))
                    {
                        case 9:
                            return Fail(1, "The work order is already completed.");
                        case 2:
                            return Fail(1001, "The work order was rejected.");
                    }
                    var old = Segments(wo).ToDictionary(s => J.S(s["orderSegNo"]) ?? "");
                    var segments = new JsonArray();
                    foreach (var s in J.Strings(b["worD_OrderSegmentDto"]).OfType<JsonObject>())
                    {
                        var segNo = J.S(s["segNo"]);
                        var orderSegNo = J.S(s["orderSegNo"]) ?? no + "-" + segNo;
                        old.Remove(orderSegNo, out var before);
                        var parts = new JsonArray(J.Strings(s["csaPartDto"]).OfType<JsonObject>().Select(p =>
                        {
                            var part = J.Pick(p, "materialNumber", "materialDesc", "quantity");
                            part["orderNo"] = orderSegNo;
                            part["segNo"] = segNo;
                            return (JsonNode)part;
                        }).ToArray());
                        var seg = new JsonObject
                        {
                            ["orderSegNo"] = orderSegNo,
                            ["workOrderNo"] = no,
                            ["segNo"] = segNo,
                            ["serviceTypeId"] = J.L(s["serviceTypeId"]),
                            ["serviceType"] = J.S(s["serviceType"]) ?? Text(me, ServiceType(s["serviceTypeId"])),
                            ["serviceMember"] = J.Clone(s["serviceMember"]) ?? new JsonArray(),
                            ["workDescription"] = J.S(s["workDescription"]),
                            ["picture"] = J.S(before?["picture"]),
                            ["worD_OrderSegmentChangeHistoryDto"] = J.Clone(before?["worD_OrderSegmentChangeHistoryDto"]) ?? new JsonArray(),
                            ["csaPartDto"] = parts
                        };
                        var status = before != null && Status(before, "workStatusId") >= 3 ? Status(before, "workStatusId") : 3;
                        SetStatus(seg, "workStatusId", "workStatus", status);
                        segments.Add(seg);
                    }
                    if (old.Values.Any(s => Status(s, "workStatusId") >= 4))
                    {
                        return Fail(1001, "A visit that has started cannot be removed.");
                    }
                    foreach (var key in BasicFields.Concat(DispatchFields))
                    {
                        if (b.ContainsKey(key))
                        {
                            wo[key] = J.Clone(b[key]);
                        }
                    }
                    wo["assignedBy"] ??= J.S(me["cwsid"]);
                    wo["assignedOn"] ??= J.Now();
                    wo["orderDispatchTime"] ??= J.Now();
                    wo["worD_OrderSegmentDto"] = segments;
                    if (Status(b, "workOrderStatusId") == 9)
                    {
                        // Ending the order completes every visit with it.
                        foreach (var seg in Segments(wo).Where(s => Status(s, "workStatusId") != 9))
                        {
                            AddHistory(seg, me, 9, null, null);
                        }
                        SetStatus(wo, "workOrderStatusId", "workOrderStatus", 9);
                        wo["completeTime"] ??= J.Now();
                    }
                    else if (segments.Count == 0)
                    {
                        SetStatus(wo, "workOrderStatusId", "workOrderStatus", Math.Max(3, Status(wo, "workOrderStatusId")));
                    }
                    else
                    {
                        UpdateOrderStatus(wo);
                    }
                    Touch(wo, me);
                    return Ok();
                }
            });

            App.MapPost("/api/work-orders/{no}/reject", async (HttpContext c, string no) =>
            {
                var b = await Body(c);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var wo = Order(me, no);
                    if (wo == null)
                    {
                        return NotFound();
                    }
                    if (J.S(wo["workOrderSource"]) != "CC派工")
                    {
                        return Fail(3001, "Only work orders dispatched by the call center can be rejected.");
                    }
                    if (Status(wo, "workOrderStatusId") != 1)
                    {
                        return Fail(1001, "The work order status has changed.");
                    }
                    SetStatus(wo, "workOrderStatusId", "workOrderStatus", 2);
                    wo["rejectReason"] = J.S(b["rejectReason"]);
                    wo["rejectRemark"] = J.S(b["rejectRemark"]);
                    wo["rejectedBy"] = J.S(b["rejectedBy"]) ?? J.S(me["login"]);
                    wo["rejectedOn"] = J.S(b["rejectedOn"]) ?? J.Now();
                    Touch(wo, me);
                    return Ok();
                }
            });

            // Withdraw: the applicant removes an order nobody has dispatched yet.
            App.MapDelete("/api/work-orders/{no}", (HttpContext c, string no) =>
            {
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var wo = Order(me, no);
                    if (wo == null)
                    {
                        return NotFound();
                    }
                    if (Status(wo, "workOrderStatusId") != 1)
                    {
                        return Fail(1001, "The work order status has changed.");
                    }
                    if (J.S(wo["createByUser"]) != J.S(me["login"]))
                    {
                        return Fail(1002, "Only the applicant can withdraw the work order.");
                    }
                    Store.Arr("workOrders").Remove(wo);
                    return Ok();
                }
            });

            App.MapPost("/api/work-orders/search", async (HttpContext c) =>
            {
                var b = await Body(c);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var status = J.List(b["status"]).ToHashSet();
                    var departments = J.List(b["department"]).ToHashSet();
                    var types = J.List(b["type"]).ToHashSet();
                    var dealers = J.List(b["dealer"]).ToHashSet();
                    string Field(string key) => J.S(b[key]);
                    var found = Store.All("workOrders")
                        .Where(w => Store.SeesAll(me) || J.S(w["dealer"]) == J.S(me["dealer"]))
                        .Where(w => status.Count == 0 || status.Contains(Status(w, "workOrderStatusId").ToString()))
                        .Where(w => departments.Count == 0 || departments.Contains(J.S(w["maintenanceDept"])))
                        .Where(w => types.Count == 0 || types.Contains(J.S(w["workOrderType"])) || types.Contains(J.S(w["workOrderTypeId"])))
                        .Where(w => dealers.Count == 0 || dealers.Contains(J.S(w["dealer"])))
                        .Where(w => Field("createByUser") == null || J.S(w["createByUser"]) == Field("createByUser"))
                        .Where(w => Field("workOrderSource") == null || J.S(w["workOrderSource"]) == Field("workOrderSource"))
                        .Where(w => Field("onsiteOrNot") == null || J.S(w["onSiteOrNot"]) == Field("onsiteOrNot"))
                        .Where(w => J.Contains(w["machineNo"], Field("machineNo")) && J.Contains(w["workOrderNo"], Field("workOrderNo")))
                        .Where(w => J.Contains(w["workOrderNo"], Field("workOrderNoOrMachineNo")) || J.Contains(w["machineNo"], Field("workOrderNoOrMachineNo")))
                        .OrderByDescending(w => J.T(w[J.B(b["orderByLastUpdatedTime"]) ? "lastModifyDate" : "createDate"]))
                        .ToList();
                    return Ok(new JsonObject
                    {
                        ["data"] = new JsonArray(J.Page(found, b["offset"], b["limit"]).Select(J.Clone).ToArray()),
                        ["amount"] = found.Count
                    });
                }
            });

            // One row per visit of the caller, showing the visit's status as the order status.
            App.MapPost("/api/work-orders/my-segments", async (HttpContext c) =>
            {
                var b = await Body(c);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var status = J.List(b["segStatusIds"]).ToHashSet();
                    var search = J.S(b["workOrderNoOrMachineNo"]);
                    var rows = new List<JsonObject>();
                    foreach (var wo in Store.All("workOrders").OrderByDescending(w => J.T(w["orderDispatchTime"]) ?? J.T(w["createDate"])))
                    {
                        if ((J.S(b["onsiteOrNot"]) is string onsite && J.S(wo["onSiteOrNot"]) != onsite)
                            || !(J.Contains(wo["workOrderNo"], search) || J.Contains(wo["machineNo"], search)))
                        {
                            continue;
                        }
                        foreach (var seg in Segments(wo).Where(s => IsMember(me, s) && (status.Count == 0 || status.Contains(Status(s, "workStatusId").ToString()))))
                        {
                            var row = (JsonObject)wo.DeepClone();
                            row["orderSegNo"] = J.S(seg["orderSegNo"]);
                            row["workStatusId"] = Status(seg, "workStatusId");
                            row["workStatus"] = J.S(seg["workStatus"]);
                            row["worD_OrderSegmentDto"] = new JsonArray(seg.DeepClone());
                            rows.Add(row);
                        }
                    }
                    return Ok(new JsonObject
                    {
                        ["data"] = new JsonArray(J.Page(rows, b["offset"], b["limit"]).ToArray<JsonNode>()),
                        ["amount"] = rows.Count
                    });
                }
            });

            MapSegments();
        }

        static void AddHistory(JsonObject seg, JsonObject me, int status, string location, string date)
        {
            var history = seg["worD_OrderSegmentChangeHistoryDto"] as JsonArray ?? (JsonArray)(seg["worD_OrderSegmentChangeHistoryDto"] = new JsonArray());
            history.Add(new JsonObject
            {
                ["id"] = history.Select(h => J.L(h?["id"]) ?? 0).DefaultIfEmpty(0).Max() + 1,
                ["orderSegNo"] = J.S(seg["orderSegNo"]),
                ["workOrderNo"] = J.S(seg["workOrderNo"]),
                ["serviceMember"] = J.S(me["cwsid"]),
                ["workStatus"] = status,
                ["workStatusName"] = StatusNames[status],
                ["workLocation"] = location,
                ["createDate"] = date ?? J.Now()
            });
            SetStatus(seg, "workStatusId", "workStatus", status);
        }

        void MapSegments()
        {
            // A technician's step on a visit: depart 4, arrive 5, leave 6, close 7, finish 8, complete 9.
            App.MapPost("/api/segments/{orderSegNo}/history", async (HttpContext c, string orderSegNo) =>
            {
                var b = await Body(c);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var (wo, seg) = FindSegment(orderSegNo);
                    var status = Status(b, "workStatus");
                    if (seg == null)
                    {
                        return NotFound();
                    }
                    if (Status(wo, "workOrderStatusId") == 9)
                    {
                        return Fail(1, "The work order is already completed.");
                    }
                    if (!IsMember(me, seg))
                    {
                        return Fail(1003, "You are no longer a technician of this visit.");
                    }
                    var current = Status(seg, "workStatusId");
                    if (current == status)
                    {
                        return Ok();
                    }
                    if (!AllowedFrom.TryGetValue(status, out var from) || !from.Contains(current))
                    {
                        return Fail(1001, $"The visit is in status {current} and cannot change to {status}.");
                    }
                    AddHistory(seg, me, status, J.S(b["workLocation"]), J.S(b["createDate"]));
                    UpdateOrderStatus(wo);
                    Touch(wo, me);
                    return Ok();
                }
            });

            // The next visit of the same order takes over the departure and arrival of the finished one.
            App.MapPost("/api/segments/copy-history", async (HttpContext c) =>
            {
                var b = await Body(c);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var (wo, source) = FindSegment(J.S(b["sourceSegNo"]));
                    var (destOrder, dest) = FindSegment(J.S(b["destinationSegNo"]));
                    if (source == null || dest == null || wo != destOrder)
                    {
                        return NotFound();
                    }
                    var steps = J.Strings(source["worD_OrderSegmentChangeHistoryDto"]).OfType<JsonObject>()
                        .Where(h => Status(h, "workStatus") is 4 or 5).ToList();
                    if (Status(dest, "workStatusId") != 3 || steps.Count == 0)
                    {
                        return Fail(1001, "The visit status has changed.");
                    }
                    foreach (var h in steps)
                    {
                        AddHistory(dest, me, Status(h, "workStatus"), J.S(h["workLocation"]), J.S(h["createDate"]));
                    }
                    UpdateOrderStatus(wo);
                    Touch(wo, me);
                    return Ok();
                }
            });

            App.MapGet("/api/segments/{orderSegNo}/pictures", (HttpContext c, string orderSegNo) =>
            {
                lock (Store.Lock)
                {
                    var list = Store.Pictures.Keys.Where(k => k.Seg == orderSegNo).Select(k => (JsonNode)new JsonObject
                    {
                        ["OrderSegNo"] = k.Seg, ["Name"] = k.Type, ["Type"] = k.Type, ["Path"] = null
                    });
                    return Ok(new JsonArray(list.ToArray()));
                }
            });

            App.MapGet("/api/segments/{orderSegNo}/pictures/{type}", (string orderSegNo, string type) =>
            {
                lock (Store.Lock)
                {
                    return Store.Pictures.TryGetValue((orderSegNo, type), out var p) ? Results.Bytes(p.Data, p.ContentType) : NotFound();
                }
            });

            App.MapPost("/api/segments/{orderSegNo}/pictures/{type}", async (HttpContext c, string orderSegNo, string type) =>
            {
                var form = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
                var file = form?.Files["file"];
                if (file == null || file.Length == 0)
                {
                    return Fail(400, "No file.");
                }
                using var data = new MemoryStream();
                await file.CopyToAsync(data);
                lock (Store.Lock)
                {
                    if (FindSegment(orderSegNo).Seg == null)
                    {
                        return NotFound();
                    }
                    Store.Pictures[(orderSegNo, type)] = (data.ToArray(), string.IsNullOrEmpty(file.ContentType) ? "image/jpeg" : file.ContentType);
                    return Ok();
                }
            });

            // The app sends the scanned text as base64 of its ASCII bytes: "<material number>" or
            // "<material number>*<quantity>". An unknown material still comes back, without a description.
            App.MapPost("/api/parts/scan", async (HttpContext c) =>
            {
                var b = await Body(c);
                string code;
                try
                {
                    code = Encoding.ASCII.GetString(Convert.FromBase64String(J.S(b["content"]) ?? "")).Trim();
                }
                catch (FormatException)
                {
                    return NotFound();
                }
                var fields = code.Split('*');
                if (fields[0].Length == 0)
                {
                    return NotFound();
                }
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var wo = Order(me, J.S(b["workOrderNo"]));
                    var seg = wo == null ? null : Segments(wo).FirstOrDefault(s => J.S(s["segNo"]) == J.S(b["segNo"]) || J.S(s["orderSegNo"]) == J.S(b["segNo"]));
                    if (seg == null)
                    {
                        return NotFound();
                    }
                    var part = Store.All("parts").FirstOrDefault(p => string.Equals(J.S(p["materialNumber"]), fields[0], StringComparison.OrdinalIgnoreCase));
                    var quantity = fields.Length > 1 && int.TryParse(fields[1], out var q) ? q : (int)(J.L(part?["packQuantity"]) ?? 1);
                    return Ok(new JsonObject
                    {
                        ["orderSegNo"] = J.S(seg["orderSegNo"]),
                        ["materialNumber"] = J.S(part?["materialNumber"]) ?? fields[0],
                        ["materialDesc"] = part == null ? null : Text(me, part),
                        ["quantity"] = quantity
                    });
                }
            });
        }
    }
}
