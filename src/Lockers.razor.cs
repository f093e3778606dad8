/*
 * Serves the /locker page, which loads every locker through config2 and splits them into those
 * with a company (Empresa has a value) and those without. It shows the three lists in Radzen tabs,
 * each holding a data grid, by building the render tree by hand. BuildRenderTree creates the tabs,
 * RenderTab wraps each grid in its own region, and RenderColumns picks the columns from the
 * settings passed for each tab. OnInitializedAsync loads the data and opens a SignalR connection
 * whose "UpdateLockerList" message reloads the lists and re-renders the page. Deleting or
 * assigning a locker ends by calling OnInitializedAsync again, which reloads the data and
 * reconnects.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using CurrieTechnologies.Razor.SweetAlert2;
using TalveNor.Client.Cliente;
using TalveNor.Shared.Models;
using Feather.Blazor.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Radzen;
using Radzen.Blazor;

namespace TalveNor.Client.Pages
{
    /// <summary>
    /// Implementing IAsyncDisposable lets Blazor call DisposeAsync when the page is removed, which
    /// closes the hub connection.
    /// </summary>
    [Route("/locker")]
    public class Lockers : ComponentBase, IAsyncDisposable
    {

        //  -*-*-*-*-*-*-*-* INYECTION *-*-*-*-*-*-*-*

        [Inject] private SweetAlertService Swal { get; set; } = null!;
        [Inject] private NotificationService NotificationService { get; set; } = null!;
        [Inject] private Config2 config2 { get; set; } = null!;
        [Inject] private Config config { get; set; } = null!;
        [Inject] NavigationManager NavigationManager { get; set; } = null!;

        //  -*-*-*-*-*-*-*-* MODAL *-*-*-*-*-*-*-*

        [CascadingParameter] 
        public IModalService? Modal { get; set; }

        //  -*-*-*-*-*-*-*-* VARIABLES ATRIBUTOS *-*-*-*-*-*-*-*

        private List<Locker>? listaDeLockers;
        /// <summary>
        /// Both derived lists are rebuilt from listaDeLockers at the same time on every load, so
        /// together they always hold exactly the lockers of the full list.
        /// </summary>
        private List<Locker>? listaDeAsignados;
        private List<Locker>? listaDeSinAsignar;
        private List<Empresa>? listaDeEmpresas;
        /// <summary>
        /// Replaced on each run of OnInitializedAsync, after the previous connection has been
        /// disposed.
        /// </summary>
        private HubConnection? hubConnection;

        //  -*-*-*-*-*-*-*-* VISTA *-*-*-*-*-*-*-*
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed constants per position so Blazor's diff can match frames
            // between renders.
            builder.AddMarkupContent(0, "<h1>Lockers</h1>\r\n<br>\r\n\r\n\r\n");
            builder.OpenComponent<RadzenTabs>(1);
            builder.AddAttribute(2, "TabPosition", TabPosition.Top);
            builder.AddAttribute(3, "Tabs", (RenderFragment)(tabs =>
            {
                RenderTab(tabs, 4, "Todos", () => listaDeLockers, "No hay lockers.", "NroSerieLocker", "EmpresaNavigation", true);
                // The assign column is left out here because every locker in this list already has
                // a company.
                RenderTab(tabs, 5, "Asignados", () => listaDeAsignados, "No hay lockers asignados aún.", "NroSerieLocker", "Empresa", false);
                // A null company property hides the company column, since no locker in this list
                // has one.
                RenderTab(tabs, 6, "Sin asignar", () => listaDeSinAsignar, "Todos los lockers ya fueron asignados.", "NroSerieLocker", null, true);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Takes the list as a delegate rather than a value, so each render reads the current field
        /// after a reload replaces it.
        /// </summary>
        private void RenderTab(RenderTreeBuilder builder, int sequence, string titulo, Func<List<Locker>?> lista, string textoVacio, string propiedadSerie, string? propiedadEmpresa, bool conAsignar)
        {
            // The region gives each tab its own sequence-number scope, so the three calls can
            // reuse the same numbers 0 to 2 inside without clashing in the diff.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenTabsItem>(0);
            builder.AddAttribute(1, "Text", titulo);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                // The list is null until the first load finishes, so the tab renders empty then
                // instead of a grid with no data. The list is read when the content renders: the
                // tabs render a tab's content from the fragment they were given before.
                if (lista() != null)
                {
                    content.OpenElement(3, "div");
                    content.AddAttribute(4, "class", "tablacontent");
                    content.AddAttribute(5, "style", "position:relative;");
                    content.OpenComponent<RadzenDataGrid<Locker>>(6);
                    content.AddAttribute(7, "AllowColumnResize", true);
                    content.AddAttribute(8, "AllowAlternatingRows", true);
                    content.AddAttribute(9, "FilterMode", FilterMode.Advanced);
                    content.AddAttribute(10, "AllowSorting", false);
                    content.AddAttribute(11, "PageSize", 8);
                    content.AddAttribute(12, "AllowPaging", true);
                    content.AddAttribute(13, "ShowPagingSummary", true);
                    content.AddAttribute(14, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                    content.AddAttribute(15, "EmptyText", textoVacio);
                    content.AddAttribute(16, "Data", lista());
                    content.AddAttribute(17, "LogicalFilterOperator", LogicalFilterOperator.Or);
                    content.AddAttribute(18, "PagerHorizontalAlign", HorizontalAlign.Center);
                    // The tab's column settings are captured here and applied each time the grid
                    // renders its columns.
                    content.AddAttribute(19, "Columns", (RenderFragment)(columns => RenderColumns(columns, propiedadSerie, propiedadEmpresa, conAsignar)));
                    content.CloseComponent();
                    content.CloseElement();
                }
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Conditional columns keep their fixed sequence numbers even when they are skipped, so the
        /// numbering of the other columns stays stable between tabs and renders.
        /// </summary>
        private void RenderColumns(RenderTreeBuilder builder, string propiedadSerie, string? propiedadEmpresa, bool conAsignar)
        {
            builder.OpenComponent<RadzenDataGridColumn<Locker>>(0);
            builder.AddAttribute(1, "Property", propiedadSerie);
            builder.AddAttribute(2, "Title", "N° Serie");
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<Locker>>(3);
            builder.AddAttribute(4, "Property", "Status");
            builder.AddAttribute(5, "Title", "Estado");
            builder.CloseComponent();

            if (propiedadEmpresa != null)
            {
                builder.OpenComponent<RadzenDataGridColumn<Locker>>(6);
                builder.AddAttribute(7, "Property", propiedadEmpresa);
                builder.AddAttribute(8, "Title", "Empresa");
                // The cell reads the name from EmpresaNavigation only when Empresa has a value, so
                // the navigation object must be loaded for every locker that has a company.
                builder.AddAttribute(9, "Template", (RenderFragment<Locker>)(data => cell =>
                {
                    if (data.Empresa.HasValue)
                    {
                        cell.OpenElement(10, "a");
                        cell.AddContent(11, data.EmpresaNavigation.Nombre);
                        cell.CloseElement();
                    }
                    else
                    {
                        cell.AddMarkupContent(12, "<a>Sin empresa asignada</a>");
                    }
                }));
                builder.CloseComponent();
            }

            // An action column with no bound property shows the delete button only for lockers
            // whose Status is exactly "disconnected" (case-sensitive), and the info button for
            // every row.
            builder.OpenComponent<RadzenDataGridColumn<Locker>>(13);
            builder.AddAttribute(14, "Template", (RenderFragment<Locker>)(data => cell =>
            {
                if (data.Status == "disconnected")
                {
                    cell.OpenElement(15, "button");
                    cell.AddAttribute(16, "class", "btn");
                    cell.AddAttribute(17, "title", "Eliminar");
                    // Creating the callback with this as receiver makes Blazor re-render this
                    // component after the handler completes.
                    cell.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => alertaDelete(data)));
                    cell.OpenComponent<FeatherTrash2>(19);
                    cell.AddAttribute(20, "Color", "red");
                    cell.CloseComponent();
                    cell.CloseElement();
                }
                cell.OpenElement(21, "button");
                cell.AddAttribute(22, "class", "btn");
                cell.AddAttribute(23, "title", "Info");
                cell.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => gotoinfo(data.Id)));
                cell.OpenComponent<FeatherInfo>(25);
                cell.AddAttribute(26, "Color", "blue");
                cell.CloseComponent();
                cell.CloseElement();
            }));
            builder.CloseComponent();

            if (conAsignar)
            {
                builder.OpenComponent<RadzenDataGridColumn<Locker>>(27);
                builder.AddAttribute(28, "Template", (RenderFragment<Locker>)(data => cell =>
                {
                    if (!data.Empresa.HasValue)
                    {
                        cell.OpenElement(29, "button");
                        cell.AddAttribute(30, "class", "btn");
                        cell.AddAttribute(31, "title", "Asignar empresa");
                        cell.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => assign(data.Id)));
                        cell.OpenComponent<FeatherLink>(33);
                        cell.AddAttribute(34, "Color", "Black");
                        cell.CloseComponent();
                        cell.CloseElement();
                    }
                }));
                builder.CloseComponent();
            }
        }

        //  -*-*-*-*-*-*-*-* AL CARGAR LA PAG *-*-*-*-*-*-*-*
        protected override async Task OnInitializedAsync()
        {
            // Example: lockers with Empresa 3, null and 7 give two assigned lockers and one
            // unassigned.
            listaDeLockers = await config2.GetListaDeLockers();
            listaDeAsignados = listaDeLockers.Where(locker => locker.Empresa.HasValue).ToList();
            listaDeSinAsignar = listaDeLockers.Where(locker => !locker.Empresa.HasValue).ToList(); 
            listaDeEmpresas = await config2.GetListaDeEmpresas();

            // -*-*-*-*-*-*-*-* UPDATE LIST *-*-*-*-*-*-*-*
            // The reloads after delete and assign run this method again, so the previous
            // connection is stopped before the new one starts.
            await DisposeAsync();
            hubConnection = new HubConnectionBuilder()
                .WithUrl(NavigationManager.ToAbsoluteUri("/serverhub"))
                .Build();

            // On this server message, the full list is fetched again and split into the assigned
            // and unassigned lists, as above.
            hubConnection.On("UpdateLockerList", async () =>
            {
                // Actualiza la lista en el cliente, volvemos a traer todos los datos.
                listaDeLockers = await config2.GetListaDeLockers();
                listaDeAsignados = listaDeLockers.Where(locker => locker.Empresa.HasValue).ToList();
                listaDeSinAsignar = listaDeLockers.Where(locker => !locker.Empresa.HasValue).ToList();
                StateHasChanged(); // Vuelve a renderizar
            });
            // If the hub cannot be reached, the exception propagates out of initialization, and
            // out of the delete and assign reloads that call this method.
            await hubConnection.StartAsync();
        }

        public async ValueTask DisposeAsync()
        {
            if (hubConnection != null)
            {
                await hubConnection.DisposeAsync();
            }
        }

        //  -*-*-*-*-*-*-*-* NOTIFICACIONES *-*-*-*-*-*-*-*
        void ShowNotification(NotificationMessage message)
        {
            // Shows a Radzen toast through the injected NotificationService.
            NotificationService.Notify(message);
        }

        //  -*-*-*-*-*-*-*-* NAVEGACION *-*-*-*-*-*-*-*
        void gotoinfo(int idLocker) 
        {
            // The info page takes the locker id as a route segment.
            NavigationManager.NavigateTo($"/info/{idLocker}");          
        }

        //  -*-*-*-*-*-*-*-* ALERTA DELETE *-*-*-*-*-*-*-*
        public async Task alertaDelete(Locker locker)
        {
            var response = await Swal.FireAsync(
                new SweetAlertOptions
                {
                Title = "¿Está seguro?",
                Text = "Eliminará el locker " + locker.NroSerieLocker,
                Icon = SweetAlertIcon.Warning,
                ShowCancelButton = true,
                ConfirmButtonText = "Eliminar",
                CancelButtonText = "Cancelar"
                });

                // The locker is deleted only when the dialog result carries a non-empty Value,
                // which the confirm button gives, so cancelling or closing the dialog deletes
                // nothing.
                if (!string.IsNullOrEmpty(response.Value))
                {
                    await deleteLoker(locker);
                }
        }

        //  -*-*-*-*-*-*-*-* DELETE *-*-*-*-*-*-*-*
        public async Task deleteLoker(Locker locker)
        {
            // DeleteLocker reports success as a bool; success shows a 1.5-second toast, while
            // failure shows a 4-second toast so the error stays readable longer.
            if (await config2.DeleteLocker(locker.Id))
            {
                ShowNotification(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Éxito", Detail = "El locker fue borrado con éxito.", Duration = 1500 });
            }
            else
            {
                ShowNotification(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "No se pudo borrar el locker.", Duration = 4000 });
            }

            // The page reloads whatever the outcome, so it reflects the server's state, and this
            // also recreates the hub connection.
            await OnInitializedAsync();
            // Requests a render once the reload has finished, since the event callback's own
            // render may run before that.
            StateHasChanged();
        }

        //  -*-*-*-*-*-*-*-* ASIGNAR EMP *-*-*-*-*-*-*-*
        public async Task assign(int idLocker) 
        {
            ModalParameters parameters = new ModalParameters();
            // The key "idLocker" must match a parameter name on the Assign component for the value
            // to reach it.
            parameters.Add("idLocker", idLocker);

            var options = new ModalOptions() 
            {
                Size = ModalSize.Large,
                HideHeader = true,
            };

            // The title is empty because the options hide the header, and awaiting Result waits
            // until the modal closes.
            var modal = Modal.Show<Assign>("", parameters, options);
            var result = await modal.Result;    
            
            // Both branches reload the lists, so a cancel also shows fresh data, and the cancelled
            // branch only adds a console log.
            if (result.Cancelled)
            {
                Console.WriteLine("Modal was cancelled");
                await OnInitializedAsync();
            }
            else 
            {
                await OnInitializedAsync();
            }
        }
    }
}
