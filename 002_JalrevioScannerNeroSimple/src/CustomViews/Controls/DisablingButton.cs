/*
 * Keeps the button's Style in step with its enabled state. A change to IsEnabled, EnabledStyle or
 * DisabledStyle calls ApplyStyle, which assigns whichever of the two styles matches the current
 * IsEnabled.
 */
using Xamarin.Forms;

namespace Jalrevio.Scanner.NeroSimple.CustomViews.Controls
{
    /// <summary>
    /// A button that wears EnabledStyle while enabled and DisabledStyle while disabled.
    /// </summary>
    public class DisablingButton : Button
    {
        public static readonly BindableProperty EnabledStyleProperty =
            BindableProperty.Create(nameof(EnabledStyle), typeof(Style), typeof(DisablingButton), null, propertyChanged: (b, o, n) => ((DisablingButton)b).ApplyStyle());

        public static readonly BindableProperty DisabledStyleProperty =
            BindableProperty.Create(nameof(DisabledStyle), typeof(Style), typeof(DisablingButton), null, propertyChanged: (b, o, n) => ((DisablingButton)b).ApplyStyle());

        public Style EnabledStyle
        {
            get { return (Style)GetValue(EnabledStyleProperty); }
            set { SetValue(EnabledStyleProperty, value); }
        }

        public Style DisabledStyle
        {
            get { return (Style)GetValue(DisabledStyleProperty); }
            set { SetValue(DisabledStyleProperty, value); }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only IsEnabled changes reapply the style. Assigning Style in ApplyStyle also raises
            // this method, but it is filtered out here, so it does not loop back.
            if (propertyName == IsEnabledProperty.PropertyName)
                ApplyStyle();
        }

        private void ApplyStyle()
        {
            // While the matching style is unset (null by default), Style becomes null, which drops
            // any style set on the button directly.
            Style = IsEnabled ? EnabledStyle : DisabledStyle;
        }
    }
}
