/*
 * Starts the WebAssembly client. It mounts App on the #app element, registers through
 * AddServiciosDelCliente the HTTP client and services that the pages inject, and then runs the
 * host.
 */
using Blazored.Modal;
using CurrieTechnologies.Razor.SweetAlert2;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Radzen;
using TalveNor.Client;
using TalveNor.Client.Cliente;
using TalveNor.Client.Pages;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.Services.AddServiciosDelCliente(new Uri(builder.HostEnvironment.BaseAddress));
await builder.Build().RunAsync();

namespace TalveNor.Client
{
    public static class Servicios
    {
        /// <summary>
        /// The services that the pages inject, with the HttpClient pointed at the server that
        /// serves the client.
        /// </summary>
        public static IServiceCollection AddServiciosDelCliente(this IServiceCollection services, Uri servidor)
        {
            // One HttpClient per scope, so Config and Config2, both scoped, get the same instance.
            // Its base address lets their relative paths, such as api/token, resolve against the
            // site that served the client.
            services.AddScoped(_ => new HttpClient { BaseAddress = servidor });
            services.AddScoped<Config>();
            services.AddScoped<Config2>();
            services.AddScoped<SweetAlertService>();
            services.AddRadzenComponents();
            services.AddBlazoredModal();
            return services;
        }
    }
}
