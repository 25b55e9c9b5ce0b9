/*
 * Promocode state, read and written in JSON as the strings "used" and "active" through
 * StringEnumConverter.
 */
namespace Clients.MenuApp.Enums;

using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[JsonConverter(typeof(StringEnumConverter))]
public enum PromocodeStatus
{
    [EnumMember(Value = "used")]
    Used,
    [EnumMember(Value = "active")]
    Active
}
