// Stand-in for Blazored.Modal, which NuGet does not serve here: the members that the pages call.
// CascadingBlazoredModal cascades the modal service to what it wraps and shows the open modal's
// content over it; the content closes or cancels it through the cascaded BlazoredModalInstance.
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;

namespace Blazored.Modal.Services
{
    public interface IModalService
    {
        IModalReference Show<T>(string title, ModalParameters parameters, ModalOptions options) where T : IComponent;
    }

    public interface IModalReference
    {
        Task<ModalResult> Result { get; }
    }

    public class ModalResult
    {
        /// <summary>
        /// Only Cancelled is kept here, whereas the real Blazored.Modal ModalResult also carries
        /// Confirmed and the returned data.
        /// </summary>
        public bool Cancelled { get; init; }
    }
}

namespace Blazored.Modal
{
    public class ModalParameters : Dictionary<string, object> { }

    public enum ModalSize { Large }

    public class ModalOptions
    {
        public ModalSize Size { get; set; }
        public bool HideHeader { get; set; }
    }

    public class BlazoredModalInstance : IModalReference
    {
        private readonly TaskCompletionSource<ModalResult> resultado = new();
        private readonly ModalService servicio;

        internal BlazoredModalInstance(ModalService servicio, Type contenido, string titulo, ModalParameters parametros, ModalOptions opciones)
        {
            this.servicio = servicio;
            Contenido = contenido;
            Titulo = titulo;
            Parametros = parametros;
            Opciones = opciones;
        }

        internal Type Contenido { get; }
        internal string Titulo { get; }
        internal ModalParameters Parametros { get; }
        internal ModalOptions Opciones { get; }

        public Task<ModalResult> Result => resultado.Task;

        public Task CloseAsync() => Terminar(false);

        public Task CancelAsync() => Terminar(true);

        private Task Terminar(bool cancelado)
        {
            servicio.Cerrar(this);
            resultado.TrySetResult(new ModalResult { Cancelled = cancelado });
            return Task.CompletedTask;
        }
    }

    public class ModalService : IModalService
    {
        internal BlazoredModalInstance? Abierto { get; private set; }

        internal event Action? Cambio;

        public IModalReference Show<T>(string title, ModalParameters parameters, ModalOptions options) where T : IComponent
        {
            // Replaces whatever modal is open, so only one shows at a time, whereas the real
            // Blazored.Modal keeps a collection of modals and can stack them.
            Abierto = new BlazoredModalInstance(this, typeof(T), title, parameters, options);
            Cambio?.Invoke();
            return Abierto;
        }

        internal void Cerrar(BlazoredModalInstance modal)
        {
            if (Abierto == modal)
            {
                Abierto = null;
                Cambio?.Invoke();
            }
        }
    }

    public static class ModalServiceCollectionExtensions
    {
        /// <summary>
        /// Registers only the concrete ModalService, so pages reach IModalService only through the
        /// cascade. The real Blazored.Modal registers IModalService for injection as well.
        /// </summary>
        public static IServiceCollection AddBlazoredModal(this IServiceCollection services) => services.AddScoped<ModalService>();
    }

    public class CascadingBlazoredModal : ComponentBase, IDisposable
    {
        [Inject] private ModalService Modal { get; set; } = null!;

        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void OnInitialized() => Modal.Cambio += Cambiar;

        private void Cambiar() => InvokeAsync(StateHasChanged);

        public void Dispose() => Modal.Cambio -= Cambiar;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<IModalService>>(0);
            builder.AddAttribute(1, "Value", (IModalService)Modal);
            builder.AddAttribute(2, "ChildContent", ChildContent);
            builder.CloseComponent();

            var abierto = Modal.Abierto;
            if (abierto == null)
            {
                return;
            }
            builder.OpenElement(3, "div");
            builder.SetKey(abierto);
            builder.AddAttribute(4, "class", "blazored-modal-overlay");
            builder.AddAttribute(5, "style", "position: fixed; inset: 0; background: rgba(0,0,0,.4); display: flex; justify-content: center; z-index: 1000;");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "blazored-modal " + abierto.Opciones.Size);
            builder.AddAttribute(8, "style", "background: white; margin-top: 5vh; padding: 1rem; min-width: 50%; align-self: flex-start;");
            if (!abierto.Opciones.HideHeader)
            {
                builder.OpenElement(9, "h3");
                builder.AddContent(10, abierto.Titulo);
                builder.CloseElement();
            }
            builder.OpenComponent<CascadingValue<BlazoredModalInstance>>(11);
            builder.AddAttribute(12, "Value", abierto);
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(contenido =>
            {
                contenido.OpenComponent<DynamicComponent>(14);
                contenido.AddAttribute(15, "Type", abierto.Contenido);
                contenido.AddAttribute(16, "Parameters", (IDictionary<string, object>)abierto.Parametros);
                contenido.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
