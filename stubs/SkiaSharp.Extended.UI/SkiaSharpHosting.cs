// Stand-in for package SkiaSharp.Views.Maui.Controls: UseSkiaSharp() and the SkiaSharp.Views.Maui namespace that a using names.
namespace SkiaSharp.Views.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>No SkiaSharp view needs a handler here, so the builder is handed on as it is.</summary>
        public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
    }
}

namespace SkiaSharp.Views.Maui
{
    // Nothing of this namespace is used; the type only lets `using SkiaSharp.Views.Maui;` compile.
    static class NamespaceMarker
    {
    }
}
