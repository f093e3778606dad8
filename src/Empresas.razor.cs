using TalveNor.Client.Cliente;
using TalveNor.Shared.Models;
using Microsoft.AspNetCore.Components;

namespace TalveNor.Client.Pages
{
	/// <summary>
	/// The companies, each leading to the page that manages its lockers.
	/// </summary>
	public partial class Empresas
	{
		[Inject]
		private Config2 config2 { get; set; }

		[Inject]
		private NavigationManager NavigationManager { get; set; }

		private List<Empresa> listaDeEmpresas;

		protected override async Task OnInitializedAsync()
		{
			listaDeEmpresas = await config2.GetListaDeEmpresas();
		}

		void gestionar(int idEmpresa)
		{
			NavigationManager.NavigateTo($"/GestionLockerAEmpresa/{idEmpresa}");
		}
	}
}
