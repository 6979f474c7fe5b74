// Stand-in for the store's REST server, which these machines don't have: the routes that
// src/Service/*.cs call, with JSON as they read and write it, over data held in memory and seeded
// from a JSON file.
using System.Globalization;
using System.Text.Json.Nodes;

namespace EltaLix.StoreServer;

public static class StoreServerApp
{
    static readonly JsonNodeOptions Options = new() { PropertyNameCaseInsensitive = true };

    public static WebApplication Create(string dataFile, params string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (builder.Configuration["urls"] == null)
            builder.WebHost.UseUrls("http://127.0.0.1:5080");
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();

        var data = JsonNode.Parse(File.ReadAllText(dataFile), Options)!.AsObject();
        JsonArray Users() => data["Users"]!.AsArray();
        JsonArray Departments() => data["Departments"]!.AsArray();
        JsonArray Items() => data["Items"]!.AsArray();
        JsonArray Groups() => data["PermissionGroups"]!.AsArray();

        // Every route runs under one lock, so the data is never seen half changed.
        IResult Locked(Func<IResult> route)
        {
            lock (data)
                return route();
        }

        app.MapGet("/Store", () => Locked(() => Results.Json(data["Store"])));

        app.MapGet("/Users", () => Locked(() => Results.Json(Users())));
        app.MapPost("/Users/AddUser", async (HttpRequest request) =>
        {
            var user = await Body(request);
            return Locked(() =>
            {
                user["UserId"] = Users().Select(u => (int)u!["UserId"]!).DefaultIfEmpty().Max() + 1;
                Users().Add(user);
                return Results.Ok();
            });
        });
        app.MapPut("/Users/UpdateUser", async (HttpRequest request) =>
        {
            var user = await Body(request);
            return Locked(() => Replace(Users(), user, "UserId"));
        });

        app.MapGet("/Departments", () => Locked(() => Results.Json(Departments())));
        app.MapPost("/Departments/AddDepartment", async (HttpRequest request) =>
        {
            var department = await Body(request);
            return Locked(() =>
            {
                if (string.IsNullOrEmpty((string?)department["DepartmentId"]))
                    department["DepartmentId"] = (Departments().Select(d => int.TryParse((string?)d!["DepartmentId"], out var id) ? id : 0).DefaultIfEmpty().Max() + 1).ToString();
                Departments().Add(department);
                return Results.Ok();
            });
        });
        app.MapPut("/Departments/UpdateDepartment", async (HttpRequest request) =>
        {
            var department = await Body(request);
            return Locked(() => Replace(Departments(), department, "DepartmentId"));
        });
        app.MapPut("/Departments/UpdateItems/{id}", async (string id, HttpRequest request) =>
        {
            var department = await Body(request);
            return Locked(() =>
            {
                if (!Departments().Any(d => (string?)d!["DepartmentId"] == id))
                    return Results.NotFound();
                foreach (var item in Items().Where(i => (string?)i!["DepartmentId"] == id))
                {
                    item!["Tax1"] = (bool?)department["DefaultTax1"] ?? false;
                    item["Tax2"] = (bool?)department["DefaultTax2"] ?? false;
                    item["Tax3"] = (bool?)department["DefaultTax3"] ?? false;
                    item["IsFoodStamp"] = (bool?)department["DefaultIsFoodStamp"] ?? false;
                    item["IsWeighed"] = (bool?)department["DefaultIsWeighed"] ?? false;
                    item["IsOpenItem"] = (bool?)department["DefaultIsOpenItem"] ?? false;
                    item["AllowFractionalQuantity"] = (bool?)department["DefaultAllowFractionalQuantity"] ?? false;
                    item["AllowNegativeQuantity"] = (bool?)department["DefaultAllowNegativeQuantity"] ?? false;
                    item["RequiredAge"] = department["RequiredAge"]?.DeepClone();
                }
                return Results.Ok();
            });
        });

        IResult ListItems(string state, string order, string search) => Locked(() =>
        {
            var items = Items().Where(i => ((bool?)i!["IsActive"] ?? false) == (state == "Active")
                && (search == "" || $"{i["ItemNum"]}".Contains(search, StringComparison.OrdinalIgnoreCase) || $"{i["Desc"]}".Contains(search, StringComparison.OrdinalIgnoreCase)));
            items = order == "AZ" ? items.OrderBy(i => $"{i!["Desc"]}") : items.OrderByDescending(i => $"{i!["Desc"]}");
            return Results.Json(items.ToList());
        });
        app.MapGet("/Items/{state}/{order}", (string state, string order) => ListItems(state, order, ""));
        app.MapGet("/Items/{state}/{order}/SearchItem/{text}", (string state, string order, string text) => ListItems(state, order, text));
        app.MapGet("/Items/DoesItemExist/{itemNum}", (string itemNum) => Locked(() => Results.Json(Items().Any(i => (string?)i!["ItemNum"] == itemNum))));
        app.MapPost("/Items/AddItem", async (HttpRequest request) =>
        {
            var item = await Body(request);
            return Locked(() =>
            {
                item["Department"] = Departments().FirstOrDefault(d => (string?)d!["DepartmentId"] == (string?)item["DepartmentId"])?["Desc"]?.DeepClone();
                Items().Add(item);
                return Results.Ok();
            });
        });
        app.MapPut("/Items/UpdateItem", async (HttpRequest request) =>
        {
            var item = await Body(request);
            return Locked(() => Replace(Items(), item, "ItemNum"));
        });
        app.MapPost("/Items/ReceiveMore/{itemNum}/{storeNum}/{laneNum}/{userId}/{qtyReceived}/{startingQty}", (string itemNum, string qtyReceived) => Locked(() =>
        {
            var item = Items().FirstOrDefault(i => (string?)i!["ItemNum"] == itemNum);
            if (item == null || !decimal.TryParse(qtyReceived, NumberStyles.Number, CultureInfo.InvariantCulture, out var received))
                return Results.NotFound();
            item["Quantity"] = ((decimal?)item["Quantity"] ?? 0) + received;
            return Results.Ok();
        }));

        app.MapGet("/PermissionGroups", () => Locked(() =>
        {
            foreach (var group in Groups())
                group!["NumOfUsers"] = Users().Count(u => (int?)u!["PermissionGroupId"] == (int?)group["PermissionGroupId"]);
            return Results.Json(Groups());
        }));
        app.MapPut("/PermissionGroups/UpdatePermissionGroup", async (HttpRequest request) =>
        {
            var group = await Body(request);
            return Locked(() => Replace(Groups(), group, "PermissionGroupId"));
        });
        app.MapGet("/PermissionGroups/{userId:int}", (int userId) => Locked(() =>
        {
            var user = Users().FirstOrDefault(u => (int?)u!["UserId"] == userId);
            var group = Groups().FirstOrDefault(g => user != null && (int?)g!["PermissionGroupId"] == (int?)user["PermissionGroupId"]);
            return group == null ? Results.NotFound() : Results.Json(group);
        }));

        app.MapGet("/SalesByDateReport/{storeNum:int}/{start}/{end}", (int storeNum, string start, string end) => Locked(() =>
        {
            var from = DateTime.ParseExact(start, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            var to = DateTime.ParseExact(end, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            var sales = data["Sales"]!.AsArray().Where(s => (int?)s!["StoreNum"] == storeNum
                && DateTime.Parse((string)s["Time"]!, CultureInfo.InvariantCulture) is var time && time >= from && time <= to).ToList();

            // Each amount of a sale adds to the report's field of the same name; tenders add up by name.
            var sums = new Dictionary<string, decimal>();
            var tenders = new Dictionary<string, decimal>();
            foreach (var sale in sales)
                foreach (var (name, value) in sale!.AsObject())
                {
                    if (name == "Tenders")
                        foreach (var (tender, amount) in value!.AsObject())
                            tenders[tender] = tenders.GetValueOrDefault(tender) + (decimal)amount!;
                    else if (name != "StoreNum" && name != "Time")
                        sums[name] = sums.GetValueOrDefault(name) + (decimal)value!;
                }

            var report = new JsonObject(Options) { ["StoreNum"] = storeNum, ["NumTransactions"] = sales.Count };
            foreach (var (name, sum) in sums)
                report[name] = sum;
            var netSales = sums.GetValueOrDefault("DepartmentSales") + sums.GetValueOrDefault("TransactionFeeTotal") + sums.GetValueOrDefault("TransactionDiscountTotal");
            report["NetSales"] = netSales;
            report["TotalSales"] = netSales + sums.GetValueOrDefault("Tax1") + sums.GetValueOrDefault("Tax2") + sums.GetValueOrDefault("Tax3");
            report["TenderTotals"] = new JsonObject(tenders.Select(t => KeyValuePair.Create(t.Key, (JsonNode?)t.Value)));
            return Results.Json(report);
        }));

        return app;
    }

    static async Task<JsonObject> Body(HttpRequest request) =>
        JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync(), Options)!.AsObject();

    static IResult Replace(JsonArray list, JsonObject entry, string key)
    {
        var index = list.ToList().FindIndex(e => $"{e![key]}" == $"{entry[key]}");
        if (index < 0)
            return Results.NotFound();
        list[index] = entry;
        return Results.Ok();
    }
}
