/*
 * These bUnit tests cover the Lockers page, rendered inside CascadingBlazoredModal so that its
 * modal can open over it. They check how the tabs split lockers by company and that changes made
 * by other clients appear. They check that deletion is offered for one locker only and needs
 * confirmation. They check that Info navigates, and that the assign modal both cancels and
 * assigns.
 */
using Blazored.Modal;
using Bunit;
using Radzen.Blazor;
using TalveNor.Client.Pages;
using TalveNor.Shared.Models;
using Xunit;

namespace TalveNor.Tests
{
    public class LockersTests : PruebaConServidor
    {
        private IRenderedComponent<CascadingBlazoredModal> RenderLockers()
        {
            // Waits until C-3 is in the markup, so the locker list has loaded before the test
            // reads it.
            var pagina = Render<CascadingBlazoredModal>(parametros => parametros.AddChildContent<Lockers>());
            pagina.WaitForAssertion(() => Assert.Contains("C-3", pagina.Markup));
            return pagina;
        }

        private static Task Pestaña(IRenderedComponent<CascadingBlazoredModal> pagina, string titulo) =>
            Pulsar(pagina, () => pagina.FindAll("button[role=tab]").First(boton => boton.TextContent == titulo));

        /// <summary>
        /// Takes the serial from the first cell of each body row, in table order.
        /// </summary>
        private static List<string> Series(IRenderedComponent<CascadingBlazoredModal> pagina) =>
            pagina.FindAll("tbody tr").Select(fila => fila.Children[0].TextContent.Trim()).ToList();

        [Fact]
        public async Task RepartePorEmpresaEnLasPestañas()
        {
            var pagina = RenderLockers();
            // The default tab shows all three lockers, with A-1 the one assigned, to Empresa Uno.
            Assert.Equal(["A-1", "B-2", "C-3"], Series(pagina));
            Assert.Contains("Empresa Uno", Fila(pagina, "A-1").TextContent);

            await Pestaña(pagina, "Asignados");
            Assert.Equal(["A-1"], Series(pagina));
            Assert.Contains("Empresa Uno", Fila(pagina, "A-1").TextContent);

            await Pestaña(pagina, "Sin asignar");
            Assert.Equal(["B-2", "C-3"], Series(pagina));
        }

        [Fact]
        public async Task MuestraLosCambiosDeOtroCliente()
        {
            var pagina = RenderLockers();

            // Changes go through separate clients, first assigning C-3 to company 2 and then
            // deleting locker 1. The page must show each change without the test reloading it.
            Assert.True(await OtroCliente.AddLockerAId("C-3", 2));
            EsperarActualizacion(pagina, () => Assert.Contains("Empresa Dos", Fila(pagina, "C-3").TextContent));
            await Pestaña(pagina, "Sin asignar");
            Assert.Equal(["B-2"], Series(pagina));
            await Pestaña(pagina, "Asignados");
            Assert.Equal(["A-1", "C-3"], Series(pagina));

            Assert.True(await OtroCliente2.DeleteLocker(1));
            EsperarActualizacion(pagina, () => Assert.Equal(["C-3"], Series(pagina)));
        }

        [Fact]
        public async Task BorraSoloLockersDesconectadosTrasConfirmar()
        {
            var pagina = RenderLockers();
            // Only one row, B-2's, offers Eliminar.
            Assert.Single(pagina.FindAll("button[title=Eliminar]"));
            Assert.NotNull(Fila(pagina, "B-2").QuerySelector("button[title=Eliminar]"));

            // A refused confirmation must leave all three lockers in the store.
            Confirmar(false);
            await Pulsar(pagina, () => pagina.Find("button[title=Eliminar]"));
            Assert.Equal(3, Almacen.Lockers.Count);

            Confirmar(true);
            await Pulsar(pagina, () => pagina.Find("button[title=Eliminar]"));
            pagina.WaitForAssertion(() => Assert.Equal(["A-1", "C-3"], Series(pagina)));
            Assert.DoesNotContain(Almacen.Lockers, locker => locker.NroSerieLocker == "B-2");
            // The reload after the delete replaces the page's hub connection, and leaving the page stops it.
            EsperarConexiones(1);
            await DisposeComponentsAsync();
            EsperarConexiones(0);
        }

        [Fact]
        public async Task InfoLlevaALosBoxesDelLocker()
        {
            var pagina = RenderLockers();
            await Pulsar(pagina, () => Fila(pagina, "C-3").QuerySelector("button[title=Info]")!);
            Assert.EndsWith("/info/3", Direccion);
        }

        [Fact]
        public async Task AsignaUnaEmpresaDesdeElModal()
        {
            var pagina = RenderLockers();

            // The click's handler waits for the modal to close.
            _ = Pulsar(pagina, () => Fila(pagina, "B-2").QuerySelector("button[title='Asignar empresa']")!);
            // The modal counts as open while its Cancelar button is in the markup, and as closed
            // once that button is gone.
            pagina.WaitForAssertion(() => Assert.Contains("Cancelar", pagina.Markup));
            await Pulsar(pagina, () => pagina.FindAll("button").First(boton => boton.TextContent == "Cancelar"));
            pagina.WaitForAssertion(() => Assert.DoesNotContain("Cancelar", pagina.Markup));
            // Cancelling sends nothing, so B-2 stays free.
            Assert.Null(Almacen.Lockers[1].Empresa);

            _ = Pulsar(pagina, () => Fila(pagina, "C-3").QuerySelector("button[title='Asignar empresa']")!);
            // The company dropdown's Data fills only after the modal's companies load, so the test
            // waits for it before picking Empresa Dos by name.
            var empresas = pagina.WaitForComponent<RadzenDropDown<Empresa>>();
            pagina.WaitForAssertion(() => Assert.NotNull(empresas.Instance.Data));
            var empresaDos = empresas.Instance.Data.Cast<Empresa>().Single(empresa => empresa.Nombre == "Empresa Dos");
            await pagina.InvokeAsync(() => empresas.Instance.ValueChanged.InvokeAsync(empresaDos));
            await Pulsar(pagina, () => pagina.FindAll("button").First(boton => boton.TextContent == "Asignar"));

            pagina.WaitForAssertion(() => Assert.DoesNotContain("Cancelar", pagina.Markup));
            // C-3, the third locker, now belongs to company 2, and the Asignados tab shows it with
            // that company's name.
            Assert.Equal(2, Almacen.Lockers[2].Empresa);
            await Pestaña(pagina, "Asignados");
            pagina.WaitForAssertion(() => Assert.Contains("Empresa Dos", Fila(pagina, "C-3").TextContent));
        }
    }
}
