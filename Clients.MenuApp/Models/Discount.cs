/*
 * One discount with its name, type and redemption code, plus an array of order items, all under
 * snake_case JSON names.
 */
namespace Clients.MenuApp.Models;

using Newtonsoft.Json;

public class Discount
{
    [JsonProperty(PropertyName = "discount_name")]
    public string Name { get; set; }
    [JsonProperty(PropertyName = "discount_type")]
    public string Type { get; set; }
    [JsonProperty(PropertyName = "redemption_code")]
    public string RedemptionCode { get; set; }
    [JsonProperty(PropertyName = "items")]
    public OrderItem[] Items { get; set; }
}
