using System;
using System.Diagnostics.CodeAnalysis;
using Jalrevio.Scanner.NeroSimple.Abstractions.Core;
using Jalrevio.Scanner.NeroSimple.Abstractions.OxyPlotTools;
using Jalrevio.Scanner.NeroSimple.ClassicSounds;
using Jalrevio.Scanner.NeroSimple.CustomViews;
using Jalrevio.Scanner.NeroSimple.ViewModels;
using Xamarin.Forms.Xaml;

namespace Jalrevio.Scanner.NeroSimple.Pages
{
	[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class JalrevioSensorReadingPage
	{
		public JalrevioSensorReadingPage()
		{
			InitializeComponent();
			// ApplyBindings must run after InitializeComponent, because the named controls it
			// binds only exist once the XAML has been loaded.
			ApplyBindings();

			// These delegates are stored on the application, so each new instance of this page
			// replaces the capture targets set by the previous one. Screenshots go to the cache
			// directory.
			Application.Current.SaveGaugesPageScreenshotFunc
				= async () => await CustomScreenCapture.TakeAndSaveScreenShot(GaugesPageLayoutGrid,
					Xamarin.Essentials.FileSystem.CacheDirectory);

			Application.Current.SavePlotPageScreenshotFunc
				= async () => await CustomScreenCapture.TakeAndSaveScreenShot(PlotLayoutGrid,
					Xamarin.Essentials.FileSystem.CacheDirectory);


			////////////////////////////////////////// Alarm Dash Button //////////////////////////////////////////

			// If Alarms are configured, then add the tap feature for muting
			PressureMeterDash.Tapped += (sender, args) =>
			{
				// Take care of Alarm Dash first (mute if tapped by user)
				if (((PressureMeterDash.Model?.SensorReading?.HarderMin ?? SensorReading.DefaultMinimum) != SensorReading.DefaultMinimum)
					|| ((PressureMeterDash.Model?.SensorReading?.HarderMax ?? SensorReading.DefaultMaximum) != SensorReading.DefaultMaximum)
					|| ((PressureMeterDash.Model?.SensorReading?.SofterMin ?? SensorReading.DefaultMinimum) != SensorReading.DefaultMinimum)
					|| ((PressureMeterDash.Model?.SensorReading?.SofterMax ?? SensorReading.DefaultMaximum) != SensorReading.DefaultMaximum)
					)
				{
					// Muting only happens when at least one of the four limits differs from its
					// default. A null Model or SensorReading falls back to the default, so it
					// counts as having no alarm configured and a tap does nothing. The IsMuted
					// guard makes repeated taps do nothing once muted.
					if (!MyMonkey.IsMuted())
					{
						MyMonkey.Mute();
						// The order matters. Mute first, then record the app-wide state, then push
						// the state to the dash so it shows what was just set.
						Application.Current.AlarmMuteState = MyMonkey.MuteStateMute;
						PressureMeterDash.SetAlarmMuteState(MyMonkey.GetMuteState());
					}
				}
			};
			// This follows the same rule as the pressure dash: it mutes only if limits are
			// configured and the alarm is not already muted.
			FlowMeterFS150ADash.Tapped += (sender, args) =>
			{
				// Take care of Alarm Dash first (mute if tapped by user)
				if (((FlowMeterFS150ADash.Model?.SensorReading?.HarderMin ?? SensorReading.DefaultMinimum) != SensorReading.DefaultMinimum)
					|| ((FlowMeterFS150ADash.Model?.SensorReading?.HarderMax ?? SensorReading.DefaultMaximum) != SensorReading.DefaultMaximum)
					|| ((FlowMeterFS150ADash.Model?.SensorReading?.SofterMin ?? SensorReading.DefaultMinimum) != SensorReading.DefaultMinimum)
					|| ((FlowMeterFS150ADash.Model?.SensorReading?.SofterMax ?? SensorReading.DefaultMaximum) != SensorReading.DefaultMaximum)
					)
				{
					if (!MyMonkey.IsMuted())
					{
						MyMonkey.Mute();
						Application.Current.AlarmMuteState = MyMonkey.MuteStateMute;
						FlowMeterFS150ADash.SetAlarmMuteState(MyMonkey.GetMuteState());
					}
				}
			};
			// This follows the same rule as the pressure dash: it mutes only if limits are
			// configured and the alarm is not already muted.
			AlcoholPercentageDash.Tapped += (sender, args) =>
			{
				// Take care of Alarm Dash first (mute if tapped by user)
				if (((AlcoholPercentageDash.Model?.SensorReading?.HarderMin ?? SensorReading.DefaultMinimum) != SensorReading.DefaultMinimum)
					|| ((AlcoholPercentageDash.Model?.SensorReading?.HarderMax ?? SensorReading.DefaultMaximum) != SensorReading.DefaultMaximum)
					|| ((AlcoholPercentageDash.Model?.SensorReading?.SofterMin ?? SensorReading.DefaultMinimum) != SensorReading.DefaultMinimum)
					|| ((AlcoholPercentageDash.Model?.SensorReading?.SofterMax ?? SensorReading.DefaultMaximum) != SensorReading.DefaultMaximum)
					)
				{
					if (!MyMonkey.IsMuted())
					{
						MyMonkey.Mute();
						Application.Current.AlarmMuteState = MyMonkey.MuteStateMute;
						AlcoholPercentageDash.SetAlarmMuteState(MyMonkey.GetMuteState());
					}
				}
			};
			// This follows the same rule as the pressure dash: it mutes only if limits are
			// configured and the alarm is not already muted.
			HighPressureDash.Tapped += (sender, args) =>
			{
				// Take care of Alarm Dash first (mute if tapped by user)
				if (((HighPressureDash.Model?.SensorReading?.HarderMin ?? SensorReading.DefaultMinimum) != SensorReading.DefaultMinimum)
					|| ((HighPressureDash.Model?.SensorReading?.HarderMax ?? SensorReading.DefaultMaximum) != SensorReading.DefaultMaximum)
					|| ((HighPressureDash.Model?.SensorReading?.SofterMin ?? SensorReading.DefaultMinimum) != SensorReading.DefaultMinimum)
					|| ((HighPressureDash.Model?.SensorReading?.SofterMax ?? SensorReading.DefaultMaximum) != SensorReading.DefaultMaximum)
					)
				{
					if (!MyMonkey.IsMuted())
					{
						MyMonkey.Mute();
						Application.Current.AlarmMuteState = MyMonkey.MuteStateMute;
						HighPressureDash.SetAlarmMuteState(MyMonkey.GetMuteState());
					}
				}
			};

			// If the plot is tapped, then its mute button becomes active ONLY if 1 or more plots are alarming  
			PressureOxyLinePlotView.Tapped += (sender, args) =>
			{
				// The check covers all four plots, so tapping any plot refreshes its own mute
				// display even when only another plot is alarming. This handler does not mute. It
				// only reflects the current state.
				if (OxyLinePlotTool.IsAnyPlotAlarming(
					PressureOxyLinePlotView,
					FlowMeterFS150AOxyLinePlotView ,
					AlcoholPercentageOxyLinePlotView,
					HighPressureOxyLinePlotView))
				{
					PressureOxyLinePlotView.SetAlarmMuteState(MyMonkey.GetMuteState());
				}
			};
			FlowMeterFS150AOxyLinePlotView.Tapped += (sender, args) =>
			{
				if (OxyLinePlotTool.IsAnyPlotAlarming(
					PressureOxyLinePlotView,
					FlowMeterFS150AOxyLinePlotView ,
					AlcoholPercentageOxyLinePlotView,
					HighPressureOxyLinePlotView))
				{
					FlowMeterFS150AOxyLinePlotView.SetAlarmMuteState(MyMonkey.GetMuteState());
				}
			};
			AlcoholPercentageOxyLinePlotView.Tapped += (sender, args) =>
			{
				if (OxyLinePlotTool.IsAnyPlotAlarming(
					PressureOxyLinePlotView,
					FlowMeterFS150AOxyLinePlotView ,
					AlcoholPercentageOxyLinePlotView,
					HighPressureOxyLinePlotView))
				{
					AlcoholPercentageOxyLinePlotView.SetAlarmMuteState(MyMonkey.GetMuteState());
				}
			};
			HighPressureOxyLinePlotView.Tapped += (sender, args) =>
			{
				if (OxyLinePlotTool.IsAnyPlotAlarming(
					PressureOxyLinePlotView,
					FlowMeterFS150AOxyLinePlotView ,
					AlcoholPercentageOxyLinePlotView,
					HighPressureOxyLinePlotView))
				{
					HighPressureOxyLinePlotView.SetAlarmMuteState(MyMonkey.GetMuteState());
				}
			};
		}

		/// <summary>
		/// The cast throws if BindingContext holds some other type, and yields null if
		/// BindingContext is null.
		/// </summary>
		public JalrevioSensorReadingPageViewModel ViewModel => (JalrevioSensorReadingPageViewModel) BindingContext;

		// Bindings of the named controls to the page view model
		private void ApplyBindings()
		{
			// Both toolbar buttons run the same toggle command. Each one is visible only in the
			// mode it switches away from.
			plotViewToolbarButton.SetBinding(Xamarin.Forms.Button.CommandProperty,
				new Xamarin.Forms.Binding(nameof(JalrevioSensorReadingPageViewModel.ToggleGaugeAndPlotModes)));
			plotViewToolbarButton.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty,
				new Xamarin.Forms.Binding(nameof(JalrevioSensorReadingPageViewModel.IsGaugeMode)));

			gaugeViewToolbarButton.SetBinding(Xamarin.Forms.Button.CommandProperty,
				new Xamarin.Forms.Binding(nameof(JalrevioSensorReadingPageViewModel.ToggleGaugeAndPlotModes)));
			gaugeViewToolbarButton.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty,
				new Xamarin.Forms.Binding(nameof(JalrevioSensorReadingPageViewModel.IsPlotMode)));

			copyButton.SetBinding(Xamarin.Forms.Button.CommandProperty,
				new Xamarin.Forms.Binding(nameof(JalrevioSensorReadingPageViewModel.CopyToClipboardAction)));

			playPauseButton.SetBinding(Xamarin.Forms.Button.CommandProperty,
				new Xamarin.Forms.Binding(nameof(JalrevioSensorReadingPageViewModel.ToggleAcquisitionCommand)));

			// This path is a plain string rather than nameof, so renaming JalrevioSensorReader or
			// MessageHistory breaks it silently at runtime.
			messageHistoryLabel.SetBinding(Xamarin.Forms.Label.TextProperty,
				new Xamarin.Forms.Binding("JalrevioSensorReader.MessageHistory"));

			// Variables[i] and VarReadings[i] must stay in the same order as the dashes, 0 to 3.
			// The first three dashes share GaugeVisibilityList[0] and the high pressure dash uses
			// index 1. Indexed paths resolve at runtime, so a list that is too short leaves the
			// property unbound without a compile error.
			PressureMeterDash.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Xamarin.Forms.Binding("GaugeVisibilityList[0]"));
			PressureMeterDash.SetBinding(CustomLiveDataDashboardView.VariableProperty, new Xamarin.Forms.Binding("Variables[0]"));
			PressureMeterDash.SetBinding(CustomLiveDataDashboardView.ModelProperty, new Xamarin.Forms.Binding("VarReadings[0]"));

