// Stand-in for Microsoft.Maui.Controls.Maps, the map control that no registry here serves: only the
// members EltaLix calls. It keeps its region and pins and draws nothing.
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui", "Microsoft.Maui.Maps")]

namespace Microsoft.Maui.Maps
{
    public class MapSpan
    {
        public MapSpan(Location center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Location Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
    }
}

namespace Microsoft.Maui.Controls.Maps
{
    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public class Pin
    {
        public string Label { get; set; } = "";
        public string Address { get; set; } = "";
        public PinType Type { get; set; }
        public Location Location { get; set; } = new();
    }

    public class Map : View
    {
        public Map(MapSpan region)
        {
            VisibleRegion = region;
        }

        /// <summary>
        /// Here VisibleRegion is fixed to the constructor's region; MAUI's Map only moves there and
        /// sets VisibleRegion from what the platform map shows.
        /// </summary>
        public MapSpan VisibleRegion { get; }
        public bool IsShowingUser { get; set; }
        public IList<Pin> Pins { get; } = new List<Pin>();
    }
}
