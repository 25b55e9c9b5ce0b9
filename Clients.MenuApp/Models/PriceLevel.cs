/*
 * Price level used by items and modifiers: an id and a decimal price.
 */
namespace Clients.MenuApp.Models;

using Newtonsoft.Json;

public class PriceLevel
{
    [JsonProperty(PropertyName = "id")]
    public string Id { get; set; }
    [JsonProperty(PropertyName = "price")]
    public decimal Price { get; set; }
}
