/*
 * Order kinds, serialized as their numeric values in a ticket's order_type_id.
 */
namespace Clients.MenuApp.Enums;

public enum OrderType
{
    DineIn = 1,
    TakeOut = 6,
    Delivery = 7
}
