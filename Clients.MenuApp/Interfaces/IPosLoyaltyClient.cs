namespace Clients.MenuApp.Interfaces;

using Models;
using RestSharp;

/// <summary>
/// A IPosLoyaltyClient interface.
/// </summary>
public interface IPosLoyaltyClient
{
    /// <summary>
    /// Calculates the total discount of the client's choices.
    /// </summary>
    /// <param name="body">A <see cref="CalculateBody"/>.</param>
    /// <returns>A <see cref="ResponseData{T}"/> object.</returns>
    RestResponse<ResponseData<CalculateData>> CalculateDiscount(CalculateBody body);
    
    /// <summary>
    /// Confirms the payment process by spending or accruing points according to the number of discounts
    /// when a customer paid his bill.
    /// </summary>
    /// <param name="body">A <see cref="ConfirmBody"/>.</param>
    /// <returns>A <see cref="ResponseData{T}"/> object.</returns>
    RestResponse<ResponseData<ConfirmData>> ConfirmTicket(ConfirmBody body);
}
