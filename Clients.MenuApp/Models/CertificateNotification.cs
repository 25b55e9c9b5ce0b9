/*
 * Notice about a promocode: partner id, the code, its status as "used" or "active", and a time
 * that Newtonsoft parses into a DateTime.
 */
namespace Clients.MenuApp.Models;

using System;
using Enums;
using Newtonsoft.Json;

public class CertificateNotification
{
    [JsonProperty(PropertyName = "partnerId")]
    public string PartnerId { get; set; }
    [JsonProperty(PropertyName = "promocode")]
    public string Promocode { get; set; }
    [JsonProperty(PropertyName = "promocodeStatus")]
    public PromocodeStatus PromocodeStatus { get; set; }
    [JsonProperty(PropertyName = "time")]
    public DateTime Time { get; set; }
}
