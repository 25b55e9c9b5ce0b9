/*
 * Envelope that the clients deserialize replies into: status text, a numeric code and a typed data
 * payload. Authenticator accepts only the status "OK".
 */
namespace Clients.MenuApp.Models;

using Newtonsoft.Json;

public class ResponseData<T> where T : class
{
    [JsonProperty(PropertyName = "status")]
    public string Status { get; set; }
    [JsonProperty(PropertyName = "code")]
    public int Code { get; set; }
    [JsonProperty(PropertyName = "data")]
    public T Data { get; set; }
}
