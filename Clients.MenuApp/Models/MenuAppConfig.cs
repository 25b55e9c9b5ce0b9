namespace Clients.MenuApp.Models;

using Interfaces;

/// <summary>
/// A MenuAppConfig class.
/// </summary>
public sealed class MenuAppConfig : IMenuAppConfig
{
    /// <summary>
    /// Gets or sets the value of ClientId.
    /// </summary>
    /// <value>
    /// The ClientId.
    /// </value>
    public int ClientId { get; set; }
    
    /// <summary>
    /// Gets or sets the value of ClientSecret.
    /// </summary>
    /// <value>
    /// The ClientSecret.
    /// </value>
    public string ClientSecret { get; set; }
    
    /// <summary>
    /// Gets or sets the Server.
    /// </summary>
    /// <value>
    /// The Server.
    /// </value>
    public string Server { get; set; }

    /// <summary>
    /// Gets or sets the value of OpenDiagnostic.
    /// </summary>
    /// <value>
    /// The OpenDiagnostic.
    /// </value>
    public bool OpenDiagnostic { get; set; }
    
    /// <summary>
    /// A default configuration.
    /// </summary>
    public static MenuAppConfig Default => new()
    {
        ClientId = default,
        ClientSecret = string.Empty, 
        Server = string.Empty,
        OpenDiagnostic = true
    };
}
