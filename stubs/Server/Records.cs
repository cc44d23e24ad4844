// Stands in for the app's backend: warranty cards, notices (read per user), service letters and the
// file downloads (e-book, service manual, service letter), each a small PDF made on the fly.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace QuadaFen.Stubs
{
    public sealed partial class StubServer
    {
        IEnumerable<JsonObject> MyCards(JsonObject me) => Store.All("warrantyCards").Where(w => Store.SeesAll(me)
            || J.S(w["warrantyCard"]?["salesUnitCode"]) == J.S(me["dealer"]) || J.S(w["warrantyCard"]?["maintenanceCode"]) == J.S(me["dealer"]));

        static JsonObject CardListItem(JsonObject w)
        {
            JsonNode card = w["warrantyCard"], machine = w["machine"], customer = w["customer"];
            return new JsonObject
            {
                ["id"] = J.L(card?["id"]),
                ["approvalStatus"] = J.S(card?["approvalStatus"]),
                ["warrantyRegistrationNo"] = J.S(card?["warrantyRegNo"]),
                ["machineModel"] = J.S(machine?["machineModel"]),
                ["machineNo"] = J.S(machine?["machineNo"]),
                ["registrationDate"] = J.S(card?["registrationDate"]),
                ["purchasingDate"] = J.S(machine?["purchasingDate"]),
                ["warrantyStartDate"] = J.S(card?["warrantyStartDate"]),
                ["salesUnit"] = J.S(card?["salesUnit"]),
                ["maintenanceUnit"] = J.S(card?["maintenanceUnit"]),
                ["maintenanceDept"] = J.S(card?["maintenanceDeptName"]),
                ["customerName"] = J.S(customer?["customerName"]),
                ["owner"] = J.S(customer?["owner"]),
                ["ownerPhone"] = J.S(customer?["ownerPhone"])
            };
        }

        bool NoticeRead(JsonObject me, JsonObject n) => Store.NoticesRead.Contains((J.S(me["login"]), J.L(n["id"]) ?? 0));

        void MapRecords()
        {
            App.MapGet("/api/warranty-cards/{id}", (HttpContext c, string id) =>
            {
                lock (Store.Lock)
                {
                    var w = MyCards(Me(c)).FirstOrDefault(x => J.S(x["warrantyCard"]?["id"]) == id);
                    return w == null ? NotFound() : Ok(w);
                }
            });

            App.MapGet("/api/warranty-cards/by-machine/{machineNo}", (HttpContext c, string machineNo) =>
            {
                lock (Store.Lock)
                {
                    var w = MyCards(Me(c)).Where(x => string.Equals(J.S(x["machine"]?["machineNo"]), machineNo, StringComparison.OrdinalIgnoreCase))
                        .OrderByDescending(x => J.T(x["warrantyCard"]?["registrationDate"])).FirstOrDefault();
                    return w == null ? NotFound() : Ok(w);
                }
            });

            App.MapPost("/api/warranty-cards/search", async (HttpContext c) =>
            {
                var b = await Body(c);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var status = J.List(b["approvalStatus"]).ToHashSet();
                    bool In(string key, string value) => !J.List(b[key]).Any() || J.List(b[key]).Contains(value);
                    bool Is(string key, string value) => string.IsNullOrEmpty(J.S(b[key])) || J.S(b[key]) == value;
                    var items = MyCards(me)
                        .Where(w => status.Count == 0 || status.Contains(J.S(w["warrantyCard"]?["approvalStatus"])))
                        .Where(w => J.Contains(w["machine"]?["machineNo"], J.S(b["machineNo"])) && J.Contains(w["warrantyCard"]?["warrantyRegNo"], J.S(b["warrantyRegNo"])))
                        .Where(w => In("machineModel", J.S(w["machine"]?["machineModel"])) && In("buyOutType", J.S(w["warrantyCard"]?["buyOutType"]))
                            && In("enginerSupplier", J.S(w["machine"]?["engineSupplier"])) && In("salesUnit", J.S(w["warrantyCard"]?["salesUnitCode"]))
                            && In("maintenanceUnit", J.S(w["warrantyCard"]?["maintenanceCode"])))
                        .Where(w => Is("eppServiceType", J.S(w["warrantyCard"]?["eppServiceType"])) && Is("nationCode", J.S(w["customer"]?["nationCode"]))
                            && Is("provinceId", J.S(w["customer"]?["provinceId"])) && Is("cityId", J.S(w["customer"]?["cityId"])) && Is("countyId", J.S(w["customer"]?["countyId"])))
                        .Select(CardListItem);
                    var field = J.S(b["sortField"]) ?? "registrationDate";
                    items = J.S(b["sort"]) == "asc" ? items.OrderBy(i => J.S(i[field])) : items.OrderByDescending(i => J.S(i[field]));
                    var found = items.ToList();
                    return Ok(new JsonObject
                    {
                        ["amount"] = found.Count,
                        ["data"] = new JsonArray(J.Page(found, b["offset"], b["limit"]).ToArray<JsonNode>())
                    });
                }
            });

            // Reading a notice marks it read for this user.
            App.MapGet("/api/notices/{id}", (HttpContext c, string id) =>
            {
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var n = Store.All("notices").FirstOrDefault(x => J.S(x["id"]) == id);
                    if (n == null)
                    {
                        return NotFound();
                    }
                    Store.NoticesRead.Add((J.S(me["login"]), J.L(n["id"]) ?? 0));
                    return Ok(J.Pick(n, "noticeType", "subject", "content", "createDate", "validTo"));
                }
            });

            App.MapPost("/api/notices/search", async (HttpContext c) =>
            {
                var b = await Body(c);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var types = J.List(b["noticeType"]).ToHashSet();
                    bool Between(JsonNode date, string from, string to) =>
                        (J.T(b[from]) is not DateTime f || J.T(date) >= f.Date) && (J.T(b[to]) is not DateTime t || J.T(date) < t.Date.AddDays(1));
                    var found = Store.All("notices")
                        .Where(n => types.Count == 0 || types.Contains(J.S(n["noticeType"])))
                        .Where(n => J.Contains(n["subject"], J.S(b["subject"])))
                        .Where(n => Between(n["createDate"], "createDateFrom", "createDateTo") && Between(n["validTo"], "validFrom", "validTo"))
                        .OrderByDescending(n => J.T(n["createDate"]))
                        .ToList();
                    var rows = J.Page(found, b["offset"], b["limit"]).Select(n =>
                    {
                        var row = J.Pick(n, "id", "noticeType", "subject", "createDate", "validTo");
                        var content = J.S(n["content"]) ?? "";
                        row["summary"] = content.Length > 80 ? content.Substring(0, 80) + "…" : content;
                        row["isRead"] = NoticeRead(me, n);
                        return (JsonNode)row;
                    });
                    return Ok(new JsonObject { ["amount"] = found.Count, ["data"] = new JsonArray(rows.ToArray()) });
                }
            });

            // Not the usual envelope: { data, result, amount, error }.
            App.MapPost("/api/service-letters/search", async (HttpContext c) =>
            {
                var b = await Body(c);
                lock (Store.Lock)
                {
                    var found = Store.All("letters")
                        .Where(l => (J.T(b["createDateFrom"]) is not DateTime f || J.T(l["releaseDate"]) >= f.Date)
                                    && (J.T(b["createDateTo"]) is not DateTime t || J.T(l["releaseDate"]) < t.Date.AddDays(1)))
                        .OrderByDescending(l => J.T(l["releaseDate"]))
                        .ToList();
                    var rows = J.Page(found, b["skipCount"], b["limit"]).Select(l =>
                    {
                        var row = J.Pick(l, "publicationNo", "description", "releaseDate");
                        row["status"] = J.T(l["validTo"]) is DateTime v && v < DateTime.Now ? "Expired" : "Actived";
                        return (JsonNode)row;
                    });
                    return Json(new JsonObject { ["data"] = new JsonArray(rows.ToArray()), ["result"] = 1, ["amount"] = found.Count, ["error"] = null });
                }
            });

            App.MapGet("/api/ebook/file", (HttpContext c) => FileAnswer(c, EBook(Me(c), Q(c, "machineModel"), Q(c, "serialNumber"))));
            App.MapGet("/api/service-manual/file", (HttpContext c) => FileAnswer(c, Manual(Me(c), Q(c, "contentID"), Q(c, "language"))));
            App.MapGet("/api/service-letters/{publicationNo}/files/{fileID}", (HttpContext c, string publicationNo, string fileID) =>
            {
                var file = Letter(Me(c), publicationNo, fileID);
                return file.Code == 404 ? NotFound() : FileAnswer(c, file);
            });
        }

        /// <summary>A PDF, or a JSON DCPError { code, message } when the file cannot be had.</summary>
        static IResult FileAnswer(HttpContext c, (int Code, string Message, string Name, string[] Lines) file) =>
            file.Code == 1
                ? Results.Bytes(J.Pdf(file.Lines), "application/pdf", file.Name)
                : Json(new JsonObject { ["code"] = file.Code, ["message"] = file.Message, ["details"] = null });

        /// <summary>E-book of a machine: 10001 not allowed, 10002 none, 10003 being made, 10004 failed.</summary>
        (int Code, string Message, string Name, string[] Lines) EBook(JsonObject me, string model, string serialNumber)
        {
            lock (Store.Lock)
            {
                if (!Store.Has(me, "EbookPDFDownLoad") && J.S(me["userType"]) != "CQL")
                {
                    return (10001, "No right to download e-books.", null, null);
                }
                var e = OneEquipment(me, serialNumber);
                var book = Store.All("ebooks").FirstOrDefault(x => J.S(x["machineModel"]) == model);
                if (book == null || e == null || J.S(e["equipmentModel"]) != model)
                {
                    return (10002, "The e-book does not exist.", null, null);
                }
                return J.S(book["status"]) switch
                {
                    "creating" => (10003, "The e-book is being made, try again later.", null, null),
                    "failed" => (10004, "The e-book download failed.", null, null),
                    _ => (1, null, $"EBook_{model}_{serialNumber}.pdf", new[] { J.S(book["title"]), "Model: " + model, "Serial number: " + serialNumber })
                };
            }
        }

        /// <summary>Service manual: 20001 not allowed, 20002 none, 20004 failed.</summary>
        (int Code, string Message, string Name, string[] Lines) Manual(JsonObject me, string contentID, string language)
        {
            lock (Store.Lock)
            {
                if (!Store.Has(me, "MenuServiceManual") && J.S(me["userType"]) != "CQL")
                {
                    return (20001, "No right to read service manuals.", null, null);
                }
                var m = Store.All("manuals").FirstOrDefault(x => J.S(x["contentID"]) == contentID && J.List(x["languages"]).Contains(language));
                if (m == null || J.S(m["type"]) == "video" || J.S(m["status"]) == "missing")
                {
                    return (20002, "The service manual file does not exist.", null, null);
                }
                return J.S(m["status"]) == "failed"
                    ? (20004, "The service manual download failed.", null, null)
                    : (1, null, $"Manual_{contentID}_{language}.pdf", new[] { J.S(m["title"]), "Model: " + J.S(m["machineModel"]), "Language: " + language });
            }
        }

        (int Code, string Message, string Name, string[] Lines) Letter(JsonObject me, string publicationNo, string fileID)
        {
            lock (Store.Lock)
            {
                var l = Store.All("letters").FirstOrDefault(x => J.S(x["publicationNo"]) == publicationNo);
                var f = J.Strings(l?["files"]).FirstOrDefault(x => J.S(x?["fileID"]) == fileID);
                return f == null
                    ? (404, "The file does not exist.", null, null)
                    : (1, null, J.S(f["fileName"]), new[] { publicationNo + " " + J.S(l["description"]), J.S(f["fileName"]), "Released " + J.S(l["releaseDate"]) });
            }
        }
    }
}
