/*
 * A Border subclass with an empty constructor and no added members.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PelriTia.Controls;

public class BlurBorder : Microsoft.Maui.Controls.Border
{
    public BlurBorder() {}
}
