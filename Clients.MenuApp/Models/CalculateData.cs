/*
 * Discount calculation result: the ticket and the discounts the service sends back.
 */
namespace Clients.MenuApp.Models;

using Newtonsoft.Json;

public class CalculateData
{
    [JsonProperty(PropertyName = "ticket")]
    public Ticket Ticket { get; set; }
    [JsonProperty(PropertyName = "discounts")]
    public Discount[] Discounts { get; set; }
}
