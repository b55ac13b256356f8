/*
 * Decides whether a bearer token is accepted by validating it as a JWT against a symmetric key
 * built from the JwtKey setting; any exception the handler throws, for a malformed, tampered or
 * expired token, becomes false.
 */
using System;
using System.Configuration;
using System.IdentityModel.Tokens.Jwt;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace TokenValidation
{
    public static class TokenValidator
    {
        /// <summary>
        /// True when the token is a JWT signed with the JwtKey setting and not expired.
        /// </summary>
        public static bool IsValid(string token)
        {
            var parameters = new TokenValidationParameters
            {
                IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["JwtKey"])),
                ValidateIssuer = false,
                ValidateAudience = false
            };
            try
            {
                // The validated token is discarded, since only the absence of an exception
                // matters; signature and lifetime are still checked, as only issuer and audience
                // checks were switched off.
                new JwtSecurityTokenHandler().ValidateToken(token, parameters, out _);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
