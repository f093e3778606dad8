// Stand-in for the locker server, which is not in this repository. It serves the client, answers
// the calls of Config and Config2 from an in-memory store (Almacen) loaded at start from the JSON
// file that the setting DataFile names, and after each change that it makes sends
// "UpdateLockerList" to all clients on the hub /serverhub.
using Microsoft.AspNetCore.SignalR;
using TalveNor.Shared;
using TalveNor.Shared.Models;

namespace TalveNor.Servidor
{
    public class ServerHub : Hub
    {
    }

    public static class Servidor
    {
        public static WebApplication Crear(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseStaticWebAssets();
            builder.Services.AddSignalR();
            builder.Services.AddSingleton(Almacen.Cargar(builder.Configuration["DataFile"]!));
            var app = builder.Build();

            var almacen = app.Services.GetRequiredService<Almacen>();
            var hub = app.Services.GetRequiredService<IHubContext<ServerHub>>();
            T Leer<T>(Func<T> lectura)
            {
                lock (almacen) return lectura();
            }
            async Task<IResult> Cambiar(Func<bool> cambio)
            {
                bool hecho;
                lock (almacen) hecho = cambio();
                if (!hecho)
                {
                    return Results.NotFound();
                }
                await hub.Clients.All.SendAsync("UpdateLockerList");
                return Results.Ok();
            }

            app.UseBlazorFrameworkFiles();
            app.UseStaticFiles();
            app.MapHub<ServerHub>("/serverhub");

            app.MapGet("api/locker", () => Leer(() => almacen.Lockers.ToList()));
            app.MapGet("api/locker/{id:int}", (int id) => Leer(() => almacen.Lockers.Find(l => l.Id == id)));
            app.MapGet("api/locker/sinasignar", () => Leer(() => almacen.Series(null)));
            app.MapDelete("api/locker/{id:int}", (int id) => Cambiar(() => almacen.EliminarLocker(id)));

            app.MapGet("api/empresa", () => Leer(() => almacen.Empresas.ToList()));
            app.MapGet("api/empresa/{id:int}", (int id) => Leer(() => almacen.Empresas.Where(e => e.Id == id).Select(e => new EmpresaOld { Nombre = e.Nombre }).FirstOrDefault()));
            app.MapGet("api/empresa/{id:int}/lockers", (int id) => Leer(() => almacen.Series(id)));
            app.MapPost("api/empresa/{id:int}/lockers/{serie}", (int id, string serie) => Cambiar(() => almacen.Asignar(serie, id)));
            app.MapDelete("api/empresa/{id:int}/lockers/{serie}", (int id, string serie) => Cambiar(() => almacen.Desasignar(serie, id)));

            app.MapGet("api/token", () => Leer(() => almacen.Tokens.ToList()));
            app.MapPost("api/token", (Token token) => Cambiar(() => almacen.AgregarToken(token)));
            app.MapDelete("api/token/{id:int}", (int id) => Cambiar(() => almacen.Tokens.RemoveAll(t => t.Id == id) > 0));

            app.MapFallbackToFile("index.html");
            return app;
        }
    }
}
