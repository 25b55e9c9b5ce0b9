namespace Clients.MenuApp.Interfaces;

/// <summary>
/// This interface defines the configuration required for MenuApp.cz.
/// </summary>
public interface IMenuAppConfig
{
    /// <summary>
    /// Gets or sets the value of ClientId.
    /// </summary>
    /// <value>
    /// The ClientId.
    /// </value>
    int ClientId { get; set; }
    
    /// <summary>
    /// Gets or sets the value of ClientSecret.
    /// </summary>
    /// <value>
    /// The ClientSecret.
    /// </value>
    string ClientSecret { get; set; }
    
    /// <summary>
    /// Gets or sets the Server.
    /// </summary>
    /// <value>
    /// The Server.
    /// </value>
    string Server { get; set; }
}
