using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Jalrevio.Scanner.NeroSimple.ViewModels.Infrastructure;

namespace Jalrevio.Scanner.NeroSimple.CustomViews.ViewModels
{
    /// <summary>
    /// Min, max and current value of one dashboard; min and max start beyond any value, so the
    /// first value sets both.
    /// </summary>
    public class CustomLiveDataDashboardViewViewModel : SimpleViewModel
    {
        private float _minValue = float.MaxValue;
        private float _maxValue = float.MinValue;
        private string _minValueString = AppResources.NODATA;
        private string _maxValueString = AppResources.NODATA;
        private string _currentValueString = AppResources.NODATA;

        /// <summary>
        /// One view model per variable: a new variable starts a fresh range.
        /// </summary>
        public CustomLiveDataDashboardViewViewModel(Variable variable)
        {
        }

        public float minValue { get { return _minValue; } set { SetPropertyValue(ref _minValue, value); } }

        public float maxValue { get { return _maxValue; } set { SetPropertyValue(ref _maxValue, value); } }

        public string minValueString { get { return _minValueString; } set { SetPropertyValue(ref _minValueString, value); } }

        public string maxValueString { get { return _maxValueString; } set { SetPropertyValue(ref _maxValueString, value); } }

        public string currentValueString { get { return _currentValueString; } set { SetPropertyValue(ref _currentValueString, value); } }
    }
}
