/*
 * An Image subclass with an empty constructor and no added members.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PelriTia.Controls;

public class PreventScreenshotImage : Microsoft.Maui.Controls.Image
{
    public PreventScreenshotImage()
    {
    }
}
