// Stand-in for the translation-ordering web service that StreamApiTestClient calls, which can't be had here.
// In memory: a plain OAuth 1.0 provider (request token, grant page, access token) and the /api/uhti routes,
// answering from what was sent, with the client's own models.
// Start: dotnet run --project stubs/StreamApiServer --urls http://localhost:5080
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using StreamApiTestClient.Models;

// Serves the OAuth token routes and the /api/uhti cart and item routes from in-memory
// dictionaries, handling one request at a time behind the semaphore. Unlike an OAuth 1.0 provider
// under RFC 5849, it checks no signature, nonce, timestamp, consumer key or oauth_verifier, and
// accepts a request whenever the oauth_token in its Authorization header was issued here.
var app = WebApplication.CreateBuilder(args).Build();
var gate = new SemaphoreSlim(1);
var requestTokens = new Dictionary<string, string>(); // request token -> the user who granted it, null until then
var accessTokens = new Dictionary<string, string>(); // access token -> user
var languages = new[] { ("English", "en"), ("German", "de"), ("French", "fr"), ("Spanish", "es"), ("Finnish", "fi") }
    .Select(l => new Language { Name = l.Item1, Code = l.Item2 }).ToList();
var carts = new Dictionary<int, Cart>();
var items = new Dictionary<int, Dictionary<int, Item>>(); // cart id -> item id -> item
var nextId = 1;
var files = new Dictionary<ContentType, (string Extension, string MediaType)>
{
    [ContentType.PlainText] = (".txt", "text/plain"), [ContentType.Html] = (".html", "text/html"), [ContentType.Xliff] = (".xlf", "application/xliff+xml"),
};

string NewToken() => Guid.NewGuid().ToString("N");
IResult TokenAnswer(string token) =>
    Results.Text($"oauth_token={token}&oauth_token_secret={NewToken()}", "application/x-www-form-urlencoded");
IResult Json(object value, int status = 200) =>
    Results.Content(JsonConvert.SerializeObject(value), "application/json", null, status);

// One request at a time; /api requests must carry an issued access token.
app.Use(async (context, next) =>
{
    await gate.WaitAsync();
    try
    {
        if (context.Request.Path.StartsWithSegments("/api"))
        {
            if (!accessTokens.TryGetValue(OAuthToken(context.Request) ?? "", out var user))
            {
                context.Response.StatusCode = 401;
                await context.Response.WriteAsync("Invalid or missing access token");
                return;
            }
            context.Items["user"] = user;
        }
        await next();
    }
    finally
    {
        gate.Release();
    }
});

app.MapPost("/oauth/tokenservice", (HttpRequest request) =>
{
    var token = OAuthToken(request);
    if (token == null)
    {
        var requestToken = NewToken();
        requestTokens[requestToken] = null;
        return TokenAnswer(requestToken);
    }
    if (!requestTokens.TryGetValue(token, out var user) || user == null)
        return Results.Text("Request token unknown or not granted", statusCode: 401);
    requestTokens.Remove(token);
    var accessToken = NewToken();
    accessTokens[accessToken] = user;
    return TokenAnswer(accessToken);
});

app.MapGet("/oauth/tokengrant", (string oauth_token, string userName) =>
{
    if (!requestTokens.ContainsKey(oauth_token))
        return Results.Text("Unknown request token", statusCode: 404);
    if (string.IsNullOrWhiteSpace(userName))
        return Results.Content("<form>Grant access to the test application as user: <input name=userName> " +
            $"<input type=hidden name=oauth_token value=\"{WebUtility.HtmlEncode(oauth_token)}\"><button>Grant</button></form>", "text/html");
    requestTokens[oauth_token] = userName;
    return Results.Text($"Access granted to {userName}. Go back to the application and press CompleteAuth.");
});

var api = app.MapGroup("/api/uhti");
api.MapGet("/currentUser", (HttpContext context) => Json(new User { UserName = (string)context.Items["user"] }));

api.MapGet("/languages", () => Json(languages));
api.MapGet("/clienttargetlanguages/{code}", (string code) => languages.Any(l => l.Code == code)
    ? Json(languages.Where(l => l.Code != code)) : Results.NotFound());

