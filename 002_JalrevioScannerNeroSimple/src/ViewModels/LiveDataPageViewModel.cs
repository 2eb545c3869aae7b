/*
 * Reads a fixed list of OBD variables one by one and publishes the results for a list view. The
 * constructor fills the reading and text collections with one placeholder per variable, so rows
 * line up by index before the first read. Each readVariables call collects fresh readings and
 * formatted strings into new collections. It then replaces the bound collections on the UI thread,
 * which raises change notifications through the property setters. The two mode methods switch the
 * shared diagnostic module between variable-reading and default modes.
 */
using Jalrevio.Scanner.NeroSimple.Core.ModuleDiag;
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.Models;
using Jalrevio.Scanner.NeroSimple.ViewModels.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Jalrevio.Scanner.NeroSimple.ViewModels
{
    internal class LiveDataPageViewModel : SimpleViewModel
    {
        IModuleDiag _obdii;
        public ObservableCollection<Variable> variablesToPoll { get { return _variablesToPoll; } set { if (_variablesToPoll != value) { _variablesToPoll = value; RaisePropertyChanged("variablesToPoll"); } } }
        ObservableCollection<Variable> _variablesToPoll;
        public ObservableCollection<VariableReading> variableReadings { get { return _variableReadings; } set { if (_variableReadings != value) { _variableReadings = value; RaisePropertyChanged("variableReadings"); } } }
        ObservableCollection<VariableReading> _variableReadings;
        public ObservableCollection<string> valuesWithEngUnits { get { return _valuesWithEngUnits; } set { if (_valuesWithEngUnits != value) { _valuesWithEngUnits = value; RaisePropertyChanged("valuesWithEngUnits"); } } }
        ObservableCollection<string> _valuesWithEngUnits;
        /// <summary>
        /// Stays empty: the constructor creates it empty and readVariables replaces it with another
        /// empty collection.
        /// </summary>
        public ObservableCollection<ObservableCollection<Xamarin.Forms.Entry>> entriesForCharts { get { return _entriesForCharts; } set { if (_entriesForCharts != value) { _entriesForCharts = value; RaisePropertyChanged("entriesForCharts"); } } }
        ObservableCollection<ObservableCollection<Xamarin.Forms.Entry>> _entriesForCharts;

        public LiveDataPageViewModel(List<Variable> variablesToPoll)
        {
            _obdii = DryIoc.Resolver.Resolve<IModuleDiag>(App._container);

            this.variablesToPoll = new ObservableCollection<Variable>(variablesToPoll);
            variableReadings = new ObservableCollection<VariableReading>();
            valuesWithEngUnits = new ObservableCollection<string>();
            entriesForCharts = new ObservableCollection<ObservableCollection<Xamarin.Forms.Entry>>();
            for (int i = 0; i < variablesToPoll.Count; i++)
            {
                // Placeholders with value 0 and an empty string, index-matched to variablesToPoll.
                variableReadings.Add(new VariableReading { value = 0 });
                valuesWithEngUnits.Add(String.Empty);
            }
        }

        /// <summary>
        /// Loops through the list of variables that the user selected in the previous page, and reads each value
        /// from the ECU one after another. The readings are then collectively put back into the observable
        /// collections that the listview is bound to.
        /// </summary>
        public async Task readVariables()
        {
            ObservableCollection<VariableReading> tempList = new ObservableCollection<VariableReading>();
            ObservableCollection<string> tempListValues = new ObservableCollection<string>();
            ObservableCollection<ObservableCollection<Xamarin.Forms.Entry>> tempChartEntries = new ObservableCollection<ObservableCollection<Xamarin.Forms.Entry>>();


            // Reads run sequentially, each awaited before the next. Only InvalidOperationException
            // is absorbed; any other exception stops the loop and leaves the bound collections
            // unchanged.
            for (int i = 0; i < variablesToPoll.Count; i++)
            {
                VariableReading readingAttempt;
                try
                {
                    readingAttempt = await _obdii.readVariableValue(variablesToPoll[i], "01");
                }
                catch (InvalidOperationException)
                {
                    readingAttempt = null;
                }
                
                // A failed read adds null, which keeps indexes aligned with variablesToPoll.
                tempList.Add(readingAttempt);

                if (readingAttempt == null)
                {
                    tempListValues.Add("NO DATA");
                }
                else
                {
                    // Two decimals plus the unit, e.g. 13.8 with unit V gives 13.80 V.
                    tempListValues.Add(string.Format("{0:0.00} {1}", readingAttempt.value, variablesToPoll[i].Eng_Unit));
                }
            }

            // The swap is queued rather than awaited, so the returned task can complete before the
            // UI sees the new values. Clearing first notifies views still bound to the old
            // collection, and assigning through the property raises the change event because the
            // reference differs.
            Device.BeginInvokeOnMainThread(()=> {
                variableReadings.Clear();
                variableReadings = tempList;

                valuesWithEngUnits.Clear();
                valuesWithEngUnits = tempListValues;

                entriesForCharts.Clear();
                entriesForCharts = tempChartEntries;
            });
        }

        /// <summary>
        /// Delegates to the shared module. readVariables never sets the mode itself, so the caller
        /// decides when to switch.
        /// </summary>
        public void setOBDReadVariableMode()
        {
            _obdii.setOBDMode(OBDModeEnum.readVariableMode);
        }
        public void setOBDDefaultMode()
        {
            _obdii.setOBDMode(OBDModeEnum.defaultMode);
        }
    }
}
