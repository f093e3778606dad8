/*
 * Exercises the token list and the token form against the live server the base class starts,
 * checking both the rendered markup and the server's Almacen. The tests expect the data file to
 * hold two tokens, "111111" and "222222", and a locker 3 whose box 31 can be chosen. Dropdown
 * choices are made by invoking their ValueChanged callbacks inside the renderer's dispatcher.
 */
using Bunit;
using Radzen;
using Radzen.Blazor;
using TalveNor.Client.Pages;
using Xunit;

namespace TalveNor.Tests
{
    public class TokenTests : PruebaConServidor
    {
        [Fact]
        public void ListaLosTokensConSuCantidadONPorFecha()
        {
            var pagina = Render<TokenPage>();

            pagina.WaitForAssertion(() => Assert.Contains("111111", pagina.Markup));
            // Children are the row's cells, trimmed; cells 4 to 6 are compared as one tuple so a
            // failure shows all three values.
            var porFecha = Fila(pagina, "111111").Children.Select(celda => celda.TextContent.Trim()).ToList();
            var porCantidad = Fila(pagina, "222222").Children.Select(celda => celda.TextContent.Trim()).ToList();
            Assert.Equal("A-1", porFecha[0]);
            Assert.Equal(("Por fecha", "1", "N"), (porFecha[4], porFecha[5], porFecha[6]));
            Assert.Equal(("Por cantidad", "2", "5"), (porCantidad[4], porCantidad[5], porCantidad[6]));
        }

        [Fact]
        public async Task BorraUnTokenSoloTrasConfirmar()
        {
            var pagina = Render<TokenPage>();
            pagina.WaitForAssertion(() => Assert.Contains("111111", pagina.Markup));

            // When confirm answers false, the click must not delete anything, so the server still
            // holds both tokens.
            Confirmar(false);
            await Pulsar(pagina, () => Fila(pagina, "111111").QuerySelector("button[title=Eliminar]")!);
            Assert.Equal(2, Almacen.Tokens.Count);

            // With confirm answering true, the same click deletes the token; WaitForAssertion
            // gives the asynchronous delete time to show.
            Confirmar(true);
            await Pulsar(pagina, () => Fila(pagina, "111111").QuerySelector("button[title=Eliminar]")!);
            pagina.WaitForAssertion(() => Assert.DoesNotContain("111111", pagina.Markup));
            Assert.Equal("222222", Assert.Single(Almacen.Tokens).Token1);
            // Single also proves that the cancelled click raised no notification.
            Assert.Equal(NotificationSeverity.Success, Assert.Single(Notificaciones).Severity);
        }

        [Fact]
        public async Task AgregaUnTokenAUnBoxDelLocker()
        {
            var pagina = Render<AddToken>();
            // Index 0 is the locker dropdown; index 1, the box dropdown, gets its Data only after
            // a locker is chosen.
            var locker = pagina.FindComponents<RadzenDropDown<int>>()[0];
            pagina.WaitForAssertion(() => Assert.NotNull(locker.Instance.Data));
            await pagina.InvokeAsync(() => pagina.Find("input.rz-textbox").Change("333333"));
            await pagina.InvokeAsync(() => locker.Instance.ValueChanged.InvokeAsync(3));
            pagina.WaitForAssertion(() => Assert.NotNull(pagina.FindComponents<RadzenDropDown<int>>()[1].Instance.Data));

            // With no box chosen the server refuses the token.
            await Pulsar(pagina, () => pagina.Find("button.btn-primary"));
            pagina.WaitForAssertion(() => Assert.Equal(NotificationSeverity.Error, Assert.Single(Notificaciones).Severity));
            // The refused save leaves the store at its two tokens.
            Assert.Equal(2, Almacen.Tokens.Count);

            await pagina.InvokeAsync(() => pagina.FindComponents<RadzenDropDown<int>>()[1].Instance.ValueChanged.InvokeAsync(31));
            await pagina.InvokeAsync(() => pagina.FindComponent<RadzenDropDown<string>>().Instance.ValueChanged.InvokeAsync("Por cantidad"));
            await pagina.InvokeAsync(() => pagina.FindComponent<RadzenNumeric<int?>>().Instance.ValueChanged.InvokeAsync(4));
            await Pulsar(pagina, () => pagina.Find("button.btn-primary"));

            // A successful save navigates to /token, which the test's NavigationManager records in
            // Direccion.
            pagina.WaitForAssertion(() => Assert.EndsWith("/token", Direccion));
            var token = Almacen.Tokens.Last();
            Assert.Equal(("333333", "Por cantidad", 4, 31, "C-3"), (token.Token1, token.Modo, token.Contador, token.IdBox, token.IdLockerNavigation!.NroSerieLocker));
            // A fresh list render shows the new token, read back from the server.
            var lista = Render<TokenPage>();
            lista.WaitForAssertion(() => Assert.Contains("333333", lista.Markup));
        }
    }
}
