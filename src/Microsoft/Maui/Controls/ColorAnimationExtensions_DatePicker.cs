/*
 * Animates a DatePicker's text color toward a target color and returns a task that tells whether
 * the animation was committed and finished. Four child animations, one per color channel, are
 * built from the helpers and committed together on the picker under the TextColorTo handle. Every
 * helper takes its start value from the current text color at the moment it is called, so a null
 * color is replaced with transparent first.
 */
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Core.Extensions;

using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls;

static class ColorAnimationExtensions_DatePicker
{
    public static Task<bool> TextColorTo(this DatePicker element, Color color, uint rate = 16, uint length = 250,
        Easing? easing = null)
    {
        ArgumentNullException.ThrowIfNull(element);
        ArgumentNullException.ThrowIfNull(color);

        if (element is not DatePicker)
        {
            throw new ArgumentException("Element must implement ITextStyle", nameof(element));
        }

#pragma warning disable CS8602 // Dereference of a possibly null reference. never from https://github.com/CommunityToolkit/Maui/blob/main/src/CommunityToolkit.Maui/Extensions/Animations.cs shaping here with a check above element as date picker
        // Without this step the helpers would read channels from a null color; with a transparent
        // start, the text fades in from alpha 0 to the target alpha.
        if (element.TextColor is null)
        {
            element.TextColor = Colors.Transparent;
        }
#pragma warning restore CS8602 // Dereference of a possibly null reference.

        var animationCompletionSource = new TaskCompletionSource<bool>();

        // An ArgumentException from building or committing resolves the task to false instead of
        // being thrown; any other exception escapes to the caller.
        try
        {
            var animation = new Animation();
            animation.Add(0, 1, ColorAnimationExtensions_DatePicker.HandleRedChanged(element, color.Red));
            animation.Add(0, 1, ColorAnimationExtensions_DatePicker.HandleGreenChanged(element, color.Green));
            animation.Add(0, 1, ColorAnimationExtensions_DatePicker.HandleBlueChanged(element, color.Blue));
            animation.Add(0, 1, ColorAnimationExtensions_DatePicker.HandleAlphaChanged(element, color.Alpha));
            // Rate is the frame interval in milliseconds and length is the duration; the finished
            // callback ignores its arguments, so the task becomes true whenever it fires.
            animation.Commit(element, nameof(TextColorTo), rate, length, easing,
                (_, _) => animationCompletionSource.SetResult(true));
        }
        catch (ArgumentException)
        {
            animationCompletionSource.SetResult(false);
        }

        return animationCompletionSource.Task;
    }

    internal static Animation HandleRedChanged(DatePicker element, float targetRed)
    {

        return new Animation(v =>
        {
            element.TextColor = element.TextColor.WithRed(v);
        },
        element.TextColor.Red, targetRed);
    }

    /// <summary>
    /// Every frame builds the color from the latest text color with only green replaced, which
    /// keeps the values set by the other three channel animations; for example, green going from
    /// 1.0 to 0.0 is 0.75 at progress 0.25 without easing.
    /// </summary>
    internal static Animation HandleGreenChanged(DatePicker element, float targetGreen)
    {
        return new Animation(v =>
        {
            element.TextColor = element.TextColor.WithGreen(v);
        },
        element.TextColor.Green, targetGreen);
    }

    internal static Animation HandleBlueChanged(DatePicker element, float targetBlue)
    {
        return new Animation(v =>
        {
            element.TextColor = element.TextColor.WithBlue(v);
        },
        element.TextColor.Blue, targetBlue);
    }

    /// <summary>
    /// Alpha follows the same pattern, with the frame value cast to float before it is applied.
    /// </summary>
    internal static Animation HandleAlphaChanged(DatePicker element, float targetAlpha)
    {
        return new Animation(v =>
        {
            element.TextColor = element.TextColor.WithAlpha((float)v);
        },
        element.TextColor.Alpha, targetAlpha);
    }
}
