/*
 * Exposes JWT-protected POST endpoints under api/Order that forward requests to a remote
 * field-service REST API and return its replies through Ok. Each action reads an identifier from a
 * small request class and percent-encodes it with EscapeUrlValue. It then builds the target URL,
 * fills a Credentials object and hands both to PeticionHttp. Only the order query loops: it
 * searches up to four fields in turn over a two-day window and stops at the first field with
 * results. The constructor picks a connection name from the Entorno app setting.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using System.Configuration;
using DBManager;
using Logica.Pos;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TokenValidation;
using Main.Filters;
namespace Main.Controllers
{
    [RoutePrefix("api/Order")]
    public class OrderController : ApiController
    {
        public string cadena = "";
        /// <summary>
        /// Read once per controller instance, during field initialization, before the constructor
        /// body runs.
        /// </summary>
        private string entorno = ConfigurationManager.AppSettings["Entorno"].ToString();
        Dictionary<string, string> dicParameter = new Dictionary<string, string>();
        #region constructor

        public OrderController()
        {

            // The values "0", "1" and "2" map to the dev, test and prod names; any other value
            // leaves cadena as the empty string.
            if (entorno == "0")
            {
                cadena = "DB_CONNECTION_DEV";
            }
            else if (entorno == "1")
            {
                cadena = "DB_CONNECTION_TEST";
            }
            else if (entorno == "2")
            {
                cadena = "DB_CONNECTION_PROD";
            }
        } 



        #endregion

        #region "objetos"

        /// <summary>
        /// Request body for QueryOrder; order is the value searched for in every candidate field.
        /// </summary>
        public class objOrder
        {
            public string order { get; set; }
        }

        public class objActivity
        {
            public string id { get; set; }
        }

        /// <summary>
        /// Username and password pair handed to PeticionHttp with each outgoing call.
        /// </summary>
        public class Credentials
        {
            public string username { get; set; }
            public string password { get; set; }

        }

        /// <summary>
        /// Body sent by upgradeRouter; it has no id because the id travels in the URL path instead.
        /// </summary>
        public class ModemInfo
        {
            public string serialNumber { get; set; }
            public string XI_MODEL { get; set; }
            public string XI_BRAND { get; set; }
        }

        /// <summary>
        /// Request body for upgradeRouter: id selects the inventory item, and the other three
        /// fields become the update.
        /// </summary>
        public class InfoUpgrade
        {
            public string id { get; set; }
            public string serialNumber { get; set; }
            public string XI_MODEL { get; set; }
            public string XI_BRAND { get; set; }
        }


        #endregion

        #region "metodos"

        /// <summary>
        /// metodo para consultar ordenes
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("query")]
        [JwtAuthentication]

        public IHttpActionResult QueryOrder(objOrder order)
        {
            string query = order.order;
            // Both dates use the server's local clock, so the window covers yesterday and today as
            // whole calendar days.
            string endDate = DateTime.Now.ToString("yyyy-MM-dd");
            string initialDate = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
            List<string> searchInField = new List<string>();
            searchInField.Add("process_id");
            searchInField.Add("XA_ORDER_ATIS");
            searchInField.Add("appt_number");
            searchInField.Add("XA_ORDER_SOM");
            dynamic response = "";
            dynamic myDynamicActivity = "";
         
            // Fields are tried in list order, so a match on an earlier field hides any match on a
            // later one, and each miss costs another remote call.
            foreach (var item in searchInField)
            {
                string url = "https://api.etadirect.com/rest/ofscCore/v1/activities/custom-actions/search?searchInField=" + item + "&searchForValue=" + EscapeUrlValue(query) + "&dateFrom=" + initialDate + "&dateTo=" + endDate + "&fields=city,customerPhone,customerName,customerEmail,XA_ACCESS_TECHNOLOGY,streetAddress,XA_ESTRATO,customerNumber,activityId,apptNumber,status,date,resourceId,XA_CAMBIO_MODEM,XA_TELEPHONE_DATA&limit=100&offset=0";
                // Rebuilt on every pass with the same literal values used for the search calls.
                Credentials credentials = new Credentials();
                credentials.username = "OFSC_SEARCH_CLIENT_ID";
                credentials.password = "OFSC_SEARCH_CLIENT_SECRET";
                response = PeticionHttp.GetRequest<dynamic>(url, credentials);
                // The dynamic reply is round-tripped through JSON text so totalResults can be read
                // from a JObject whatever type GetRequest produced.
                string responseJson = JsonConvert.SerializeObject(response);
                try
                {
                    dynamic parsedResponse = JObject.Parse(responseJson);
                    // A missing totalResults reads as null, so the next field is tried.
                    if ((int?)parsedResponse.totalResults > 0)
                    {
                        myDynamicActivity = response;
                       
                        break;
                    }
                }
                catch (JsonReaderException)
                {
                    // Parsing throws when the text is not a JSON object, such as a serialized null
                    // or an array; that field is then skipped.
                    continue;
                }
            }
            // If no field returned results, the body is the initial empty string rather than null.
            return Ok(myDynamicActivity);
        }

        /// <summary>
        /// Null becomes empty, and reserved characters are percent-encoded, so "A/1 2" becomes
        /// "A%2F1%202" and cannot add path segments or query parameters.
        /// </summary>
        private static string EscapeUrlValue(string value)
        {
            return Uri.EscapeDataString(value ?? "");
        }

        /// <summary>
        ///  metodo para consultar mediante la api rest las ordenes con modulo object
        /// </summary>
        /// <param name="activity"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("inventary")]
        [JwtAuthentication]
        public IHttpActionResult QueryInventary(objActivity activity)
        {
            string id = activity.id;
            string url = "https://api.etadirect.com/rest/ofscCore/v1/activities/" + EscapeUrlValue(id) + "/customerInventories";
            Credentials credentials = new Credentials();
            // All inventory endpoints share this second pair of literal credential values,
            // distinct from the pair used for search.
            credentials.username = "OFSC_INVENTORY_CLIENT_ID";
            credentials.password = "OFSC_INVENTORY_CLIENT_SECRET";
            dynamic response = PeticionHttp.GetRequest<dynamic>(url, credentials);
            return Ok(response);
        }

        [HttpPost]
        [Route("upgradeRou")]
        [JwtAuthentication]
        public IHttpActionResult upgradeRouter(InfoUpgrade DataModem)
        {
            // Copies only serial, brand and model, keeping the id out of the body.
            ModemInfo objModem = new ModemInfo()
            {
                serialNumber = DataModem.serialNumber,
                XI_BRAND = DataModem.XI_BRAND,
                XI_MODEL = DataModem.XI_MODEL,
            };
            var id = DataModem.id;

            string url = "https://api.etadirect.com/rest/ofscCore/v1/inventories/" + EscapeUrlValue(id);
            Credentials credentials = new Credentials();
            credentials.username = "OFSC_INVENTORY_CLIENT_ID";
            credentials.password = "OFSC_INVENTORY_CLIENT_SECRET";
            // UpdateModem receives the URL, the body object and the credentials; the HTTP verb and
            // error handling are decided there.
            dynamic response = PeticionHttp.UpdateModem<dynamic>(url, objModem, credentials);
            return Ok(response);
        }

        [HttpPost]
        [Route("poolIns")]
        [JwtAuthentication]

        public IHttpActionResult poolInstalled(objActivity activity)
        {
            string id = activity.id;
            // Same flow as QueryInventary; only the installedInventories path suffix differs.
            string url = "https://api.etadirect.com/rest/ofscCore/v1/activities/" + EscapeUrlValue(id) + "/installedInventories";
            Credentials credentials = new Credentials();
            credentials.username = "OFSC_INVENTORY_CLIENT_ID";
            credentials.password = "OFSC_INVENTORY_CLIENT_SECRET";
            dynamic response = PeticionHttp.GetRequest<dynamic>(url, credentials);
            return Ok(response);
        }

        [HttpPost]
        [Route("poolDeins")]
        [JwtAuthentication]

        public IHttpActionResult poolDeinstalled(objActivity activity)
        {
            string id = activity.id;
            // Mirrors poolInstalled but reads deinstalledInventories.
            string url = "https://api.etadirect.com/rest/ofscCore/v1/activities/" + EscapeUrlValue(id) + "/deinstalledInventories";
            Credentials credentials = new Credentials();
            credentials.username = "OFSC_INVENTORY_CLIENT_ID";
            credentials.password = "OFSC_INVENTORY_CLIENT_SECRET";
            dynamic response = PeticionHttp.GetRequest<dynamic>(url, credentials);
            return Ok(response);
        }
    }
    #endregion
}
