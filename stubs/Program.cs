// Stand-in for the field-service REST API and the sign-in service, for tests and local runs: activities live in
// memory from activities.json, each dated daysAgo days before the day it starts. A search in a field that no
// activity has answers 400 with an error body.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Microsoft.IdentityModel.Tokens;

var activities = JsonNode.Parse(File.ReadAllText("activities.json")).AsArray();
foreach (var activity in activities)
    activity["date"] = DateTime.Today.AddDays(-(int)activity["daysAgo"]).ToString("yyyy-MM-dd");
var pools = new[] { "customerInventories", "installedInventories", "deinstalledInventories" };
var key = XDocument.Load("../src/Web.config").Descendants("add").First(a => (string)a.Attribute("key") == "JwtKey").Attribute("value").Value;

var app = WebApplication.Create(args);
app.Use(async (context, next) =>
{
    // Any header beginning with "Basic " passes here, whatever user and password it carries, while
    // the real service checks those credentials.
    if (context.Request.Path.StartsWithSegments("/rest") && !context.Request.Headers.Authorization.ToString().StartsWith("Basic "))
        context.Response.StatusCode = 401;
    else
        await next();
});

JsonObject List(IEnumerable<JsonNode> items)
{
    var array = new JsonArray(items.Select(i => i.DeepClone()).ToArray());
    return new JsonObject { ["items"] = array, ["totalResults"] = array.Count };
}

app.MapGet("/rest/ofscCore/v1/activities/custom-actions/search", (string searchInField, string searchForValue, string dateFrom, string dateTo, string fields) =>
    activities.All(a => a[searchInField] == null)
        ? Results.BadRequest(new { title = "Bad Request", detail = "Unknown field " + searchInField })
        : Results.Ok(List(activities
            .Where(a => a[searchInField]?.ToString() == searchForValue
                && string.CompareOrdinal((string)a["date"], dateFrom) >= 0 && string.CompareOrdinal((string)a["date"], dateTo) <= 0)
            .Select(a => new JsonObject(fields.Split(',').Where(f => a[f] != null).Select(f => KeyValuePair.Create(f, a[f].DeepClone())))))));

app.MapGet("/rest/ofscCore/v1/activities/{id}/{pool}", (string id, string pool) =>
    activities.FirstOrDefault(a => a["activityId"].ToString() == id) is JsonNode activity && pools.Contains(pool)
        ? Results.Ok(List(activity[pool].AsArray()))
        : Results.NotFound());

app.MapMethods("/rest/ofscCore/v1/inventories/{id}", new[] { "PATCH" }, (string id, JsonObject body) =>
{
    var item = activities.SelectMany(a => pools.SelectMany(p => a[p].AsArray())).FirstOrDefault(i => i["inventoryId"].ToString() == id);
    if (item == null)
        return Results.NotFound();
    foreach (var (name, value) in body)
        item[name] = value?.DeepClone();
    return Results.Ok(item);
});

app.MapPost("/token", (string user) => new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
    claims: new[] { new Claim("unique_name", user) },
    expires: DateTime.UtcNow.AddHours(1),
    signingCredentials: new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(key)), SecurityAlgorithms.HmacSha256))));

app.Run();
