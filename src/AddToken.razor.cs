using TalveNor.Client.Cliente;
using TalveNor.Shared.Models;
using Microsoft.AspNetCore.Components;
using Radzen;

namespace TalveNor.Client.Pages
{
	/// <summary>
	/// The form that creates a token for a box of a locker, by dates or by count.
	/// </summary>
	public partial class AddToken
	{
		[Inject]
		private Config config { get; set; }

		[Inject]
		private Config2 config2 { get; set; }

		[Inject]
		private NavigationManager NavigationManager { get; set; }

		[Inject]
		private NotificationService NotificationService { get; set; }

		private readonly string[] modos = { "Por fecha", "Por cantidad" };

		private readonly Token token = new() { Modo = "Por fecha" };

		private List<Locker> listaDeLockers;

		private List<Box> listaDeBoxes;

		protected override async Task OnInitializedAsync()
		{
			listaDeLockers = await config2.GetListaDeLockers();
		}

		/// <summary>
		/// The boxes are those of the chosen locker, so the chosen box is cleared with each new locker.
		/// </summary>
		private async Task cargarBoxes()
		{
			token.IdBox = 0;
			listaDeBoxes = (await config2.GetLockerById(token.IdLocker))?.Boxes;
		}

		public async Task agregar()
		{
			// Only the fields of the chosen mode are sent.
			if (token.Modo == "Por fecha")
			{
				token.Contador = null;
			}
			else
			{
				token.FechaInicio = null;
				token.FechaFin = null;
			}
			if (await config.AddToken(token))
			{
				NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Éxito", Detail = "El token fue creado con éxito.", Duration = 1500 });
				NavigationManager.NavigateTo("/token");
			}
			else
			{
				NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "No se pudo crear el token.", Duration = 4000 });
			}
		}
	}
}
