/*
 * Body for confirming a paid ticket: the customer's loyalty code and SMS number, plus the applied
 * discounts and the ticket, in snake_case JSON.
 */
namespace Clients.MenuApp.Models;

using Newtonsoft.Json;

public class ConfirmBody
{
    [JsonProperty(PropertyName = "loyalty_code")]
    public string LoyaltyCode { get; set; }
    [JsonProperty(PropertyName = "sms_number")]
    public string SmsNumber { get; set; }
    [JsonProperty(PropertyName = "discounts")]
    public Discount[] Discounts { get; set; }
    [JsonProperty(PropertyName = "ticket")]
    public Ticket Ticket { get; set; }
}
