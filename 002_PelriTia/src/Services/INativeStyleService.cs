/*
 * Asynchronously forces the native navigation bar to a given colour.
 */
using Microsoft.Maui.Graphics;

namespace PelriTia.Services;

public interface INativeStyleService
{
    Task ForceNavBarColorUpdate(Color colour);
}
