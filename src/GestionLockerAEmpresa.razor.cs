/*
 * Shows a company's assigned lockers and lets the user unassign them or assign a free one, using
 * the numeric id taken from the route. OnInitializedAsync loads the company, its locker serials
 * and the unassigned serials through Config. BuildRenderTree shows a placeholder until the company
 * is loaded. After that it renders a grid with a trash button per row, a dropdown of free lockers
 * and an assign button. Each assign or unassign sends one Config call and shows a Radzen
 * notification for success or failure. It then re-runs OnInitializedAsync, so both lists are
 * reloaded from the server rather than edited locally.
 */
using CurrieTechnologies.Razor.SweetAlert2;
using TalveNor.Client.Cliente;
using TalveNor.Shared;
using TalveNor.Shared.Models;
using Feather.Blazor.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;

namespace TalveNor.Client.Pages
{
    /// <summary>
    /// The int constraint means only numeric ids match this page; the value binds to the id
    /// parameter below and keys every Config call.
    /// </summary>
    [Route("/GestionLockerAEmpresa/{id:int}")]
    public class GestionLockerAEmpresa : ComponentBase
    {
        [Parameter]
        public int id { get; set; }

        [Inject]
        private Config config { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private SweetAlertService Swal { get; set; }

        [Inject]
        private NotificationService NotificationService { get; set; }

        [Inject]
        private Config2 config2 { get; set; }

        /// <summary>
        /// Null until the first load finishes; the render method uses it as the signal that data is
        /// ready.
        /// </summary>
        private EmpresaOld empresa;
        private List<string> listaLockersEmpresa;
        /// <summary>
        /// Serials offered by the dropdown; refetched after every change, so an assigned locker
        /// drops out of it.
        /// </summary>
        private List<string> listaLockersLibres;

        /// <summary>
        /// Serial picked in the dropdown; null means nothing is selected, and asignarLocker refuses
        /// to act on it.
        /// </summary>
        private string lockerParaAgregar;

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diffing can match elements between
        /// renders; reusing or computing them would confuse the diff.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: flex; justify-content: right;");
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "type", "button");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BotonAtras));
            builder.AddAttribute(5, "class", "btn btn-outline-info");
            builder.AddAttribute(6, "title", "Volver");
            builder.OpenComponent<FeatherArrowLeft>(7);
            builder.AddAttribute(8, "Color", "blue");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Blazor renders once while OnInitializedAsync is still awaiting, so the company can
            // be null here and the loading text is shown instead.
            if (empresa != null)
            {
                builder.OpenElement(9, "h1");
                builder.AddContent(10, "Gestionar lockers de ");
                builder.AddContent(11, empresa.Nombre);
                builder.CloseElement();
                builder.AddMarkupContent(12, "<br>");
                builder.AddMarkupContent(13, "<label><strong>Lockers de la empresa</strong></label>");

                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "tablacontent");
                builder.AddAttribute(16, "style", "position:relative;");
                builder.OpenComponent<RadzenDataGrid<string>>(17);
                builder.AddAttribute(18, "AllowColumnResize", true);
                builder.AddAttribute(19, "AllowAlternatingRows", true);
                builder.AddAttribute(20, "FilterMode", FilterMode.Advanced);
                builder.AddAttribute(21, "AllowSorting", false);
                builder.AddAttribute(22, "PageSize", 8);
                builder.AddAttribute(23, "AllowPaging", true);
                builder.AddAttribute(24, "ShowPagingSummary", true);
                builder.AddAttribute(25, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                builder.AddAttribute(26, "EmptyText", "No hay lockers asignados a esta empresa aún.");
                // An empty list makes the grid show the EmptyText message.
                builder.AddAttribute(27, "Data", listaLockersEmpresa);
                builder.AddAttribute(28, "LogicalFilterOperator", LogicalFilterOperator.Or);
                builder.AddAttribute(29, "PagerHorizontalAlign", HorizontalAlign.Center);
                builder.AddAttribute(30, "Columns", (RenderFragment)(columnas =>
                {
                    columnas.OpenComponent<RadzenDataGridColumn<string>>(31);
                    columnas.AddAttribute(32, "Title", "Número de serie");
                    columnas.AddAttribute(33, "Template", (RenderFragment<string>)(data => celda =>
                    {
                        celda.OpenElement(34, "p");
                        celda.AddContent(35, data);
                        celda.CloseElement();
                    }));
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<string>>(37);
                    columnas.AddAttribute(38, "Title", "Desasignar");
                    columnas.AddAttribute(39, "Template", (RenderFragment<string>)(data => celda =>
                    {
                        celda.OpenElement(40, "button");
                        celda.AddAttribute(41, "class", "btn");
                        celda.AddAttribute(42, "title", "Desasignar locker");
                        // The lambda captures this row's serial, so each trash button unassigns
                        // its own locker after confirmation.
                        celda.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => alertaDesasignar(data)));
                        celda.OpenComponent<FeatherTrash2>(44);
                        celda.AddAttribute(45, "Color", "red");
                        celda.CloseComponent();
                        celda.CloseElement();
                    }));
                    columnas.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.AddMarkupContent(46, "<br>");
                builder.AddMarkupContent(47, "<label><strong>Lockers no asignados</strong></label>\r\n    <br>");
                builder.OpenComponent<RadzenDropDown<string>>(48);
                builder.AddAttribute(49, "Data", listaLockersLibres);
                builder.AddAttribute(50, "Value", lockerParaAgregar);
                // ValueChanged stores the selection in lockerParaAgregar and ValueExpression names
                // that field, together doing what @bind-Value would.
                builder.AddAttribute(51, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => lockerParaAgregar = valor));
                builder.AddAttribute(52, "ValueExpression", (Expression<Func<string>>)(() => lockerParaAgregar));
                builder.CloseComponent();
                builder.AddMarkupContent(53, "<br>\r\n    <br>");

                builder.OpenElement(54, "button");
                builder.AddAttribute(55, "type", "submit");
                builder.AddAttribute(56, "class", "btn btn-primary btn-user btn-block");
                builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => asignarLocker()));
                builder.AddContent(58, "Asignar");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(59, "<a>Cargando...</a>");
            }
        }

        /// <summary>
        /// Also called by the assign and unassign handlers to refresh the page; the company is
        /// fetched first, then the assigned serials, then the free ones.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            empresa = await config.GetEmpresaPorId(id);
            listaLockersEmpresa = await config.GetLockersDeEmpresaPorId(id);
            listaLockersLibres = await config.GetLockersSinAsignar();
        }

        private void BotonAtras()
        {
            // Passing false keeps this a client-side navigation instead of a full page reload.
            NavigationManager.NavigateTo("/empresas", false);
        }

        /// <summary>
        /// Asks for confirmation before unassigning; the dialog text uses empresa.Nombre, which is
        /// loaded by the time the grid's buttons exist.
        /// </summary>
        public async Task alertaDesasignar(string locker)
        {
            var resultadoAlerta = await Swal.FireAsync(new SweetAlertOptions
            {
                Title = "¿Está seguro?",
                Text = "Desasignará el locker " + locker + " de la empresa " + empresa.Nombre,
                Icon = SweetAlertIcon.Warning,
                ShowCancelButton = true,
                ConfirmButtonText = "Eliminar",
                CancelButtonText = "Cancelar"
            });
            // A non-empty result Value is taken as confirmation; an empty or null one skips the
            // unassign call.
            if (!String.IsNullOrEmpty(resultadoAlerta.Value))
            {
                await desasignarLocker(locker);
            }
        }
        /// <summary>
        /// Config returns a bool for the removal; either way the data is reloaded, so the grid
        /// reflects what the server holds even after a failure.
        /// </summary>
        public async Task desasignarLocker(string locker)
        {
            if (await config.DeleteLockerConIdEmpresa(locker, id))
            {
                ShowNotification(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Éxito", Detail = "El locker fue desasignado de esta empresa.", Duration = 4000 });
            }
            else
            {
                ShowNotification(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "No se pudo borrar el locker.", Duration = 4000 });
            }
            // Reloads the company and both lists, so the freed locker reappears in the dropdown.
            await OnInitializedAsync();
            // Forces a render with the reloaded lists.
            StateHasChanged();
        }

        /// <summary>
        /// Handler for the Asignar button; it uses whatever serial the dropdown last stored.
        /// </summary>
        public async Task asignarLocker()
        {
            if (lockerParaAgregar != null)
            {
                // The selected serial and this page's company id go to Config, which reports
                // success as a bool.
                if (await config.AddLockerAId(lockerParaAgregar, id))
                {
                    ShowNotification(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "Éxito", Detail = "El locker fue asignado a esta empresa.", Duration = 4000 });
                    // The selection is cleared only on success, so the dropdown resets; after a
                    // failure the choice stays for a retry.
                    lockerParaAgregar = null;
                }
                else
                {
                    ShowNotification(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "No se pudo asignar el locker.", Duration = 4000 });
                }
                await OnInitializedAsync();
                StateHasChanged();
            }
            else
            {
                // With no selection, nothing is sent and no notification appears; only this
                // console line marks the case.
                Console.WriteLine("es null");
            }
        }

        /// <summary>
        /// All feedback goes through Radzen's NotificationService; each message sets its own
        /// severity and a 4000 ms display time.
        /// </summary>
        void ShowNotification(NotificationMessage message)
        {
            NotificationService.Notify(message);
        }
    }
}
