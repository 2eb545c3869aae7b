// Stand-in for the OxyPlot.Xamarin.Forms package, which the registry does not serve: the PlotView
// element with its bindable Model; drawing it is the renderer's part (the text screen prints it).
using global::Xamarin.Forms;

namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : View
    {
        public static readonly BindableProperty ModelProperty =
            BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView));

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }
    }
}
