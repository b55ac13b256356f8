using System;
using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using static Main.Controllers.OrderController;

namespace Logica.Pos
{
    /// <summary>
    /// Calls the field-service REST API with Basic authorization; the OfscBaseUrl setting replaces the
    /// service's own address. An error status gives default(T): the search then tries the next field, and
    /// the other routes answer 500.
    /// </summary>
    public static class PeticionHttp
    {
        public static T GetRequest<T>(string url, Credentials credentials)
        {
            return Send<T>(url, null, credentials);
        }

        public static T UpdateModem<T>(string url, object body, Credentials credentials)
        {
            return Send<T>(url, body, credentials);
        }

        private static T Send<T>(string url, object body, Credentials credentials)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                url = url.Replace("https://api.etadirect.com", ConfigurationManager.AppSettings["OfscBaseUrl"]);
                client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials.username + ":" + credentials.password));
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                try
                {
                    string reply = body == null ? client.DownloadString(url) : client.UploadString(url, "PATCH", JsonConvert.SerializeObject(body));
                    return JsonConvert.DeserializeObject<T>(reply);
                }
                catch (WebException e) when (e.Response != null)
                {
                    return default(T);
                }
            }
        }
    }
}
