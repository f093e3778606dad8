/*
 * These bUnit tests cover the company pages. The list of companies leads to each company's page,
 * and that page assigns a chosen free locker and unassigns one after confirmation. The main menu
 * links to the three sections. The data they expect has Empresa Uno (id 1) owning A-1, Empresa Dos
 * as id 2, and B-2 and C-3 free.
 */
using AngleSharp.Dom;
using Bunit;
using Radzen;
using Radzen.Blazor;
using TalveNor.Client.Pages;
using Xunit;

namespace TalveNor.Tests
{
    public class EmpresasTests : PruebaConServidor
    {
        private IRenderedComponent<GestionLockerAEmpresa> RenderGestion()
        {
            var pagina = Render<GestionLockerAEmpresa>(parametros => parametros.Add(gestion => gestion.id, 1));
            pagina.WaitForAssertion(() => Assert.Contains("Gestionar lockers de Empresa Uno", pagina.Markup));
            return pagina;
        }

        [Fact]
        public async Task CadaEmpresaLlevaASusLockers()
        {
            var pagina = Render<Empresas>();
            pagina.WaitForAssertion(() => Assert.Contains("Empresa Uno", pagina.Markup));

            await Pulsar(pagina, () => Fila(pagina, "Empresa Dos").QuerySelector("button")!);
            Assert.EndsWith("/GestionLockerAEmpresa/2", Direccion);
        }

        [Fact]
        public async Task AsignaElLockerElegidoYSinElegidoNoEnviaNada()
        {
            var pagina = RenderGestion();
            IElement Asignar() => pagina.FindAll("button").First(boton => boton.TextContent == "Asignar");

            // Clicking Asignar with nothing chosen must raise no notification and leave both other
            // lockers free.
            await Pulsar(pagina, Asignar);
            Assert.Empty(Notificaciones);
            Assert.Equal([null, null], Almacen.Lockers.Skip(1).Select(locker => locker.Empresa));

            var libres = pagina.FindComponent<RadzenDropDown<string>>();
            Assert.Equal(["B-2", "C-3"], libres.Instance.Data.Cast<string>());
            // Sets the dropdown's value the way a user pick would, through its ValueChanged
            // callback, run on the renderer's dispatcher.
            await pagina.InvokeAsync(() => libres.Instance.ValueChanged.InvokeAsync("C-3"));
            await Pulsar(pagina, Asignar);

            Assert.Equal(1, Almacen.Lockers[2].Empresa);
            Assert.Equal(NotificationSeverity.Success, Assert.Single(Notificaciones).Severity);
            // Once the page reloads its list, C-3's row gains the unassign button.
            pagina.WaitForAssertion(() => Assert.NotNull(Fila(pagina, "C-3").QuerySelector("button[title='Desasignar locker']")));
        }

        [Fact]
        public async Task DesasignaTrasConfirmarYVuelveAEmpresas()
        {
            var pagina = RenderGestion();

            Confirmar(true);
            await Pulsar(pagina, () => Fila(pagina, "A-1").QuerySelector("button[title='Desasignar locker']")!);
            // With A-1 released, company 1 has no lockers left, and A-1 joins B-2 and C-3 among
            // the free ones offered.
            Assert.Null(Almacen.Lockers[0].Empresa);
            pagina.WaitForAssertion(() => Assert.Contains("No hay lockers asignados", pagina.Markup));
            Assert.Equal(["A-1", "B-2", "C-3"], pagina.FindComponent<RadzenDropDown<string>>().Instance.Data.Cast<string>());

            await Pulsar(pagina, () => pagina.Find("button[title=Volver]"));
            Assert.EndsWith("/empresas", Direccion);
        }

        [Fact]
        public void ElMenuLlevaALasPaginas()
        {
            var menu = Render<MainLayout>();
            Assert.Equal(["locker", "token", "empresas"], menu.FindAll("nav a").Select(enlace => enlace.GetAttribute("href")));
        }
    }
}
