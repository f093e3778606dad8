/*
 * Tests the Info page for locker 1. It should list two boxes, one locked and one unlocked, and
 * re-render when the server announces a change. It keeps one hub connection while open and drops
 * it once the page is disposed.
 */
using Bunit;
using Feather.Blazor.Icons;
using TalveNor.Client.Pages;
using Xunit;

namespace TalveNor.Tests
{
    public class InfoTests : PruebaConServidor
    {
        [Fact]
        public async Task MuestraLosBoxesYLosRecargaConElServidor()
        {
            var pagina = Render<Info>(parametros => parametros.Add(info => info.idLocker, 1));
            pagina.WaitForAssertion(() => Assert.Equal(2, pagina.FindAll("tbody tr").Count));
            Assert.Equal(["1", "Chico"], Fila(pagina, "Chico").Children.Take(2).Select(celda => celda.TextContent.Trim()));
            Assert.Single(pagina.FindComponents<FeatherLock>());
            Assert.Single(pagina.FindComponents<FeatherUnlock>());
            Assert.Single(pagina.FindComponents<FeatherBriefcase>());

            // A box's door closes on the server, which tells the clients.
            lock (Almacen)
            {
                Almacen.Lockers[0].Boxes[1].Puerta = true;
            }
            await AvisarCambio();
            EsperarActualizacion(pagina, () => Assert.Equal(2, pagina.FindComponents<FeatherLock>().Count));
            // Exactly one connection remains after the update, and disposing the components must
            // bring the count to zero.
            EsperarConexiones(1);

            await Pulsar(pagina, () => pagina.Find("button[title=Volver]"));
            Assert.EndsWith("/locker", Direccion);
            await DisposeComponentsAsync();
            EsperarConexiones(0);
        }
    }
}
