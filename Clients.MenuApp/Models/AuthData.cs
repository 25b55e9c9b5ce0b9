/*
 * Holds the token returned in an authentication reply's data.
 */
namespace Clients.MenuApp.Models;

using Newtonsoft.Json;

public class AuthData
{
    [JsonProperty(PropertyName = "token")]
    public string Token { get; set; }
}
