/*
 * Starts the Web API site with attribute routes only; the tests call Register to build the same
 * routing in memory.
 */
using System.Web;
using System.Web.Http;

namespace Main
{
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(Register);
        }

        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();
        }
    }
}
