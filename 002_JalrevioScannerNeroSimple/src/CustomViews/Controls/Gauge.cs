/*
 * Shows a value as a centred text label above a progress bar, redrawn from bindable properties.
 * Every property made through CreateProperty calls Refresh on change. Refresh rewrites the label's
 * text and size and the bar's colour and fill from the current values.
 */
using Xamarin.Forms;

namespace Jalrevio.Scanner.NeroSimple.CustomViews.Controls
{
    /// <summary>
    /// Shows a value with its unit and, as a bar, its place between StartValue and EndValue.
    /// </summary>
    public class Gauge : ContentView
    {
        public static readonly BindableProperty ValueProperty = CreateProperty(nameof(Value), 0f);
        public static readonly BindableProperty StartValueProperty = CreateProperty(nameof(StartValue), 0f);
        public static readonly BindableProperty EndValueProperty = CreateProperty(nameof(EndValue), 100f);
        public static readonly BindableProperty HighlightRangeStartValueProperty = CreateProperty(nameof(HighlightRangeStartValue), 0f);
        public static readonly BindableProperty HighlightRangeEndValueProperty = CreateProperty(nameof(HighlightRangeEndValue), 100f);
        public static readonly BindableProperty UnitsTextProperty = CreateProperty(nameof(UnitsText), string.Empty);
        public static readonly BindableProperty ValueFontSizeProperty = CreateProperty(nameof(ValueFontSize), 14f);
        public static readonly BindableProperty NeedleColorProperty = CreateProperty(nameof(NeedleColor), Color.Black);

        private readonly Label _valueLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
        private readonly ProgressBar _positionBar = new ProgressBar();

        public Gauge()
        {
            Content = new StackLayout { Children = { _valueLabel, _positionBar } };
            // Property-changed callbacks do not fire for default values, so without this call the
            // label would stay empty until some property is set.
            Refresh();
        }

        public float Value { get { return (float)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public float StartValue { get { return (float)GetValue(StartValueProperty); } set { SetValue(StartValueProperty, value); } }
        public float EndValue { get { return (float)GetValue(EndValueProperty); } set { SetValue(EndValueProperty, value); } }
        public float HighlightRangeStartValue { get { return (float)GetValue(HighlightRangeStartValueProperty); } set { SetValue(HighlightRangeStartValueProperty, value); } }
        public float HighlightRangeEndValue { get { return (float)GetValue(HighlightRangeEndValueProperty); } set { SetValue(HighlightRangeEndValueProperty, value); } }
        public string UnitsText { get { return (string)GetValue(UnitsTextProperty); } set { SetValue(UnitsTextProperty, value); } }
        public float ValueFontSize { get { return (float)GetValue(ValueFontSizeProperty); } set { SetValue(ValueFontSizeProperty, value); } }
        public Color NeedleColor { get { return (Color)GetValue(NeedleColorProperty); } set { SetValue(NeedleColorProperty, value); } }

        /// <summary>
        /// The property's type is taken from the default, so 0f gives float, string.Empty gives
        /// string and Color.Black gives Color. A default of another type than the public property's
        /// cast would fail in its getter.
        /// </summary>
        private static BindableProperty CreateProperty<T>(string name, T defaultValue)
        {
            return BindableProperty.Create(name, typeof(T), typeof(Gauge), defaultValue, propertyChanged: (b, o, n) => ((Gauge)b).Refresh());
        }

        private void Refresh()
        {
            // Two decimals in the current culture. Trim drops the trailing space when UnitsText is
            // empty, so 3.456 with "V" shows "3.46 V" and with no unit "3.46".
            _valueLabel.Text = $"{Value:0.00} {UnitsText}".Trim();
            _valueLabel.FontSize = ValueFontSize;
            // NeedleColor paints the bar's filled part.
            _positionBar.ProgressColor = NeedleColor;
            var span = EndValue - StartValue;
            // This is the fraction of the span. Value 25 with StartValue 0 and EndValue 100 gives
            // 0.25. A zero or negative span gives 0 rather than dividing by zero. Values outside
            // the range give a fraction below 0 or above 1, which ProgressBar clamps to 0..1.
            _positionBar.Progress = span > 0 ? (Value - StartValue) / span : 0;
        }
    }
}
