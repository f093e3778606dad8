/*
 * Shows the boxes of one locker and keeps them current through a SignalR hub. OnInitializedAsync
 * first fetches the locker by the route id through Config2. It then connects to "/serverhub" and
 * registers an "UpdateLockerList" handler that fetches the locker again and re-renders. Each row
 * of the grid shows a box's physical id, size name, a padlock icon for the door state and a
 * briefcase for occupancy. DisposeAsync closes the connection when the component is torn down.
 */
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
    /// Only numeric ids match; the value binds to idLocker, which is the key for every fetch of the
    /// locker.
    /// </summary>
    [Route("/info/{idLocker:int}")]
    public class Info : ComponentBase, IAsyncDisposable
    {
        [Parameter]
        public int idLocker { get; set; }

        [Inject]
        private SweetAlertService Swal { get; set; }

        [Inject]
        private NotificationService NotificationService { get; set; }

        [Inject]
        private Config2 config2 { get; set; }

        [Inject]
        private Config config { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Assigned only after the first locker fetch completes, so it can still be null when the
        /// component is disposed.
        /// </summary>
        private HubConnection hubConnection;

        private Locker locker;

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
            builder.AddMarkupContent(9, "<br>");

            // Both the locker and its Boxes collection must be present; otherwise the page shows a
            // "no boxes" text instead of an empty grid.
            if (locker != null && locker.Boxes != null)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "tablacontent");
                builder.AddAttribute(12, "style", "position:relative;");
                builder.OpenComponent<RadzenDataGrid<Box>>(13);
                builder.AddAttribute(14, "AllowColumnResize", true);
                builder.AddAttribute(15, "AllowAlternatingRows", true);
                builder.AddAttribute(16, "FilterMode", FilterMode.Advanced);
                builder.AddAttribute(17, "AllowSorting", false);
                builder.AddAttribute(18, "PageSize", 25);
                builder.AddAttribute(19, "AllowPaging", true);
                builder.AddAttribute(20, "ShowPagingSummary", true);
                builder.AddAttribute(21, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                builder.AddAttribute(22, "EmptyText", "No hay boxes asignados.");
                builder.AddAttribute(23, "Data", locker.Boxes);
                builder.AddAttribute(24, "LogicalFilterOperator", LogicalFilterOperator.Or);
                builder.AddAttribute(25, "PagerHorizontalAlign", HorizontalAlign.Center);
                builder.AddAttribute(26, "Columns", (RenderFragment)(columnas =>
                {
                    columnas.OpenComponent<RadzenDataGridColumn<Box>>(27);
                    // Bound by property name, so this string must match a member of Box.
                    columnas.AddAttribute(28, "Property", "IdFisico");
                    columnas.AddAttribute(29, "Title", "Id");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<Box>>(31);
                    // A dotted path reads Nombre through the box's IdSizeNavigation object.
                    columnas.AddAttribute(32, "Property", "IdSizeNavigation.Nombre");
                    columnas.AddAttribute(33, "Title", "Tamaño");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<Box>>(35);
                    columnas.AddAttribute(36, "Title", "Puerta");
                    columnas.AddAttribute(37, "Template", (RenderFragment<Box>)(data => celda =>
                    {
                        // Comparing with true sends every other value, including null if the
                        // property is nullable, to the open-padlock branch.
                        if (data.Puerta == true)
                        {
                            celda.OpenComponent<FeatherLock>(38);
                            celda.AddAttribute(39, "Color", "black");
                            celda.CloseComponent();
                        }
                        else
                        {
                            celda.OpenComponent<FeatherUnlock>(40);
                            celda.AddAttribute(41, "Color", "black");
                            celda.CloseComponent();
                        }
                    }));
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<Box>>(43);
                    columnas.AddAttribute(44, "Title", "Ocupación");
                    columnas.AddAttribute(45, "Template", (RenderFragment<Box>)(data => celda =>
                    {
                        // Only occupied boxes get an icon; unoccupied ones leave the cell blank.
                        if (data.Ocupacion == true)
                        {
                            celda.OpenComponent<FeatherBriefcase>(46);
                            celda.AddAttribute(47, "Color", "black");
                            celda.CloseComponent();
                        }
                    }));
                    columnas.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(48, "<a>no hay boxes</a>");
            }
        }

        protected override async Task OnInitializedAsync()
        {
            locker = await config2.GetLockerById(idLocker);

            // The hub URL is made absolute from the app's base address, so it follows wherever the
            // client is hosted.
            hubConnection = new HubConnectionBuilder()
                .WithUrl(NavigationManager.ToAbsoluteUri("/serverhub"))
                .Build();

            // The handler is registered before StartAsync, so it is in place from the moment the
            // connection is live.
            hubConnection.On("UpdateLockerList", async () =>
            {
                await Update();
            });

            // DisposeAsync stops the connection when the user navigates away from the page.
            await hubConnection.StartAsync();
        }
        public async ValueTask DisposeAsync()
        {
            // Guards the case where the page is disposed while the first fetch is still awaiting
            // and no connection exists yet.
            if (hubConnection != null)
            {
                await hubConnection.DisposeAsync();
            }
        }
        /// <summary>
        /// Runs from the hub callback rather than a UI event, so the component would not re-render
        /// on its own; StateHasChanged triggers it.
        /// </summary>
        private async Task Update()
        {
            locker = await config2.GetLockerById(idLocker);
            StateHasChanged();
        }
        private void BotonAtras()
        {
            // Returns to the locker list with client-side navigation, which disposes this
            // component and closes its hub connection.
            NavigationManager.NavigateTo("/locker", false);
        }
    }
}
