/*
 * MVC action filter that, after each result runs, adds a Strict-Transport-Security header to HTTPS
 * responses and removes the Server header.
 */
using System.Web;
using System.Web.Mvc;

namespace Melvetix.WebApi.Shared.Filter
{
    public class HttpHeaderFilter : ActionFilterAttribute
    {
        public override void OnResultExecuted(ResultExecutedContext filterContext)
        {
            var httpContext = filterContext.RequestContext.HttpContext;
            AddResponseHeaders(httpContext);
            RemoveResponseHeaders(httpContext);
        }

        void AddResponseHeaders(HttpContextBase httpContext)
        {
            switch (httpContext.Request.Url.Scheme)
            {
                case "https":
                    // max-age is in seconds: 31536000 is 365 × 86400, one year, during which
                    // browsers use HTTPS for this host.
                    httpContext.Response.AddHeader("Strict-Transport-Security", "max-age=31536000");
                    break;
            }
        }

        void RemoveResponseHeaders(HttpContextBase httpContext)
        {
            // Response.Headers can only be changed under the IIS integrated pipeline; in classic
            // mode the Server header stays.
            if (HttpRuntime.UsingIntegratedPipeline)
            {
                httpContext.Response.Headers.Remove("Server");
            }
        }
    }
}