api.MapPost("/carts", async (HttpContext context) =>
{
    var setup = await Body<CartSetup>(context.Request);
    if (string.IsNullOrWhiteSpace(setup.Name) || !languages.Any(l => l.Code == setup.SourceLanguage))
        return Results.Text("A cart needs a Name and a known SourceLanguage", statusCode: 400);
    var id = nextId++;
    var uri = "/uhti/carts/" + id;
    carts[id] = new Cart
    {
        Uri = uri, Name = setup.Name, IdiomaNumber = id.ToString("D6"), SourceLanguage = setup.SourceLanguage, State = ProjectStatus.Setup,
        ItemsUri = uri + "/items", EstimationCommandUri = uri + "/estimation", OrderCommandUri = uri + "/order",
        ProofreadingCommandUri = uri + "/proofreading", CloseCommandUri = uri + "/close", CancelledLanguages = new(),
        LanguagesWithFinishedTranslation = new(), LanguagesWithFinishedProofreading = new(), LanguagesWithStartedProofreading = new(),
    };
    items[id] = new();
    context.Response.Headers.Location = uri;
    return Json(Refresh(id), 201);
});
api.MapGet("/carts", () => Json(carts.Keys.Select(Refresh)));
api.MapGet("/carts/{id:int}", (int id) => carts.ContainsKey(id) ? Json(Refresh(id)) : Results.NotFound());
api.MapDelete("/carts/{id:int}", (int id) => carts.Remove(id) && items.Remove(id) ? Results.NoContent() : Results.NotFound());

api.MapPost("/carts/{id:int}/items", async (int id, HttpContext context) =>
{
    if (!carts.ContainsKey(id)) return Results.NotFound();
    var setup = await Body<ItemSetup>(context.Request);
    var itemId = nextId++;
    var item = new Item
    {
        Uri = $"/uhti/carts/{id}/items/{itemId}", Name = setup.Name, ContentType = setup.ContentType, SourceContent = setup.SourceContent,
        CustomId = setup.CustomId, OriginalReferenceUrl = setup.OriginalReferenceUrl, ForProofreading = setup.ForProofreading.ToString(),
        TargetLanguages = setup.TargetLanguages ?? new(), TargetContents = new(), WordCount = Words(setup.SourceContent),
    };
    items[id][itemId] = item;
    context.Response.Headers.Location = item.Uri;
    return Json(item, 201);
});
api.MapGet("/carts/{id:int}/items", (int id) => items.TryGetValue(id, out var found) ? Json(found.Values.Select(i => i.Uri)) : Results.NotFound());
api.MapGet("/carts/{id:int}/items/{itemId:int}", (int id, int itemId, HttpRequest request) =>
{
    if (!items.TryGetValue(id, out var found) || !found.TryGetValue(itemId, out var item)) return Results.NotFound();
    if (request.Headers.Accept.ToString().Contains("application/json")) return Json(item);
    var file = files[item.ContentType];
    return Results.File(Encoding.UTF8.GetBytes(item.SourceContent ?? ""), file.MediaType, item.Name + file.Extension);
});
api.MapPut("/carts/{id:int}/items/{itemId:int}", async (int id, int itemId, HttpRequest request) =>
{
    if (!items.TryGetValue(id, out var found) || !found.TryGetValue(itemId, out var item)) return Results.NotFound();
    var changed = await Body<Item>(request);
    item.Name = changed.Name;
    item.SourceContent = changed.SourceContent;
    item.OriginalReferenceUrl = changed.OriginalReferenceUrl;
    item.ForProofreading = changed.ForProofreading;
    item.WordCount = Words(item.SourceContent);
    return Json(item);
});
api.MapDelete("/carts/{id:int}/items/{itemId:int}", (int id, int itemId) =>
    items.TryGetValue(id, out var found) && found.Remove(itemId) ? Results.NoContent() : Results.NotFound());

foreach (var command in new[] { "estimation", "order", "proofreading" })
    api.MapGet("/carts/{id:int}/" + command, (int id) => carts.ContainsKey(id) ? Json(carts[id].State.ToString()) : Results.NotFound());
api.MapPut("/carts/{id:int}/estimation", (int id) =>
    Command(id, new[] { ProjectStatus.Setup, ProjectStatus.EstimationFinished }, ProjectStatus.EstimationFinished, Estimate));
