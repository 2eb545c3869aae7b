/*
 * Backs a page where the user picks plottable variables and sees a one-off reading of each.
 * listSupportedVariablesAsync merges the database's plottable variables with the list the vehicle
 * module reports as supported. It wraps each variable in a SelectableVariable, sorts by id and
 * publishes the list on the UI thread. readVariables then walks that published list, reads each
 * variable with limited retries and stores the reading on its item, reporting progress and poor
 * signal quality through SelectableVariableUpdated. The module's lastResponse text is mirrored
 * into debugResponseText for display.
 */
using System;
using Jalrevio.Scanner.NeroSimple.Core.ModuleDiag;
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.ViewModels.Infrastructure;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Jalrevio.Scanner.NeroSimple.ViewModels
{
    //********************************************************
    //*******                                       **********
    //*******       SelectableVariable VM           **********
    //*******                                       **********
    //********************************************************

    public class SelectableVariable : SimpleViewModel
    {
        /// <summary>
        /// Wraps one Variable with its selection state, whether the module listed it as supported,
        /// and the latest reading shown in the list.
        /// </summary>
        public Variable variable { get; set; }
        bool _selected;
        bool _supportedByECU;
        VariableReading _variableReading;

        public string CheckIcon { get { return "\uDB81\uDD14"; } }

        public bool selected { get { return _selected; } set { if (_selected != value) { _selected = value; RaisePropertyChanged("selected"); } } }
        public bool supportedByECU { get { return _supportedByECU; } set { if (_supportedByECU != value) { _supportedByECU = value; RaisePropertyChanged("supportedByECU"); } } }
        /// <summary>
        /// Also raises variableValueString and textColor, since both are computed from the reading
        /// and have no setters of their own.
        /// </summary>
        public VariableReading variableReading { get { return _variableReading; } set { if (_variableReading != value) { _variableReading = value; RaisePropertyChanged("variableReading"); RaisePropertyChanged("variableValueString"); RaisePropertyChanged("textColor"); } } }
        /// <summary>
        /// A null reading shows a dash; otherwise the value has two decimals, e.g. 0.5 becomes
        /// 0.50.
        /// </summary>
        public string variableValueString
        {
            get
            {
                if (variableReading != null)
                    return string.Format("{0:0.00}", variableReading.value);
                return "-";
            }
        }
        /// <summary>
        /// Dark gray marks an item not yet read or whose last read failed, since a failed read
        /// stores null.
        /// </summary>
        public Color textColor
        {
            get
            {
                if (variableReading != null)
                    return Color.Black;
                return Color.DarkGray;
            }
        }
        /// <summary>
        /// Computed from supportedByECU, which listSupportedVariablesAsync sets when it creates the
        /// item.
        /// </summary>
        public FontAttributes fontAttribute
        {
            get
            {
                if (!supportedByECU)
                    return FontAttributes.None;
                return FontAttributes.Bold;
            }
        }

        public SelectableVariable() { }

    }
    //********************************************************
    //*******                                       **********
    //*******     LiveDataSelectionPage VM          **********
    //*******                                       **********
    //********************************************************

    public class LiveDataSelectionPageViewModel : SimpleViewModel
    {
        IModuleDiag _obdii;

        /// <summary>
        /// Raised for each variable read successfully, and for each invalid read once more than 15
        /// have occurred in one readVariables call. The arguments are
        /// SelectableVariableUpdatedEventArgs.
        /// </summary>
        public event System.EventHandler SelectableVariableUpdated;

        public bool isSearchingAvailableVariables { get { return _isSearchingAvailableVariables; } set { if (_isSearchingAvailableVariables != value) {_isSearchingAvailableVariables = value; RaisePropertyChanged("isSearchingAvailableVariables"); } } }
        bool _isSearchingAvailableVariables;
        public ObservableCollection<SelectableVariable> selectableVariableList { get { return _selectableVariableList; } set { if (_selectableVariableList != value) { _selectableVariableList = value; RaisePropertyChanged("selectableVariableList"); } } }
        ObservableCollection<SelectableVariable> _selectableVariableList;

        public string debugResponseText { get { return _debugResponseText; } set { if (_debugResponseText != value) { _debugResponseText = value; RaisePropertyChanged("debugResponseText"); } } }
        string _debugResponseText;

        public LiveDataSelectionPageViewModel()
        {
            //This grabs a copy of the dependency injection container that knows where the Bluetooth implementation is.
            _obdii = DryIoc.Resolver.Resolve<IModuleDiag>(App._container);
        }

        public async Task listSupportedVariablesAsync()
        {
            // The flag stays true until the UI-thread assignment at the end of this method runs.
            isSearchingAvailableVariables = true;
            debugResponseText = string.Empty;

            // Local list that shadows the property; it is published only once complete, so bound
            // views never see a half-built list.
            ObservableCollection<SelectableVariable> selectableVariableList = new ObservableCollection<SelectableVariable>();

            //Fetch and filter out only the variables that are plottable ("Y")
            List<Variable> tempCollection = await App.Database.fetchAllVariables();
            tempCollection = tempCollection.Where(v => v.Is_Plottable == true).ToList();

            List<Variable> ecuSupportedVars;
            // Any failure from the module leaves an empty supported list, so every variable shows
            // as unsupported. lastResponse is copied in every case.
            try
            {
                ecuSupportedVars = await _obdii.listAvailableVariablesAsync();
                debugResponseText = _obdii.lastResponse;
            }
            catch (InvalidOperationException)
            {
                ecuSupportedVars = new List<Variable>();
                debugResponseText = _obdii.lastResponse;
            }
            catch (System.Exception)
            {
                ecuSupportedVars = new List<Variable>();
                debugResponseText = _obdii.lastResponse;
            }

            foreach (Variable temp in tempCollection)
            {
                bool ecuSupported = false;

                // Contains uses the default equality of Variable, so whether an item matches
                // depends on how Variable defines Equals.
                if (ecuSupportedVars.Contains(temp))
                    ecuSupported = true;

                SelectableVariable tempSel = new SelectableVariable { variable = temp, selected = false, supportedByECU = ecuSupported };
                selectableVariableList.Add(tempSel);
            }

            //Re-Sort the list
            selectableVariableList = new ObservableCollection<SelectableVariable>(selectableVariableList.OrderBy(sv => sv.variable.Variable_Id));
            Device.BeginInvokeOnMainThread(()=> { 
                //Set the local variable to the temp list
                this.selectableVariableList = selectableVariableList;

                isSearchingAvailableVariables = false;
            });
        }

        public async Task readVariables(CancellationToken ct)
        {
            // The module is switched to read mode up front and is not switched back here; calling
            // setOBDDefaultMode is left to the caller.
            setOBDReadVariableMode();

            // Cancellation ends the pass quietly: the caller sees normal completion, and the
            // module stays in read mode.
            try{
                // Counts invalid reads across all variables in this call, capped at 16.
                int countNumberOfInvalidOperationException = 0;
                // Iterates the list published by listSupportedVariablesAsync, so that method and
                // its UI-thread assignment must have finished first. Cancellation is checked only
                // between variables, because readVariableValue is not given the token.
                foreach (SelectableVariable selVariable in selectableVariableList)
                {
                    ct.ThrowIfCancellationRequested();

                    VariableReading variableReading = null;
                    int tries = 0;
                    bool continueTryReading = true;

                    while (continueTryReading) {
                        try {
                            variableReading = await _obdii.readVariableValue(selVariable.variable, "01");
                            continueTryReading = false;

                            // Raised before the reading is stored on the item below, so handlers
                            // still see the item's previous reading.
                            OnSelectableVariableUpdated(new SelectableVariableUpdatedEventArgs { SelectableVariable = selVariable });
                        }
                        catch(InvalidOperationException){
                            // Example: the 16th invalid read raises the count from 15 to 16 and
                            // triggers the message, and every later one keeps it at 16 and
                            // triggers it again. An invalid read is not retried, and the item's
                            // reading becomes null.
                            if (countNumberOfInvalidOperationException <= 15)
                            {
                                countNumberOfInvalidOperationException++;
                            }
                            //This handles more and more bad data and at some point tells the user the signal to noise
                            //ratio isn't great
                            if (countNumberOfInvalidOperationException > 15)
                            {

                                OnSelectableVariableUpdated(new SelectableVariableUpdatedEventArgs { ShowLowQualityMessage = true });
                            }
                            continueTryReading = false;
                        }
                        catch (System.Exception ex)
                        {
                            // Other exceptions are retried. After the third failure for the same
                            // variable, the wrapped exception ends the whole pass and remaining
                            // items keep their old readings.
                            tries++;
                            if (tries >= 3)
                            {
                                continueTryReading = false;
                                throw new System.Exception("Problem reading variable: \"" + selVariable.variable.Variable_Id + ": " + selVariable.variable.Var_Desc + "\". " + System.Environment.NewLine + "OBD last response: |" + _obdii.lastResponse + "|", ex);
                            }
                        }
                    }

                    selVariable.variableReading = variableReading;
                    // Mirrors the module's last raw response after every variable.
                    debugResponseText = _obdii.lastResponse;

                    //Clear the temp for no reading
                    variableReading = null;
                }
            }
            catch (System.OperationCanceledException){}
        }

        /// <summary>
        /// Only unselects items; readings and support flags are kept.
        /// </summary>
        public void clearSelectedVariables()
        {
            for (int i = 0; i < selectableVariableList.Count; i++)
            {
                selectableVariableList[i].selected = false;
            }
        }

        public void setOBDReadVariableMode()
        {
            _obdii.setOBDMode(OBDModeEnum.readVariableMode);
        }
        public void setOBDDefaultMode()
        {
            _obdii.setOBDMode(OBDModeEnum.defaultMode);
        }

        /// <summary>
        /// Takes plain EventArgs, so handlers must cast to SelectableVariableUpdatedEventArgs; the
        /// null check skips raising the event when no handler is attached.
        /// </summary>
        protected virtual void OnSelectableVariableUpdated(System.EventArgs e)
        {
            SelectableVariableUpdated?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Either SelectableVariable is set for a successful read, or ShowLowQualityMessage is true and
    /// SelectableVariable is left null.
    /// </summary>
    public class SelectableVariableUpdatedEventArgs : System.EventArgs
    {
        public SelectableVariable SelectableVariable { get; set; }
        public bool ShowLowQualityMessage { get; set; }
    }
}
