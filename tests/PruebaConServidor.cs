using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using TalveNor.Client;
using TalveNor.Client.Cliente;
using TalveNor.Servidor;
using Xunit;

namespace TalveNor.Tests
{
    /// <summary>
    /// Renders the client's pages with the services that Program.cs registers, against the server
    /// stand-in started on 127.0.0.1 with a free port and the tests' data file.
    /// </summary>
    public abstract class PruebaConServidor : BunitContext
    {
        private readonly WebApplication servidor;
        private readonly Navegacion navegacion;
        private int conexionesAbiertas;

        protected PruebaConServidor()
        {
            DefaultWaitTimeout = TimeSpan.FromSeconds(10);
            servidor = Servidor.Servidor.Crear(["--urls", "http://127.0.0.1:0", "--DataFile", "datos-de-prueba.json"]);
            // A hub connection is a WebSocket request that stays open until the client stops it.
            servidor.Use(async (contexto, siguiente) =>
            {
                var esConexion = contexto.Request.Headers.Upgrade == "websocket";
                if (esConexion) Interlocked.Increment(ref conexionesAbiertas);
                try { await siguiente(); }
                finally { if (esConexion) Interlocked.Decrement(ref conexionesAbiertas); }
            });
            servidor.StartAsync().GetAwaiter().GetResult();
            var direccion = new Uri(servidor.Urls.First() + "/");
            Services.AddServiciosDelCliente(direccion);
            navegacion = new Navegacion(direccion.ToString());
            Services.AddSingleton<NavigationManager>(navegacion);
            JSInterop.Mode = JSRuntimeMode.Loose;
            OtroCliente = new Config(new HttpClient { BaseAddress = direccion });
            OtroCliente2 = new Config2(new HttpClient { BaseAddress = direccion });
        }

        protected Almacen Almacen => servidor.Services.GetRequiredService<Almacen>();

        /// <summary>Another client of the same server, as a second browser tab would be.</summary>
        protected Config OtroCliente { get; }
        protected Config2 OtroCliente2 { get; }

        protected string Direccion => navegacion.Uri;

        protected IEnumerable<NotificationMessage> Notificaciones => Services.GetRequiredService<NotificationService>().Messages;

        /// <summary>How the next confirm dialogs are answered.</summary>
        protected void Confirmar(bool respuesta) => JSInterop.Setup<bool>("confirm", _ => true).SetResult(respuesta);

        protected Task AvisarCambio() => servidor.Services.GetRequiredService<IHubContext<ServerHub>>().Clients.All.SendAsync("UpdateLockerList");

        /// <summary>Waits until the server holds this many hub connections.</summary>
        protected void EsperarConexiones(int cuantas)
        {
            SpinWait.SpinUntil(() => conexionesAbiertas == cuantas, TimeSpan.FromSeconds(10));
            Assert.Equal(cuantas, conexionesAbiertas);
        }

        /// <summary>The row of a grid that holds the text.</summary>
        protected static IElement Fila(IRenderedComponent<IComponent> pagina, string texto) =>
            pagina.FindAll("tr").First(fila => fila.TextContent.Contains(texto));

        /// <summary>
        /// Finds and clicks in one step, as the page may render again in between; completes when
        /// the click's handler does.
        /// </summary>
        protected static Task Pulsar(IRenderedComponent<IComponent> pagina, Func<IElement> boton) =>
            pagina.InvokeAsync(() => boton().ClickAsync(new()));

        /// <summary>
        /// The pages repaint on "UpdateLockerList" by calling StateHasChanged from the hub's
        /// thread, which the browser's single-threaded runtime allows and bUnit's renderer refuses;
        /// so the page is rendered again until what the handler loaded shows.
        /// </summary>
        protected static void EsperarActualizacion(IRenderedComponent<IComponent> pagina, Action comprobar)
        {
            var limite = DateTime.Now.AddSeconds(10);
            while (true)
            {
                pagina.Render();
                try
                {
                    comprobar();
                    return;
                }
                catch (Exception) when (DateTime.Now < limite)
                {
                    Thread.Sleep(100);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            servidor.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        private class Navegacion : NavigationManager
        {
            public Navegacion(string baseUri) => Initialize(baseUri, baseUri);

            protected override void NavigateToCore(string uri, NavigationOptions options) => Uri = ToAbsoluteUri(uri).ToString();
        }
    }
}
