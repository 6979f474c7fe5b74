/*
 * Fades a Button's text color to a target color by animating its red, green, blue and alpha
 * channels in parallel, and reports the outcome through a task. TextColorTo prepares the start
 * color, builds one child animation per channel from the four helpers, and commits them as one
 * animation on the button. Each helper reads its channel's start value when it is built, so it
 * must run after a missing text color has been replaced.
 */
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Core.Extensions;
using EltaLix;

namespace Microsoft.Maui.Controls
{
    internal static class ColorAnimationExtensions_Button
    {
        public static Task<bool> TextColorTo(this Button element, Color color, uint rate = 16, uint length = 250,
            Easing? easing = null)
        {
            ArgumentNullException.ThrowIfNull(element);
            ArgumentNullException.ThrowIfNull(color);

            if (element is not Button)
            {
                throw new ArgumentException("Element must implement ITextStyle", nameof(element));
            }

#pragma warning disable CS8602 // Dereference of a possibly null reference. never from https://github.com/CommunityToolkit/Maui/blob/main/src/CommunityToolkit.Maui/Extensions/Animations.cs shaping here with a check above element as button
            // A missing text color becomes transparent so the helpers below have channels to read
            // as start values, which means the text then fades in from alpha 0.
            if (element.TextColor is null)
            {
                element.TextColor = Colors.Transparent;
            }
#pragma warning restore CS8602 // Dereference of a possibly null reference.

            // The task resolves to true from the finished callback, or to false when building or
            // committing throws ArgumentException; any other exception propagates to the caller.
            var animationCompletionSource = new TaskCompletionSource<bool>();

            try
            {
                var animation = new Animation();
                // Each child spans progress 0 to 1, so all four channels move over the whole
                // length at once; with red starting at 0.2 and a target of 1.0, halfway through an
                // uneased run red is 0.6.
                animation.Add(0, 1, ColorAnimationExtensions_Button.HandleRedChanged(element, color.Red));
                animation.Add(0, 1, ColorAnimationExtensions_Button.HandleGreenChanged(element, color.Green));
                animation.Add(0, 1, ColorAnimationExtensions_Button.HandleBlueChanged(element, color.Blue));
                animation.Add(0, 1, ColorAnimationExtensions_Button.HandleAlphaChanged(element, color.Alpha));
                // Rate is the number of milliseconds between frames and length is the total
                // duration; the callback discards its arguments, so the task gets true whenever
                // the animation reports that it has finished.
                animation.Commit(element, nameof(TextColorTo), rate, length, easing,
                    (_, _) => animationCompletionSource.SetResult(true));
            }
            catch (ArgumentException)
            {
                animationCompletionSource.SetResult(false);
            }

            return animationCompletionSource.Task;
        }

        /// <summary>
        /// The start value is read here, when the animation is built, not when it begins; each
        /// frame takes the current color and replaces only red, so the four channel animations keep
        /// each other's progress.
        /// </summary>
        internal static Animation HandleRedChanged(Button element, float targetRed)
        {

            return new Animation(v =>
            {
                element.TextColor = element.TextColor.WithRed(v);
            },
            element.TextColor.Red, targetRed);
        }

        internal static Animation HandleGreenChanged(Button element, float targetGreen)
        {
            return new Animation(v =>
            {
                element.TextColor = element.TextColor.WithGreen(v);
            },
            element.TextColor.Green, targetGreen);
        }

        internal static Animation HandleBlueChanged(Button element, float targetBlue)
        {
            return new Animation(v =>
            {
                element.TextColor = element.TextColor.WithBlue(v);
            },
            element.TextColor.Blue, targetBlue);
        }

        internal static Animation HandleAlphaChanged(Button element, float targetAlpha)
        {
            return new Animation(v =>
            {
                element.TextColor = element.TextColor.WithAlpha((float)v);
            },
            element.TextColor.Alpha, targetAlpha);
        }
    }
}
