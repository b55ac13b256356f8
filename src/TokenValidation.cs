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
        /// True when the token is a JWT signed with HS256 and the JwtKey setting, and not expired.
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
                new JwtSecurityTokenHandler().ValidateToken(token, parameters, out SecurityToken validated);
                return ((JwtSecurityToken)validated).Header.Alg == SecurityAlgorithms.HmacSha256;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
