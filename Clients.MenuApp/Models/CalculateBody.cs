/*
 * Request body for a discount calculation: the chosen discounts plus the ticket.
 */
namespace Clients.MenuApp.Models;

using Newtonsoft.Json;

public class CalculateBody
{
    [JsonProperty(PropertyName = "discounts")]
    public Discount[] Discounts { get; set; }
    [JsonProperty(PropertyName = "ticket")]
    public Ticket Ticket { get; set; }
}
