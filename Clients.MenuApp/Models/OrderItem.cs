/*
 * Line item with a name, decimal quantity, decimal discount amount, price level and modifiers. Its
 * Discount property is a number, not the Discount class.
 */
namespace Clients.MenuApp.Models;

using Newtonsoft.Json;

public class OrderItem
{
    [JsonProperty(PropertyName = "name")]
    public string Name { get; set; }
    [JsonProperty(PropertyName = "quantity")]
    public decimal Quantity { get; set; }
    [JsonProperty(PropertyName = "discount")]
    public decimal Discount { get; set; }
    [JsonProperty(PropertyName = "price_level")]
    public PriceLevel PriceLevel { get; set; }
    [JsonProperty(PropertyName = "modifiers")]
    public Modifier[] Modifiers { get; set; }
}
