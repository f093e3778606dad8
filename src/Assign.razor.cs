using Blazored.Modal;
using TalveNor.Client.Cliente;
using TalveNor.Shared.Models;
using Microsoft.AspNetCore.Components;
using Radzen;

namespace TalveNor.Client.Pages
{
	/// <summary>
	/// The content of the modal that Lockers opens to assign a company to a free locker.
	/// </summary>
	public partial class Assign
	{
		[Parameter]
		public int idLocker { get; set; }

		[CascadingParameter]
		private BlazoredModalInstance ModalInstance { get; set; }

		[Inject]
		private Config config { get; set; }

		[Inject]
		private Config2 config2 { get; set; }

		[Inject]
		private NotificationService NotificationService { get; set; }

		private List<Empresa> listaDeEmpresas;

		private Empresa empresaElegida;

		protected override async Task OnInitializedAsync()
		{
			listaDeEmpresas = await config2.GetListaDeEmpresas();
		}

		public async Task asignar()
		{
			// With no company chosen, no request is sent and the modal stays open.
			if (empresaElegida == null)
			{
				return;
			}
			var locker = await config2.GetLockerById(idLocker);
			if (locker != null && await config.AddLockerAId(locker.NroSerieLocker, empresaElegida.Id))
			{
				NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Éxito", Detail = "El locker fue asignado a " + empresaElegida.Nombre + ".", Duration = 4000 });
			}
			else
			{
				NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "No se pudo asignar el locker.", Duration = 4000 });
			}
			await ModalInstance.CloseAsync();
		}

		public async Task cancelar()
		{
			await ModalInstance.CancelAsync();
		}
	}
}
