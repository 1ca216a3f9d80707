// Stand-in for the Tasty Corner restaurant's REST API: token, configuration, home, menu, users and orders, in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using DalveLix.Dtos;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RestaurantApi;

// Loads restaurant.json at start and keeps users, tokens and orders in memory for the life of the
// process, listening on localhost:5080 unless a urls setting is given. POST /token checks
// grant_type, the mail in any case and the password, then maps a new GUID token to the user id,
// and endpoints needing a user read it from the Bearer header. Configuration, home, menu and menu
// version ignore their id. Orders are checked against the menu's product and variation keys,
// numbered from 1 and printed to standard output, as are password reset requests. Errors come back
// as JSON with ExceptionMessage.
var builder = WebApplication.CreateBuilder(args);
if (builder.Configuration["urls"] == null)
{
    builder.WebHost.UseUrls("http://localhost:5080");
}
builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = null;
    o.SerializerOptions.PropertyNameCaseInsensitive = true;
});

var app = builder.Build();
var data = JsonSerializer.Deserialize<RestaurantData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "restaurant.json")));
var users = data.Users;
var tokens = new ConcurrentDictionary<string, int>();
var orders = new List<(int UserId, OrderDto Order)>();

app.UseStatusCodePages(c => c.HttpContext.Response.WriteAsJsonAsync(new
{
    ExceptionMessage = c.HttpContext.Response.StatusCode == 404 ? "Risorsa non trovata" : "Richiesta non valida"
}));

ServerUser ByToken(HttpRequest request)
{
    var header = request.Headers.Authorization.ToString();
    if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
        || !tokens.TryGetValue(header.Substring(7).Trim(), out var id))
    {
        return null;
    }
    return users.FirstOrDefault(u => u.Id == id);
}

ServerUser ByMail(string mail)
{
    return users.FirstOrDefault(u => string.Equals(u.Mail, mail, StringComparison.OrdinalIgnoreCase));
}

app.MapPost("/token", async (HttpRequest request) =>
{
    var form = await Form(request);
    string password = form["password"];
    lock (users)
    {
        var user = ByMail(form["username"]);
        if (form["grant_type"] != "password" || user == null || string.IsNullOrEmpty(password) || user.Password != password)
        {
            return Fail(400, "Mail o password non corrette");
        }
        var token = Guid.NewGuid().ToString();
        tokens[token] = user.Id;
        return Results.Json(new { access_token = token, token_type = "bearer", expires_in = 86400, userName = user.Mail });
    }
});

app.MapGet("/api/configuration/{id}", (string id) => data.Configuration);
app.MapGet("/api/main/{id}", (string id) => data.Home);
app.MapGet("/api/menu/{id}", (string id) => data.Menu);
app.MapGet("/api/menuversion/{id}", (string id) => data.MenuVersion);

app.MapGet("/api/clientuser/{id:int}", (int id, HttpRequest request) =>
{
    lock (users)
    {
        var user = ByToken(request);
        return user == null ? Fail(401, "Accesso non autorizzato") : Results.Json(Public(user));
    }
});

app.MapPut("/api/clientuser/{id:int?}", (int? id, HttpRequest request, ClientUserDto edit) =>
{
    lock (users)
    {
        var user = ByToken(request);
        if (user == null)
        {
            return Fail(401, "Accesso non autorizzato");
        }
        var other = ByMail(edit.Mail);
        if (other != null && other != user)
        {
            return Fail(400, "Mail già registrata");
        }
        user.Name = edit.Name;
        user.Surname = edit.Surname;
        user.Phone = edit.Phone;
        user.Mail = edit.Mail;
        return Results.Json(Public(user));
    }
});

app.MapPost("/api/clientuser", (ClientUserDto newUser) =>
{
    if (string.IsNullOrEmpty(newUser.Mail) || string.IsNullOrEmpty(newUser.Password))
    {
        return Fail(400, "Mail e password sono obbligatorie");
    }
    lock (users)
    {
        if (ByMail(newUser.Mail) != null)
        {
            return Fail(400, "Mail già registrata");
        }
        var user = new ServerUser
        {
            Id = users.Max(u => u.Id) + 1,
            Name = newUser.Name,
            Surname = newUser.Surname,
            Phone = newUser.Phone,
            Mail = newUser.Mail,
            Password = newUser.Password
        };
        users.Add(user);
        return Results.Json(Public(user));
    }
});

app.MapPost("/api/clientuser/facebooklogin", async (HttpRequest request) =>
{
    var form = await Form(request);
    string token = form["token"];
    lock (users)
    {
        var user = users.FirstOrDefault(u => u.FacebookToken != null && u.FacebookToken == token);
        if (user == null || string.IsNullOrEmpty(form["psw"]))
        {
            return Fail(400, "Accesso con Facebook non riuscito");
        }
        user.Password = form["psw"];
        return Results.Json(new { user.Mail });
    }
});

app.MapGet("/api/clientuser/requestresetpassword", (string email) =>
{
    lock (users)
    {
        if (ByMail(email) == null)
        {
            return Fail(400, "Mail non registrata");
        }
    }
    Console.WriteLine($"Reset password richiesto per {email}");
    Console.Out.Flush();
    return Results.Ok();
});

app.MapPost("/api/order", (HttpRequest request, OrderDto order) =>
{
    ServerUser user;
    lock (users)
    {
        user = ByToken(request);
    }
    if (user == null)
    {
        return Fail(401, "Accesso non autorizzato");
    }
    if (order.CartItems == null || order.CartItems.Count == 0)
    {
        return Fail(400, "Il carrello è vuoto");
    }
    foreach (var item in order.CartItems)
    {
        var product = data.Menu.Products.FirstOrDefault(p => p.Key == item.ProductKey);
        if (product == null)
        {
            return Fail(400, $"Prodotto non disponibile: {item.ProductKey}");
        }
        var keys = (product.VariationGroups ?? new List<VariationGroupDto>()).SelectMany(g => g.Variations).Select(v => v.Key);
        var wrong = (item.VariationsKey ?? new List<string>()).FirstOrDefault(k => !keys.Contains(k));
        if (wrong != null)
        {
            return Fail(400, $"Variazione {wrong} non disponibile per {product.Name}");
        }
    }
    lock (orders)
    {
        order.Id = orders.Count + 1;
        orders.Add((user.Id, order));
        var lines = order.CartItems.Select(i => $"{i.ProductKey}[{string.Join(",", i.VariationsKey ?? new List<string>())}]");
        Console.WriteLine($"ORDINE {order.Id} {user.Mail} {order.DeliveryTime} consegna={order.IsHomeDelivery} pagamento={order.PaymentMode}: {string.Join("; ", lines)}");
        Console.Out.Flush();
    }
    return Results.Json(order);
});

app.Run();

static IResult Fail(int status, string message)
{
    return Results.Json(new { ExceptionMessage = message }, statusCode: status);
}

static async Task<IFormCollection> Form(HttpRequest request)
{
    return request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
}

static ClientUserDto Public(ClientUserDto user)
{
    return new ClientUserDto { Id = user.Id, Name = user.Name, Surname = user.Surname, Phone = user.Phone, Mail = user.Mail };
}

namespace RestaurantApi
{
    public class ServerUser : ClientUserDto
    {
        public string FacebookToken { get; set; }
    }

    public class RestaurantData
    {
        public ConfigurationDto Configuration { get; set; }
        public HomeDto Home { get; set; }
        public MenuDto Menu { get; set; }
        public MenuVersionDto MenuVersion { get; set; }
        public List<ServerUser> Users { get; set; }
    }
}
