/*
 * Blazor page code that loads the locker token list from the injected Config service and asks for
 * confirmation in a SweetAlert dialog before deleting a token. It reports the outcome with a
 * Radzen notification. After each delete attempt, whether it succeeds or fails, it reloads the
 * list by calling OnInitializedAsync again and forces a re-render.
 */
using CurrieTechnologies.Razor.SweetAlert2;
using TalveNor.Client.Cliente;
using TalveNor.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;

namespace TalveNor.Client.Pages
{
	public partial class TokenPage
	{

		[Inject]
		private Config config { get; set; }
		[Inject]
		private NavigationManager NavigationManager { get; set; }

		[Inject]
		private SweetAlertService Swal { get; set; }

		[Inject]
		private Radzen.NotificationService NotificationService { get; set; }

		[Inject]
		private Config2 config2 { get; set; }

		/// <summary>
		/// Stays null until the fetch in OnInitializedAsync completes.
		/// </summary>
		private List<TalveNor.Shared.Models.Token> listaDeLockersToken;




		protected override async Task OnInitializedAsync()

		{

			listaDeLockersToken = await config.GetListaDeLockersToken();
		}



		public async Task alertaDelete(TalveNor.Shared.Models.Token token)
		{
			var result = await Swal.FireAsync(new SweetAlertOptions
			{
				Title = "¿Está seguro?",
				Text = $"Eliminará el token {token.Token1} del box {token.IdBox}",
				Icon = SweetAlertIcon.Warning,
				ShowCancelButton = true,
				ConfirmButtonText = "Eliminar",
				CancelButtonText = "Cancelar",
			});
			// Deletion goes ahead only when the dialog result's Value is non-empty, which is how
			// confirmation is detected here.
			if (!String.IsNullOrEmpty(result.Value))
			{
				await deleteToken(token);

			}



		}

		public async Task deleteToken(TalveNor.Shared.Models.Token token)
		{
			// Error notices stay on screen for 4000 ms, success notices for 1500 ms.
			if (await config.DeleteToken(token))
			{
				ShowNotification(new NotificationMessage
				{
					Severity = NotificationSeverity.Success,
					Summary = "Éxito",
					Detail = "El token fue borrado con éxito.",
					Duration = 1500
				});
			}
			else
			{
				ShowNotification(new NotificationMessage
				{
					Severity = NotificationSeverity.Error,
					Summary = "Error",
					Detail = "No se pudo borrar el token.",
					Duration = 4000
				});

			}

			// Re-runs the initial load so the list matches the server even after a failed delete;
			// StateHasChanged then redraws the page.
			await OnInitializedAsync();
			StateHasChanged();

		}
		void ShowNotification(NotificationMessage message)
		{
			NotificationService.Notify(message);
		}

	}
}
