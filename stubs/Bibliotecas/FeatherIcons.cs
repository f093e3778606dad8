// Stand-in for Feather.Blazor.Icons, which NuGet does not serve here: each icon that the pages use
// is a small placeholder glyph in its Color, so that the buttons can be seen and clicked.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Feather.Blazor.Icons
{
    public abstract class FeatherIcon : ComponentBase
    {
        [Parameter] public string? Color { get; set; }

        protected abstract string Glifo { get; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "feather " + GetType().Name);
            builder.AddAttribute(2, "style", $"color: {Color}");
            builder.AddContent(3, Glifo);
            builder.CloseElement();
        }
    }

    public class FeatherArrowLeft : FeatherIcon { protected override string Glifo => "←"; }
    public class FeatherTrash2 : FeatherIcon { protected override string Glifo => "✖"; }
    public class FeatherLock : FeatherIcon { protected override string Glifo => "▣"; }
    public class FeatherUnlock : FeatherIcon { protected override string Glifo => "□"; }
    public class FeatherBriefcase : FeatherIcon { protected override string Glifo => "■"; }
    public class FeatherInfo : FeatherIcon { protected override string Glifo => "ℹ"; }
    public class FeatherLink : FeatherIcon { protected override string Glifo => "∞"; }
}
