/*
 * Runs once when the web application starts and registers the Web API configuration through
 * WebApiConfig.Register.
 */
using System.Web;
using System.Web.Http;

namespace Backend
{
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