			FlowMeterFS150ADash.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Xamarin.Forms.Binding("GaugeVisibilityList[0]"));
			FlowMeterFS150ADash.SetBinding(CustomLiveDataDashboardView.VariableProperty, new Xamarin.Forms.Binding("Variables[1]"));
			FlowMeterFS150ADash.SetBinding(CustomLiveDataDashboardView.ModelProperty, new Xamarin.Forms.Binding("VarReadings[1]"));

			AlcoholPercentageDash.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Xamarin.Forms.Binding("GaugeVisibilityList[0]"));
			AlcoholPercentageDash.SetBinding(CustomLiveDataDashboardView.VariableProperty, new Xamarin.Forms.Binding("Variables[2]"));
			AlcoholPercentageDash.SetBinding(CustomLiveDataDashboardView.ModelProperty, new Xamarin.Forms.Binding("VarReadings[2]"));

			HighPressureDash.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Xamarin.Forms.Binding("GaugeVisibilityList[1]"));
			HighPressureDash.SetBinding(CustomLiveDataDashboardView.VariableProperty, new Xamarin.Forms.Binding("Variables[3]"));
			HighPressureDash.SetBinding(CustomLiveDataDashboardView.ModelProperty, new Xamarin.Forms.Binding("VarReadings[3]"));
		}
	}
}
