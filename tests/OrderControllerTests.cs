using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using Main;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

// Runs the site's own routes in memory against the field-service stand-in, which run.sh starts.
public class OrderControllerTests
{
    static readonly string Token = new WebClient().UploadString(ConfigurationManager.AppSettings["OfscBaseUrl"] + "/token?user=test", "");

    static (HttpStatusCode status, JToken body) Post(string route, object body, string authorization = null)
    {
        // A fresh configuration and server for each call, so no request shares routing state with
        // another.
        var config = new HttpConfiguration();
        WebApiApplication.Register(config);
        using (var client = new HttpClient(new HttpServer(config)))
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/Order/" + route);
            request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            // Null selects the default bearer token, the empty string sends no Authorization
            // header at all, and any other value is sent as given, unchecked by
            // TryAddWithoutValidation.
            if (authorization != "")
                request.Headers.TryAddWithoutValidation("Authorization", authorization ?? "Bearer " + Token);
            var response = client.SendAsync(request).Result;
            // A response without content gives a null body, so status-only checks such as 401
            // never parse anything.
            return (response.StatusCode, response.Content == null ? null : JToken.Parse(response.Content.ReadAsStringAsync().Result));
        }
    }

    [Fact]
    public void QueryFindsTodaysOrder()
    {
        var (status, body) = Post("query", new { order = "P-100" });
        Assert.Equal(HttpStatusCode.OK, status);
        // P-100 belongs to activity 4001, dated today, so it falls inside the route's date range.
        Assert.Equal(4001, (int)body["items"][0]["activityId"]);
    }

    [Fact]
    public void QueryTriesFieldsInOrderAndTheFirstWithResultsWins()
    {
        // A-200 is the appt_number of 4001 and the process_id of 4002; S-401 is only an XA_ORDER_SOM, found
        // past XA_ORDER_ATIS, a field the stand-in refuses.
        Assert.Equal(4002, (int)Post("query", new { order = "A-200" }).body["items"][0]["activityId"]);
        Assert.Equal(4002, (int)Post("query", new { order = "S-401" }).body["items"][0]["activityId"]);
    }

    [Fact]
    public void QueryAnswersEmptyStringForAnOrderOlderThanYesterday()
    {
        var (status, body) = Post("query", new { order = "P-102" });
        Assert.Equal(HttpStatusCode.OK, status);
        // An order too old for the search gives a 200 whose body is the JSON string "", not an
        // empty item list.
        Assert.Equal("", (string)body);
    }

    [Theory]
    [InlineData("inventary", "SN-C1")]
    [InlineData("poolIns", "SN-I1")]
    [InlineData("poolDeins", "SN-D1")]
    public void InventoryRoutesAnswerTheActivitysPool(string route, string serialNumber)
    {
        // All three routes read activity 4001; the expected serial number shows which of its
        // inventory pools each route returned.
        var (status, body) = Post(route, new { id = "4001" });
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(serialNumber, (string)body["items"][0]["serialNumber"]);
    }

    [Fact]
    public void UpgradeRouterUpdatesTheItemAndPassesOnAnErrorStatus()
    {
        var (status, body) = Post("upgradeRou", new { id = "9004", serialNumber = "SN-NEW", XI_MODEL = "F680", XI_BRAND = "ZTE" });
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal("SN-NEW", (string)body["serialNumber"]);
        Assert.Equal("F680", (string)body["XI_MODEL"]);
        Assert.Equal(HttpStatusCode.InternalServerError, Post("upgradeRou", new { id = "1" }).status);
    }

    [Fact]
    public void EveryRouteRefusesARequestWithoutAValidBearerToken()
    {
        foreach (var route in new[] { "query", "inventary", "poolIns", "poolDeins", "upgradeRou" })
            Assert.Equal(HttpStatusCode.Unauthorized, Post(route, new { id = "4001" }, "").status);
        // One extra character breaks the signature check, so an otherwise valid token is refused.
        Assert.Equal(HttpStatusCode.Unauthorized, Post("inventary", new { id = "4001" }, "Bearer " + Token + "x").status);
        // A valid token under the Basic scheme is refused too, so the scheme is checked as well as
        // the token.
        Assert.Equal(HttpStatusCode.Unauthorized, Post("inventary", new { id = "4001" }, "Basic " + Token).status);
    }
}
