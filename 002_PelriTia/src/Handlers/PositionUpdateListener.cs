/*
 * An Android animator listener that passes each frame's animated value, cast to float, to the
 * callback given at construction.
 */
using System;
using Android.Animation;
using Microsoft.Maui.Controls;

namespace PelriTia.Handlers;

internal class PositionUpdateListener(Action<float> onUpdate) : Java.Lang.Object, ValueAnimator.IAnimatorUpdateListener
{
    private readonly Action<float> _onUpdate = onUpdate;

    public void OnAnimationUpdate(ValueAnimator? animation)
    {
        var val = (float)animation.AnimatedValue;
        _onUpdate?.Invoke(val);
    }
}
