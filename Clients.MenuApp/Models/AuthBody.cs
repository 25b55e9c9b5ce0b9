/*
 * Credentials posted to get a token, serialized as client_id and client_secret.
 */
namespace Clients.MenuApp.Models;

using Newtonsoft.Json;

public class AuthBody
{
    [JsonProperty(PropertyName = "client_id")]
    public int ClientId { get; set; }
    [JsonProperty(PropertyName = "client_secret")]
    public string ClientSecret { get; set; }
}
