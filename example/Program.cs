// The example: a console program that plays the restaurant POS host for the plugin, and no more. It sets up the
// in-memory host of the Resto.Front.Api stand-in, starts the plugin as the host does once its licence check has
// passed, and turns each line typed on standard input into a host event. The host log is printed as it goes.
using System;
using System.Globalization;
using System.Linq;
using Plugin.AlroTra.App.Extensions.MenuApp;
using Plugin.Extension;
using Resto.Front.Api.InMemory;

// Printed once at start and again for any unknown command.
const string Help = @"Commands:
  delivery COMMENT               a new delivery order with this comment
  order NAME:AMOUNT:PRICE ...    a new dine-in order with these items
  button CAPTION                 press a plugins-menu button
  session                        a cafe session opens
  pay NUMBER                     move the order with this number to the payment screen
  list                           list the orders
  quit                           stop the plugin and leave";

var host = new InMemoryHost(Console.Out)
{
    Terminal = new HostEntity("Terminal 1"),
    TerminalsGroup = new HostEntity("Main hall"),
    Restaurant = new Restaurant { Name = "Example restaurant", DepartmentCode = "001", CompanyName = "Example company" }
};
// A user with the plugin's PIN, so that PluginContext.Credentials finds someone.
host.AddUser("Plugin user", Consts.IikoUserPin);
// A payment type with this exact name, so that AddMenuAppDiscount can find its discount type.
host.AddPaymentType(MenuAppExtensions.DiscountPaymentTypeName);

// Constructing the entry point is what starts the plugin here; the Dispose at the end stops it.
var plugin = new Plugin.EntryPoint();
Console.WriteLine(Help);
string line;
// The loop ends at end of input or on "quit", with or without surrounding spaces.
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    // The line splits at the first space into a command and the rest. For example, "order
    // Tea:2:1.5 Bun:1:0.8" gives "order" and "Tea:2:1.5 Bun:1:0.8".
    var words = line.Trim().Split(new[] { ' ' }, 2);
    var rest = words.Length > 1 ? words[1] : string.Empty;
    switch (words[0])
    {
        case "delivery":
            host.AddDeliveryOrder(rest);
            break;
        case "order":
            // Each item is NAME:AMOUNT:PRICE with no spaces inside, and numbers are read in
            // invariant culture, so the decimal mark is '.'. For example, Tea:2:1.5 becomes Tea,
            // amount 2, price 1.5.
            host.AddOrder(rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                              .Select(item => item.Split(':'))
                              .Select(item => new OrderItem(item[0], decimal.Parse(item[1], CultureInfo.InvariantCulture), decimal.Parse(item[2], CultureInfo.InvariantCulture)))
                              .ToArray());
            break;
        case "button":
            // Matches the button caption exactly; on a miss it lists the captions that exist.
            if (!host.PressPluginButton(rest))
            {
                Console.WriteLine($"No plugins-menu button '{rest}'; there are: {string.Join(", ", host.PluginButtons)}");
            }

            break;
        case "session":
            host.OpenCafeSession();
            break;
        case "pay":
            // Orders are matched by their number as text, so "pay 3" finds order number 3.
            var order = host.Orders.FirstOrDefault(item => item.Number.ToString() == rest);
            // A false return from the navigation means the plugin cancelled the payment screen.
            Console.WriteLine(order == null ? $"No order {rest}" : host.NavigateToPaymentScreen(order) ? "Payment screen opened" : "Payment screen cancelled");
            break;
        case "list":
            foreach (var item in host.Orders)
            {
                var delivery = item as DeliveryOrder;
                Console.WriteLine($"#{item.Number} {(delivery == null ? "dine-in" : $"delivery, duration {delivery.Duration}, comment '{delivery.Comment}'")}, sum {item.ResultSum}" +
                                  $", items [{string.Join(", ", item.Items.Select(i => $"{i.Name} {i.Amount} x {i.Price}"))}]" +
                                  $", data [{string.Join(", ", item.ExternalData.Select(data => $"{data.Key}={data.Value}"))}]" +
                                  $", payments [{string.Join(", ", item.Payments.Select(payment => $"{payment.Type.Name} {payment.Sum}"))}]");
            }

            break;
        default:
            Console.WriteLine(Help);
            break;
    }
}

plugin.Dispose();
