using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace PelriTia.Handlers;

public class BlurBorderHandler : BorderHandler
{
    /// <summary>
    /// Width and Height changes are added on top of the standard border mappings, so both route to
    /// UpdateValuesBasedOnLayout.
    /// </summary>
    public static PropertyMapper<Controls.BlurBorder, BlurBorderHandler> PropertyMapper = new(BorderHandler.Mapper)
    {
        [nameof(PelriTia.Controls.BlurBorder.Width)] = (h, v) => h.UpdateValuesBasedOnLayout(),
        [nameof(PelriTia.Controls.BlurBorder.Height)] = (h, v) => h.UpdateValuesBasedOnLayout()
    };

    public BlurBorderHandler() : base(PropertyMapper)
    {
    }

#if ANDROID
    protected override void ConnectHandler(ContentViewGroup platformView)
    {
        base.ConnectHandler(platformView);

    }

    protected override void DisconnectHandler(ContentViewGroup platformView)
    {
        base.DisconnectHandler(platformView);
    }
#endif

    private void UpdateValuesBasedOnLayout()
    {
    }
}
