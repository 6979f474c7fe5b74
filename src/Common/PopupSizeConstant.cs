/*
 * Computes a fixed set of popup sizes from the main display as fractions of the screen in
 * device-independent units. Each size divides the pixel width or height by the display density,
 * and falls back to a fixed size when density is zero. Phones get square Tiny and Small sizes
 * based on width alone, while other idioms get width-by-height fractions. The remaining sizes use
 * the same formula on every device. All values are set once in the constructor and are read-only,
 * so they reflect the display as it was when the object was created.
 */
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;


namespace EltaLix.Common;

public class PopupSizeConstant
{
    /// <summary>
    /// Example on a phone reporting a width of 1080 pixels at density 2.625: 1080 / 2.625 ≈ 411.4
    /// units, so Tiny is 0.4 × 411.4 ≈ 164.6 square and Small is about 246.9 square.
    /// </summary>
    public PopupSizeConstant(IDeviceDisplay deviceDisplay)
    {
        if (DeviceInfo.Current.Idiom == DeviceIdiom.Phone)
        {
            // Both dimensions come from Width, which gives a square popup.
            Tiny = deviceDisplay.MainDisplayInfo.Density != 0
                ? new Size(0.4 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density),
                               0.4 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density))
                : new Size(100, 100);

            Small = deviceDisplay.MainDisplayInfo.Density != 0
                ? new Size(0.6 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density),
                               0.6 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density))
                : new Size(300, 300);
        }
        else
        {
            // Off a phone, width and height scale separately, so the popup keeps the screen's
            // proportions.
            Tiny = deviceDisplay.MainDisplayInfo.Density != 0
                ? new Size(0.1 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density),
                              0.1 * (deviceDisplay.MainDisplayInfo.Height / deviceDisplay.MainDisplayInfo.Density))
                : new Size(100, 100);

            Small = deviceDisplay.MainDisplayInfo.Density != 0
                ? new Size(0.25 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density),
                              0.25 * (deviceDisplay.MainDisplayInfo.Height / deviceDisplay.MainDisplayInfo.Density))
                : new Size(300, 300);
        }


        // Medium is the same on every idiom: 0.7 of the width by 0.75 of the height.
        Medium = deviceDisplay.MainDisplayInfo.Density != 0
            ? new Size(0.7 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density),
                           0.75 * (deviceDisplay.MainDisplayInfo.Height / deviceDisplay.MainDisplayInfo.Density))
            : new Size(500, 500);

        Large = deviceDisplay.MainDisplayInfo.Density != 0
            ? new Size(0.9 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density),
                          0.9 * (deviceDisplay.MainDisplayInfo.Height / deviceDisplay.MainDisplayInfo.Density))
            : new Size(750, 750);

        // The MaxWidth sizes all use 0.9 of the width and differ only in their height fraction:
        // 0.25, 0.4 and 0.6.
        MaxWidthTiny = deviceDisplay.MainDisplayInfo.Density != 0
            ? new Size(0.9 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density),
                        0.25 * (deviceDisplay.MainDisplayInfo.Height / deviceDisplay.MainDisplayInfo.Density))
            : new Size(750, 100);

        MaxWidthSmall = deviceDisplay.MainDisplayInfo.Density != 0
            ? new Size(0.9 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density),
                          0.4 * (deviceDisplay.MainDisplayInfo.Height / deviceDisplay.MainDisplayInfo.Density))
            : new Size(750, 300);

        MaxWidthMedium = deviceDisplay.MainDisplayInfo.Density != 0
            ? new Size(0.9 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density),
                          0.6 * (deviceDisplay.MainDisplayInfo.Height / deviceDisplay.MainDisplayInfo.Density))
            : new Size(750, 500);

        // The HalfWidth sizes take 0.45 of the width with the same height fractions as the
        // MaxWidth sizes. Their fallbacks reuse the MaxWidth fallback sizes.
        HalfWidthTiny = deviceDisplay.MainDisplayInfo.Density != 0
            ? new Size(0.45 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density),
                        0.25 * (deviceDisplay.MainDisplayInfo.Height / deviceDisplay.MainDisplayInfo.Density))
            : new Size(750, 100);

        HalfWidthSmall = deviceDisplay.MainDisplayInfo.Density != 0
            ? new Size(0.45 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density),
                        0.4 * (deviceDisplay.MainDisplayInfo.Height / deviceDisplay.MainDisplayInfo.Density))
            : new Size(750, 300);

        HalfWidthMedium = deviceDisplay.MainDisplayInfo.Density != 0
            ? new Size(0.45 * (deviceDisplay.MainDisplayInfo.Width / deviceDisplay.MainDisplayInfo.Density),
                        0.6 * (deviceDisplay.MainDisplayInfo.Height / deviceDisplay.MainDisplayInfo.Density))
            : new Size(750, 500);

        // Unlike the popup sizes, the screen dimensions stay in raw pixels rather than being
        // divided by density, and fall back to 1920 by 1080 when zero.
        ScreenWidth = deviceDisplay.MainDisplayInfo.Width != 0
           ? deviceDisplay.MainDisplayInfo.Width
           : 1920;

        ScreenHeight = deviceDisplay.MainDisplayInfo.Height != 0
            ? deviceDisplay.MainDisplayInfo.Height
            : 1080;
    }

    public Size Tiny { get; }
    public Size Small { get; }
    public Size Medium { get; }
    public Size Large { get; }
    public Size MaxWidthTiny { get; }
    public Size MaxWidthSmall { get; }
    public Size MaxWidthMedium { get; }
    public Size HalfWidthTiny { get; }
    public Size HalfWidthSmall { get; }
    public Size HalfWidthMedium { get; }
    public double ScreenWidth { get; }
    public double ScreenHeight { get; }
}