api.MapPost("/carts/{id:int}/order", (int id) => Command(id, new[] { ProjectStatus.EstimationFinished }, ProjectStatus.TranslationStarted));
// The service's own test command: the order and its translation at once.
api.MapPost("/carts/{id:int}/fakeorder", (int id) =>
    Command(id, new[] { ProjectStatus.EstimationFinished, ProjectStatus.TranslationStarted }, ProjectStatus.TranslationFinished, Translate));
api.MapPost("/carts/{id:int}/proofreading", async (int id, HttpRequest request) =>
{
    var info = await Body<ProofreadingInfo>(request);
    return Command(id, new[] { ProjectStatus.TranslationFinished }, ProjectStatus.ProofreadingStarted, (cart, _) =>
        cart.LanguagesWithStartedProofreading = info.LanguagesToProofread?.Count > 0 ? info.LanguagesToProofread : cart.TargetLanguages.ToList());
});
api.MapPost("/carts/{id:int}/close", (int id) => Command(id, null, ProjectStatus.Closed));

// Moves the cart to the state `to` when it stands in one of the states `from` (any where that is null).
IResult Command(int id, ProjectStatus[] from, ProjectStatus to, Action<Cart, ICollection<Item>> work = null)
{
    if (!carts.ContainsKey(id)) return Results.NotFound();
    var cart = Refresh(id);
    if (from != null && !from.Contains(cart.State)) return Results.Text("The cart is in state " + cart.State, statusCode: 409);
    work?.Invoke(cart, items[id].Values);
    cart.State = to;
    return Json(cart.State.ToString());
}

void Estimate(Cart cart, ICollection<Item> cartItems)
{
    const decimal unitPrice = 0.12m;
    long WordsInto(string language) => cartItems.Where(i => i.TargetLanguages.Contains(language)).Sum(i => i.WordCount);
    Price Euros(decimal value) => new Price { Value = value.ToString("0.00", CultureInfo.InvariantCulture), Currency = "EUR" };
    var volumes = cart.TargetLanguages.Select(language => (Language: language, Words: WordsInto(language))).ToList();
    cart.PriceInfo = new PriceInfo
    {
        LanguagePrices = volumes.Select(volume => new PriceItem
        {
            Service = $"Translation {cart.SourceLanguage}-{volume.Language}", Volume = volume.Words.ToString(), VolumeUnit = "Words",
            UnitPrice = new UnitPrice { Value = unitPrice.ToString(CultureInfo.InvariantCulture), Currency = "EUR", VolumeUnit = "Words" },
            Price = Euros(volume.Words * unitPrice),
        }).Select(price => new LanguagePrice { PriceItems = new() { price }, TotalPrice = price.Price }).ToList(),
        TotalPrice = Euros(volumes.Sum(volume => volume.Words) * unitPrice),
    };
}

// The stand-in has no translators: each translation is the source content marked with its language.
void Translate(Cart cart, ICollection<Item> cartItems)
{
    foreach (var item in cartItems)
        item.TargetContents = item.TargetLanguages
            .Select(language => new ItemTargetContent { TargetLanguage = language, TranslatedContent = $"[{language}] {item.SourceContent}" }).ToList();
    cart.LanguagesWithFinishedTranslation = cart.TargetLanguages.ToList();
}

// The cart's word count and target languages follow from its items.
Cart Refresh(int id)
{
    var cart = carts[id];
    cart.WordCount = items[id].Values.Sum(i => i.WordCount);
    typeof(Cart).GetProperty(nameof(Cart.TargetLanguages)).SetValue(cart, items[id].Values.SelectMany(i => i.TargetLanguages).Distinct().ToList());
    return cart;
}

app.Run();

static long Words(string text) => (text ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length;

static async Task<T> Body<T>(HttpRequest request) => JsonConvert.DeserializeObject<T>(await new StreamReader(request.Body).ReadToEndAsync());

static string OAuthToken(HttpRequest request)
{
    var match = Regex.Match(request.Headers.Authorization.ToString(), "oauth_token=\"([^\"]*)\"");
    return match.Success ? Uri.UnescapeDataString(match.Groups[1].Value) : null;
}
