/*
 * Confirmation result: points accrued as a decimal, with the ticket and the discounts the service
 * returns.
 */
namespace Clients.MenuApp.Models;

using Newtonsoft.Json;

public class ConfirmData
{
    [JsonProperty(PropertyName = "points_accrued")]
    public decimal PointsAccrued { get; set; }
    [JsonProperty(PropertyName = "ticket")]
    public Ticket Ticket { get; set; }
    [JsonProperty(PropertyName = "discounts")]
    public Discount[] Discounts { get; set; }
}
