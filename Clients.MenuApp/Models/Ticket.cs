/*
 * Order ticket sent to and returned by the loyalty service: subtotal, discount, tax and total as
 * decimals, an id, items and the order type. The order type is sent as its numeric enum value
 * under order_type_id, for example TakeOut as 6.
 */
namespace Clients.MenuApp.Models;

using Enums;
using Newtonsoft.Json;

public class Ticket
{
    [JsonProperty(PropertyName = "subtotal")]
    public decimal Subtotal { get; set; }
    [JsonProperty(PropertyName = "discount")]
    public decimal Discount { get; set; }
    [JsonProperty(PropertyName = "tax")]
    public decimal Tax { get; set; }
    [JsonProperty(PropertyName = "total")]
    public decimal Total { get; set; }
    [JsonProperty(PropertyName = "order_type_id")]
    public OrderType OrderType { get; set; }
    [JsonProperty(PropertyName = "id")]
    public string Id { get; set; }
    [JsonProperty(PropertyName = "items")]
    public OrderItem[] Items { get; set; }
}
