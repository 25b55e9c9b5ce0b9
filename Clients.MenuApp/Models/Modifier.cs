/*
 * Modifier on an order item: id, name, decimal quantity and a price level that carries its own id
 * and price.
 */
namespace Clients.MenuApp.Models;

using Newtonsoft.Json;

public class Modifier
{
    [JsonProperty(PropertyName = "id")]
    public string Id { get; set; }
    [JsonProperty(PropertyName = "name")]
    public string Name { get; set; }
    [JsonProperty(PropertyName = "quantity")]
    public decimal Quantity { get; set; }
    [JsonProperty(PropertyName = "price_level")]
    public PriceLevel PriceLevel { get; set; }
}
