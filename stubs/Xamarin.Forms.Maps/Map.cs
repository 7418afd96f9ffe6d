// Stands in for Xamarin.Forms.Maps Map, Pin, Circle and Geocoder: the map view keeps its pins,
// shapes, region and type as Forms does, with no renderer to draw them and no geocoding service.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street, Satellite, Hybrid }

    public class Pin : Element
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin), default(string));
        public static readonly BindableProperty AddressProperty = BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin), default(string));
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));

        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }

        public string Address { get => (string)GetValue(AddressProperty); set => SetValue(AddressProperty, value); }

        public Position Position { get => (Position)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
    }

    public class MapElement : Element
    {
        public Color StrokeColor { get; set; }

        public float StrokeWidth { get; set; }
    }

    public class Circle : MapElement
    {
        public Position Center { get; set; }

        public Distance Radius { get; set; }

        public Color FillColor { get; set; }
    }

    public class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position position) => Position = position;

        public Position Position { get; }
    }

    public class Map : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Map), null,
            propertyChanged: (b, o, n) => ((Map)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Map), null,
            propertyChanged: (b, o, n) => ((Map)b).CreatePins());

        public MapType MapType { get; set; }

        public bool IsShowingUser { get; set; }

        public bool HasScrollEnabled { get; set; } = true;

        public bool HasZoomEnabled { get; set; } = true;

        /// <summary>
        /// Pins with no Label are accepted here, unlike Forms, whose Map throws ArgumentException
        /// when such a pin is added.
        /// </summary>
        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public IList<MapElement> MapElements { get; } = new ObservableCollection<MapElement>();

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        // With no renderer to move the camera, the region asked for is the region shown.
        public MapSpan VisibleRegion { get; private set; }

        public event EventHandler<MapClickedEventArgs> MapClicked;

        /// <summary>
        /// A null span is simply stored in this stub; Forms throws ArgumentNullException.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;

        // What the renderer calls when the map is tapped: the screen or a test does it here.
        public void SendMapClicked(Position position) => MapClicked?.Invoke(this, new MapClickedEventArgs(position));

        void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldObservable) oldObservable.CollectionChanged -= OnItemsChanged;
            if (newSource is INotifyCollectionChanged newObservable) newObservable.CollectionChanged += OnItemsChanged;
            CreatePins();
        }

        /// <summary>
        /// Any change to the source, even one added item, clears Pins and builds every pin anew, so
        /// pins added to Pins by hand are lost. Forms adds or removes only the pins of the changed
        /// items.
        /// </summary>
        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => CreatePins();

        // One pin an item, made from ItemTemplate with the item as its binding context.
        void CreatePins()
        {
            Pins.Clear();
            if (ItemsSource == null || ItemTemplate == null) return;
            foreach (var item in ItemsSource)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var pin = (Pin)template.CreateContent();
                pin.BindingContext = item;
                Pins.Add(pin);
            }
        }
    }

    public class Geocoder
    {
        // No geocoding service is reachable: only an address written as "lat,lon" is found.
        public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address)
        {
            var parts = address.Split(',');
            var found = parts.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon)
                ? new[] { new Position(lat, lon) } : new Position[0];
            return Task.FromResult<IEnumerable<Position>>(found);
        }
    }
}
