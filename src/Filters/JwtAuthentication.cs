/*
 * Blocks a Web API action with 401 unless its Authorization header uses the Bearer scheme and
 * TokenValidator accepts the token; setting a response stops the request before the action runs.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using TokenValidation;

namespace Main.Filters
{
    /// <summary>
    /// Answers 401 unless the request carries "Authorization: Bearer token" with a valid token.
    /// </summary>
    public class JwtAuthenticationAttribute : AuthorizationFilterAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            var header = actionContext.Request.Headers.Authorization;
            // The scheme test is case-sensitive, so "bearer" is refused, and the validator runs
            // only after header and scheme pass.
            if (header == null || header.Scheme != "Bearer" || !TokenValidator.IsValid(header.Parameter))
            {
                actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized);
            }
        }
    }
}
