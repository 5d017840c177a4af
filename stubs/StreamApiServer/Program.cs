// Stand-in for the translation-ordering web service that StreamApiTestClient calls, which can't be had here.
// In memory: a plain OAuth 1.0 provider (request token, grant page, access token) and the /api/uhti routes,
// answering from what was sent, with the client's own models.
// Start: dotnet run --project stubs/StreamApiServer --urls http://localhost:5080
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using StreamApiTestClient.Models;

var app = WebApplication.CreateBuilder(args).Build();
var gate = new SemaphoreSlim(1);
var requestTokens = new Dictionary<string, string>(); // request token -> the user who granted it, null until then
var accessTokens = new Dictionary<string, string>(); // access token -> user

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

app.Run();

static string OAuthToken(HttpRequest request)
{
    var match = Regex.Match(request.Headers.Authorization.ToString(), "oauth_token=\"([^\"]*)\"");
    return match.Success ? Uri.UnescapeDataString(match.Groups[1].Value) : null;
}
