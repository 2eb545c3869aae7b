/*
 * Shows a live reading of one variable as a gauge with current, minimum and maximum labels. A host
 * sets Variable, which builds a fresh view model and binds the three labels to its string
 * properties. The host then sets Value directly, or sets VariableReading, whose handler copies a
 * non-null reading into Value. Each Value change rewrites the current text and widens the tracked
 * minimum or maximum, spinning the label that changed. A null reading swaps the gauge for a
 * no-data label until a reading with a value arrives.
 */
using System;
using System.ComponentModel;
using Jalrevio.Scanner.NeroSimple.CustomViews.ViewModels;
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalrevio.Scanner.NeroSimple.CustomViews
{    
    [DesignTimeVisible(true)]
    public partial class CustomLiveDataDashboardView : ContentView
    {
        /// <summary>
        /// Replaced on every Variable change; the value handler reads and writes its min, max and
        /// string fields.
        /// </summary>
        private CustomLiveDataDashboardViewViewModel viewModel;

        public static readonly BindableProperty FrameBackgroundColorProperty = BindableProperty.Create(nameof(FrameBackgroundColor), typeof(Color), typeof(CustomLiveDataDashboardView), Color.Transparent);

        public CustomLiveDataDashboardView()
        {
            // Placeholder variable so the labels have a view model to bind to before a host
            // supplies a real one.
            var viewModelx = new Variable()
            {
                Var_Desc = "noVar",
                Eng_Unit = "",
                Is_Plottable = true,
                Max = 10,
                Min = 0,
                Variable_Id = -1,
                Var_Desc_En = "NoVar"
            };
            viewModel = new ViewModels.CustomLiveDataDashboardViewViewModel(viewModelx);

            InitializeComponent();
            // Must follow InitializeComponent: setting Variable runs HandleVariableChanged, whose
            // SetBindings touches the named labels that InitializeComponent creates.
            this.Variable = viewModelx;
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the placeholder is bound before the given
        /// variable replaces it.
        /// </summary>
        public CustomLiveDataDashboardView(Variable variable) : this()
        {
            viewModel = new ViewModels.CustomLiveDataDashboardViewViewModel(variable);
            this.Variable = variable;
        }

        public Color FrameBackgroundColor
        {
            get { return (Color)GetValue(FrameBackgroundColorProperty); }
            set { SetValue(FrameBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The default Variable is one instance shared by every view that never sets Variable.
        /// </summary>
        public static readonly BindableProperty VariableProperty = BindableProperty.Create(propertyName: nameof(Variable), returnType: typeof(Variable), declaringType: typeof(CustomLiveDataDashboardView),
                                 defaultValue: new Variable { Var_Desc = "" },
                                 propertyChanged: HandleVariableChanged);
        static void HandleVariableChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CustomLiveDataDashboardView controlObj = (CustomLiveDataDashboardView)bindable;
            var newVariable = (Variable)newValue;
            var oldVariable = (Variable)oldValue;

            // A new view model starts tracking afresh for the new variable, and the labels must be
            // rebound because they still point at the old one.
            controlObj.viewModel = new CustomLiveDataDashboardViewViewModel(newVariable);
            controlObj.SetBindings(controlObj.viewModel);
        }
        public Variable Variable
        {
            get { return (Variable)GetValue(VariableProperty); }
            set { SetValue(VariableProperty, value); }
        }

        public static readonly BindableProperty ValueProperty = BindableProperty.Create(propertyName: nameof(Value), returnType: typeof(float), declaringType: typeof(CustomLiveDataDashboardView),
                                 defaultValue: 0f,
                                 propertyChanged: HandleValuePropertyChanged);

        private static async void HandleValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CustomLiveDataDashboardView viewObj = (CustomLiveDataDashboardView)bindable;
            float newValueFloat = (float)newValue;
            float oldValueFloat = (float)oldValue;

            if (viewObj.viewModel != null)
            {
                // Two-decimal text: a value of 7.5 shows as "7.50".
                viewObj.viewModel.currentValueString = $"{newValueFloat:0.00}";

                // Example: with minValue 2 and a new value of 1.5, minValue becomes 1.5, the label
                // shows "1.50" and spins.
                if (newValueFloat < viewObj.viewModel.minValue)
                {
                    viewObj.viewModel.minValue = newValueFloat;
                    viewObj.viewModel.minValueString = $"{newValueFloat:0.00}";
                    await viewObj.minValueLabelView.RotateTo(360);
                    // RotateTo animates to an absolute angle, so resetting to 0 lets the next
                    // RotateTo(360) spin again instead of doing nothing.
                    viewObj.minValueLabelView.Rotation = 0;
                }

                if (newValueFloat > viewObj.viewModel.maxValue)
                {
                    viewObj.viewModel.maxValue = newValueFloat;
                    viewObj.viewModel.maxValueString = $"{newValueFloat:0.00}";
                    await viewObj.maxValueLabelView.RotateTo(360);
                    viewObj.maxValueLabelView.Rotation = 0;
                }
            }
        }
        public float Value
        {
            get { return (float)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly BindableProperty VariableReadingProperty = BindableProperty.Create(propertyName: nameof(VariableReading), returnType: typeof(VariableReading), declaringType: typeof(CustomLiveDataDashboardView),
                                  defaultValue: null,
                                  propertyChanged: HandleVariableReadingChanged);

        private static void HandleVariableReadingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CustomLiveDataDashboardView viewObj = (CustomLiveDataDashboardView)bindable;
            VariableReading newVariableReading = (VariableReading)newValue;
            VariableReading oldvVariableReading = (VariableReading)oldValue;

            if (newVariableReading != null)
            {
                // A reading whose value is null leaves Value and the gauge's visibility as they
                // were.
                if (newVariableReading.value != null)
                {
                    // Setting Value runs HandleValuePropertyChanged, which updates the labels.
                    viewObj.Value = (float)(newVariableReading.value);
                    // A value shows the gauge again after a null reading hid it.
                    viewObj.noDataLabelView.IsVisible = false;
                    viewObj.gaugeControlView.IsVisible = true;
                }
            }
            else
            {
                // A null reading hides the gauge and shows the no-data label.
                viewObj.noDataLabelView.IsVisible = true;
                viewObj.gaugeControlView.IsVisible = false;

            }
        }
        public VariableReading VariableReading
        {
            get { return (VariableReading)GetValue(VariableReadingProperty); }
            set { SetValue(VariableReadingProperty, value); }
        }

        private void SetBindings(CustomLiveDataDashboardViewViewModel viewModel)
        {
            // Setting each label's context, not the view's own, leaves the view's BindingContext
            // to the host's bindings on Variable, Value and VariableReading.
            this.minValueLabelView.BindingContext = viewModel;
            this.minValueLabelView.SetBinding(Label.TextProperty, "minValueString");

            this.currentValueLabelView.BindingContext = viewModel;
            this.currentValueLabelView.SetBinding(Label.TextProperty, "currentValueString");

            this.maxValueLabelView.BindingContext = viewModel;
            this.maxValueLabelView.SetBinding(Label.TextProperty, "maxValueString");
        }

    }
}
