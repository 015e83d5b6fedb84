// Stand-in for the app's web service: signs users in (WATokenService), "sends" SMS codes by writing them to
// standard output, and relays each report request to the branch, here computed by Reports from data.json.
// Run it as a program (dotnet run -- --urls http://127.0.0.1:5121) or in-process through ApiServer.Build.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.DataProtection;
using Valbeno.ViewModels;

namespace Valbeno.ApiServer;

public static class ApiServer
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args, ServerLog log = null)
    {
        log ??= new ServerLog();
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        // Tokens are signed with keys kept beside the program, so a later run accepts the tokens an earlier one issued.
        builder.Services.AddDataProtection().SetApplicationName("Valbeno.ApiServer")
            .PersistKeysToFileSystem(new DirectoryInfo(Path.Combine(AppContext.BaseDirectory, "keys")));
        builder.Services.ConfigureHttpJsonOptions(o =>
        {
            o.SerializerOptions.PropertyNamingPolicy = null;
            o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
        });
        var app = builder.Build();

        var data = JsonSerializer.Deserialize<ServerData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
        var tokens = app.Services.GetRequiredService<IDataProtectionProvider>().CreateProtector("WATokenService").ToTimeLimitedDataProtector();

        Kullanici User(HttpContext ctx) => (Kullanici)ctx.Items["user"];
        List<Firma> Firmalar(Kullanici user) => data.Firmalar.Where(f => user.Firmalar.Contains(f.FirmaId)).ToList();

        app.MapPost("/WATokenService", async (HttpContext ctx) =>
        {
            var form = await ctx.Request.ReadFormAsync();
            var user = data.Kullanicilar.FirstOrDefault(u => u.KullaniciAdi == form["userName"] && u.Sifre == form["password"]);
            if (form["grant_type"] != "password" || user == null)
                return Results.Json(new Dictionary<string, string> { ["error"] = "invalid_grant", ["error_description"] = "The user name or password is incorrect." }, statusCode: 400);

            const int expiresIn = 3600;
            var token = tokens.Protect(user.KullaniciAdi, TimeSpan.FromSeconds(expiresIn));
            return Results.Json(new Dictionary<string, object>
            {
                ["access_token"] = token,
                ["token_type"] = "bearer",
                ["expires_in"] = expiresIn,
                [".issued"] = DateTime.UtcNow.ToString("R"),
                [".expires"] = DateTime.UtcNow.AddSeconds(expiresIn).ToString("R")
            });
        });

        Kullanici Bearer(string header)
        {
            if (!header.StartsWith("Bearer "))
                return null;
            try
            {
                var userName = tokens.Unprotect(header.Substring(7));
                return data.Kullanicilar.FirstOrDefault(u => u.KullaniciAdi == userName);
            }
            catch (Exception e) when (e is CryptographicException || e is FormatException)
            {
                return null;
            }
        }

        // Every /api call needs an unexpired token this server issued, in this run or an earlier one.
        app.Use(async (ctx, next) =>
        {
            if (ctx.Request.Path.StartsWithSegments("/api"))
            {
                var user = Bearer(ctx.Request.Headers.Authorization.ToString());
                if (user == null)
                {
                    ctx.Response.StatusCode = 401;
                    return;
                }
                ctx.Items["user"] = user;
            }
            await next();
        });

        app.MapGet("/api/SMSVerifyWA", (HttpContext ctx) =>
        {
            var code = RandomNumberGenerator.GetInt32(0, 10000).ToString("0000");
            log.Sms(User(ctx).Telefon, code);
            return new { IsSuccess = true, SmsCode = code, PhoneNumber = User(ctx).Telefon };
        });

        app.MapPost("/api/SendSMSWA", (HttpContext ctx, SendSMSModel model) =>
        {
            log.Sms(User(ctx).Telefon, model.Message);
            return Results.Ok();
        });

        app.MapGet("/api/ReportWA", (HttpContext ctx) =>
            data.Raporlar.Where(r => User(ctx).Raporlar.Contains(r.MobileReportId))
                .Select(r => new AvailableMobileReportModel { Title = r.Title, MobileReportId = r.MobileReportId, PageName = r.PageName }));

        app.MapGet("/api/FirmaWA", (HttpContext ctx) =>
            Firmalar(User(ctx)).Select(f => new FirmaKullaniciYetkiModel
            {
                FirmaId = f.FirmaId,
                FirmaAdi = f.FirmaAdi,
                SubeKullaniciYetkiler = f.Subeler.Select(s => new SubeKullaniciYetkiModel { SubeId = s.SubeId, SubeAdi = s.SubeAdi, HasRole = true }).ToList()
            }));

        app.MapGet("/api/SubeHasilatWA/{firmaId:int}", (HttpContext ctx, int firmaId) =>
        {
            var firmalar = Firmalar(User(ctx));
            // An id that is not one of the user's firms (0 right after login) answers the user's first firm.
            var firma = firmalar.FirstOrDefault(f => f.FirmaId == firmaId) ?? firmalar.FirstOrDefault();
            var model = new FirmaModel { FirmaAdi = firma?.FirmaAdi, Kullanici = User(ctx).KullaniciAdi };
            foreach (var sube in firma?.Subeler ?? new List<Sube>())
            {
                var sonGuncelleme = sube.Online ? DateTime.Now : sube.Adisyonlar.Max(x => x.Acik ? x.AcilisZamani : x.KapanisZamani);
                model.Subeler.Add(new SubeHasilatModel
                {
                    SubeAdi = sube.SubeAdi,
                    SubeId = sube.SubeId,
                    Hasilat = (double)Reports.BugunkuHasilat(sube),
                    SonGuncelleme = sonGuncelleme,
                    Online = sube.Online,
                    LastOnline = sonGuncelleme
                });
            }
            model.ToplamHasilat = model.Subeler.Sum(x => x.Hasilat);
            return model;
        });

        app.MapPost("/api/MobilRequestWA", (HttpContext ctx, CreateRequestWAModel model) =>
        {
            log.Request(model);
            var sube = Firmalar(User(ctx)).SelectMany(f => f.Subeler).FirstOrDefault(s => s.SubeId == model.SubeId);
            if (sube == null || !sube.Online)
                return Results.NotFound();
            return Results.Json(Reports.Run(data, sube, model));
        });

        return app;
    }
}

/// <summary>What the server "sent" and received, written to standard output as it happens.</summary>
public class ServerLog
{
    public ConcurrentQueue<(string Telefon, string Mesaj)> SmsList { get; } = new();
    public ConcurrentQueue<CreateRequestWAModel> Requests { get; } = new();

    public void Sms(string telefon, string mesaj)
    {
        SmsList.Enqueue((telefon, mesaj));
        Console.WriteLine($"SMS {telefon}: {mesaj}");
    }

    public void Request(CreateRequestWAModel model)
    {
        Requests.Enqueue(model);
        Console.WriteLine($"RAPOR {model.MobileReportId} şube {model.SubeId}: {model.Parameters}");
    }
}
