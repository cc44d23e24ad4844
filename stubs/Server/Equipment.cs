// Stands in for the app's backend: equipment search and detail, real-time data, bind requests (approval
// binds the equipment to the chosen customer) and unbind records.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace QuadaFen.Stubs
{
    public sealed partial class StubServer
    {
        static readonly string[] EquipmentListFields =
        {
            "isNewbound", "serialNumber", "equipmentModel", "nameNote", "boundStatus", "customer",
            "totalHours", "location", "locationTime", "status", "dealerCode"
        };

        static readonly string[] MachineFields =
        {
            "dealer", "dealerCode", "serialNumber", "nameNote", "machineType", "customer", "subAccount", "country",
            "postalCode", "address", "contact", "industry", "secondHand", "previousDealer", "lastEditedBy", "lastEditedTime",
            "countryCode", "industryCode", "customerBelonged", "orderType"
        };

        static readonly string[] BindListFields = { "id", "serialNumber", "model", "approvalStatus", "applicant", "requestDate" };

        /// <summary>Bind requests are filed and decided by code ("30" awaiting, "10" approved, "20" rejected), but shown
        /// by name in the user's language: the app reads the code back from the name (Utility.GetBindRequestStatusIdByName).</summary>
        static readonly Dictionary<string, (string Cn, string En)> ApprovalNames = new()
        {
            ["30"] = ("待审批", "Awaiting Approval"), ["10"] = ("审批通过", "Approved"), ["20"] = ("审批未通过", "Rejected")
        };

        static JsonObject WithApprovalName(JsonObject me, JsonObject r)
        {
            if (ApprovalNames.TryGetValue(J.S(r["approvalStatus"]) ?? "", out var name))
            {
                r["approvalStatus"] = Store.IsEnglish(me) ? name.En : name.Cn;
            }
            return r;
        }

        static readonly JsonObject Bound = new() { ["cn"] = "已绑定", ["en"] = "Bound" }, Unbound = new() { ["cn"] = "未绑定", ["en"] = "Unbound" },
            Online = new() { ["cn"] = "在线", ["en"] = "Online" }, Others = new() { ["cn"] = "其他", ["en"] = "Others" };

        /// <summary>The machine type's name in the user's language (the seed's machineTypes lookup), as the app's type image reads it.</summary>
        string TypeName(JsonObject me, JsonObject e) =>
            Text(me, Store.All("lookups").FirstOrDefault(l => J.S(l["list"]) == "machineTypes" && J.S(l["value"]) == J.S(e["machineType"]))) ?? J.S(e["machineType"]);

        /// <summary>A row of the equipment list: the connection state and the type by name, as the app's converters read them.</summary>
        JsonObject ListRow(JsonObject me, JsonObject e)
        {
            var row = J.Pick(e, EquipmentListFields);
            row["equipmentType"] = TypeName(me, e);
            row["status"] = Text(me, J.S(e["status"]) == "Y" ? Online : Others);
            return row;
        }

        IEnumerable<JsonObject> MyEquipment(JsonObject me) =>
            Store.All("equipment").Where(e => Store.SeesAll(me) || J.S(e["dealerCode"]) == J.S(me["dealer"]));

        JsonObject OneEquipment(JsonObject me, string serialNumber) =>
            MyEquipment(me).FirstOrDefault(e => string.Equals(J.S(e["serialNumber"]), serialNumber, StringComparison.OrdinalIgnoreCase));

        static bool IsSet(string filter) => !string.IsNullOrEmpty(filter) && filter != "All";

        void MapEquipment()
        {
            App.MapPost("/api/equipment/search", async (HttpContext c) =>
            {
                var b = await Body(c);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    string F(string key) => J.S(b[key]);
                    var owners = (F("dealerOrECCodeList") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
                    var types = (F("machineType") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
                    var places = (F("LocationCountryorRegion") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
                    double? min = J.D(b["totalHoursStart"]), max = J.D(b["totalHoursEnd"]);
                    var found = MyEquipment(me)
                        .Where(e => J.Contains(e["serialNumber"], F("searchText")) || J.Contains(e["nameNote"], F("searchText")))
                        .Where(e => !IsSet(F("machineModel")) || F("machineModel").Split(',').Contains(J.S(e["equipmentModel"])))
                        .Where(e => types.Length == 0 || types.Contains(J.S(e["machineType"])))
                        .Where(e => owners.Length == 0 || owners.Contains(J.S(e["customerBelonged"])) || owners.Contains(J.S(e["dealerCode"])))
                        .Where(e => !IsSet(F("status")) || J.S(e["status"]) == F("status"))
                        .Where(e => !IsSet(F("boundStatus")) || (J.B(e["boundStatus"]) ? "Y" : "N") == F("boundStatus"))
                        .Where(e => min == null || (J.D(e["totalHours"]) ?? 0) >= min)
                        .Where(e => max == null || max == 0 || (J.D(e["totalHours"]) ?? 0) <= max)
                        .Where(e => places.Length == 0 || new[] { "countryCode", "provinceId", "cityId", "countyId" }.Any(k => places.Contains(J.S(e[k]))))
                        .Where(e => !IsSet(F("connect")) || J.S(e["status"]) == F("connect"))
                        .ToList();
                    var online = found.Count(e => J.S(e["status"]) == "Y");
                    return Ok(new JsonObject
                    {
                        ["amount"] = found.Count,
                        ["onLine"] = online,
                        ["offLine"] = found.Count - online,
                        ["data"] = new JsonArray(J.Page(found, b["offset"], b["limit"]).Select(e => (JsonNode)ListRow(me, e)).ToArray()),
                        ["partsBookAuthority"] = Store.Has(me, "MenuPartsEBook"),
                        ["serviceManualAuthority"] = Store.Has(me, "MenuServiceManual")
                    });
                }
            });

            App.MapGet("/api/equipment/{serialNumber}", (HttpContext c, string serialNumber) =>
            {
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var e = OneEquipment(me, serialNumber);
                    if (e == null)
                    {
                        return NotFound();
                    }
                    var machine = J.Pick(e, MachineFields);
                    machine["machineModel"] = J.S(e["equipmentModel"]);
                    machine["machineType"] = TypeName(me, e);
                    machine["boundStatus"] = Text(me, J.B(e["boundStatus"]) ? Bound : Unbound);
                    return Ok(new JsonObject { ["data"] = machine, ["configDto"] = J.Clone(e["config"]) ?? new JsonArray() });
                }
            });

            // A machine that never reported has no record: its answer carries no eq_ID (the app shows "-").
            App.MapPost("/api/equipment/realtime", async (HttpContext c) =>
            {
                var serialNumber = J.S((await Body(c))["serialNumber"]);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var e = OneEquipment(me, serialNumber);
                    if (e == null)
                    {
                        return NotFound();
                    }
                    if (J.Clone(e["realtime"]) is not JsonObject data)
                    {
                        return Ok(new JsonObject());
                    }
                    var online = J.S(e["status"]) == "Y";
                    data["eq_ID"] ??= Store.All("equipment").ToList().IndexOf(e) + 1;
                    data["eq_Status"] = online ? "Y" : "N";
                    data["eq_StatusDes"] = Store.IsEnglish(me) ? (online ? "Connected" : "Not Connected") : (online ? "已连接" : "未连接");
                    data["eq_Location"] ??= J.S(e["location"]);
                    data["eq_TotalHour"] ??= J.D(e["totalHours"])?.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                    return Ok(data);
                }
            });

            App.MapGet("/api/bind-requests", (HttpContext c) =>
            {
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var found = Store.All("bindRequests")
                        .Where(r => Store.SeesAll(me) || J.S(r["dealerCode"]) == J.S(me["dealer"]))
                        .Where(r => J.Contains(r["applicant"], Q(c, "searchText")))
                        .Where(r => J.Contains(r["serialNumber"], Q(c, "serialNumber")))
                        .Where(r => string.IsNullOrEmpty(Q(c, "approvalStatus")) || J.S(r["approvalStatus"]) == Q(c, "approvalStatus"))
                        .OrderByDescending(r => J.T(r["requestDate"]))
                        .ToList();
                    return Ok(new JsonObject
                    {
                        ["amount"] = found.Count,
                        ["data"] = new JsonArray(J.Page(found, Q(c, "offset"), Q(c, "limit")).Select(r => (JsonNode)WithApprovalName(me, J.Pick(r, BindListFields))).ToArray())
                    });
                }
            });

            App.MapGet("/api/bind-requests/{id}", (HttpContext c, string id) =>
            {
                lock (Store.Lock)
                {
                    var r = BindRequest(Me(c), id);
                    return r == null ? NotFound() : Ok(WithApprovalName(Me(c), (JsonObject)r.DeepClone()));
                }
            });

            // Approval ("10") binds the machine to the chosen customer; "20" rejects. Only pending ("30") requests change.
            App.MapPut("/api/bind-requests/{id}", async (HttpContext c, string id) =>
            {
                var b = await Body(c);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var r = BindRequest(me, id);
                    if (r == null)
                    {
                        return NotFound();
                    }
                    var decision = J.S(b["approvalStatus"]);
                    if (J.S(r["approvalStatus"]) != "30" || decision is not ("10" or "20"))
                    {
                        return Fail(1001, "The bind request is not waiting for approval.");
                    }
                    r["approvalStatus"] = decision;
                    r["approver"] = J.S(me[Store.IsEnglish(me) ? "nameEN" : "nameCN"]);
                    r["approverTel"] = J.S(b["approverContactNo"]);
                    r["approvalDate"] = J.Now();
                    r["comments"] = J.S(b["approvalComments"]);
                    if (decision == "10")
                    {
                        var customerCode = J.S(b["customerBelonged"]);
                        var customer = Store.All("lookups").FirstOrDefault(l => J.S(l["list"]) == "endCustomers" && J.S(l["value"]) == customerCode);
                        r["customerCode"] = customerCode;
                        r["customer"] = Text(me, customer) ?? customerCode;
                        r["boundStatus"] = true;
                        var e = Store.All("equipment").FirstOrDefault(x => J.S(x["serialNumber"]) == J.S(r["serialNumber"]));
                        if (e != null)
                        {
                            e["boundStatus"] = true;
                            e["isNewbound"] = true;
                            e["customer"] = J.S(r["customer"]);
                            e["customerBelonged"] = customerCode;
                            e["lastEditedBy"] = J.S(me["login"]);
                            e["lastEditedTime"] = J.Now();
                        }
                    }
                    return Ok();
                }
            });

            App.MapGet("/api/unbind-requests", (HttpContext c) =>
            {
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var text = Q(c, "searchText");
                    var found = Store.All("unbindRequests")
                        .Where(r => Store.SeesAll(me) || J.S(r["dealerCode"]) == J.S(me["dealer"]))
                        .Where(r => new[] { "dealerName", "dealerCode", "serialNumber", "endCustomerName", "operator" }.Any(k => J.Contains(r[k], text)))
                        .OrderByDescending(r => J.T(r["operateDate"]))
                        .ToList();
                    return Ok(new JsonObject
                    {
                        ["amount"] = found.Count,
                        ["data"] = new JsonArray(J.Page(found, Q(c, "offset"), Q(c, "limit")).Select(J.Clone).ToArray())
                    });
                }
            });
        }

        JsonObject BindRequest(JsonObject me, string id) => Store.All("bindRequests")
            .FirstOrDefault(r => J.S(r["id"]) == id && (Store.SeesAll(me) || J.S(r["dealerCode"]) == J.S(me["dealer"])));
    }
}
