/*
 * Watches a cooling temperature reading through the IModuleDiag service and raises an audible
 * overheat alarm. The upper threshold comes from application properties (94 when unset) and the
 * lower one sits one degree below it, giving a hysteresis band. Each readVariable call reads the
 * variable assigned to Variable, updates SystemState, beeps when needed, publishes the reading and
 * waits one second, and the caller repeats it. setOBDReadVariableMode and setOBDDefaultMode switch
 * the diagnostic service between its read-variable and default modes.
 */
using DryIoc;
using static Jalrevio.Scanner.NeroSimple.Abstractions.UIAbstractions;
using Jalrevio.Scanner.NeroSimple.Core.Bluetooth;
using Jalrevio.Scanner.NeroSimple.Core.ModuleDiag;
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.Core.Utils;
using Jalrevio.Scanner.NeroSimple.Utils;
using Jalrevio.Scanner.NeroSimple.ViewModels.Infrastructure;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Jalrevio.Scanner.NeroSimple.Core.Utils.Constants;

namespace Jalrevio.Scanner.NeroSimple.ViewModels.SpecialFunctions
{
    class CoolingFunctionPageViewModel : SimpleViewModel
    {
        VariableReading _variableReading;
        public VariableReading VariableReading
        {
            get { return _variableReading; }
            set
            {
                if (_variableReading != value)
                {
                    _variableReading = value;
                    RaisePropertyChanged(nameof(VariableReading));
                }
            }
        }

        Variable _variable;

        public Variable Variable
        {
            get { return _variable; }
            set
            {
                if (_variable != value)
                {
                    _variable = value;
                    RaisePropertyChanged(nameof(Variable));
                }
            }
        }


        CoolingState _systemState; //0 normal / white , 1 alarm / red
        public CoolingState SystemState
        {
            get { return _systemState; }
            set
            {
                if (this._systemState != value)
                {
                    this._systemState = value;
                    RaisePropertyChanged(nameof(SystemState));
                    RaisePropertyChanged(nameof(this.CoolingStateBackground));
                }
            }
        }

        /// <summary>
        /// Red for any state other than Normal, white for Normal.
        /// </summary>
        public Color CoolingStateBackground
        {
            get
            {
                if (this.SystemState != CoolingState.Normal)
                {
                    return Color.Red;
                }
                return Color.White;
            }
        }
        /// <summary>
        /// Public, but lowThreshold is computed once in the constructor, so changing this field
        /// later does not move the lower bound.
        /// </summary>
        public int highThreshold;
        IModuleDiag _obdii;
        int lowThreshold;
        /// <summary>
        /// Time of the last beep; it is set on entering Overheat before the repeat check ever reads
        /// it.
        /// </summary>
        DateTime lastBeepTimestamp;

        public CoolingFunctionPageViewModel()
        {
            _obdii = App._container.Resolve<IModuleDiag>();

            if (Application.Current.Properties.ContainsKey(CoolingTempWarningKeyName))
            {
                highThreshold = (int)Application.Current.Properties[CoolingTempWarningKeyName];
            }
            else
            {
                highThreshold = 94;
            }

            // With 95, overheat starts only above 95 and ends only below 94, so readings of 94 and
            // 95 keep whichever state is current.
            lowThreshold = highThreshold - 1;
            this.SystemState = CoolingState.Normal;
        }

        public async Task readVariable(System.Threading.CancellationToken ct)
        {
            try
            {
                VariableReading vr;
                try
                {
                    // An InvalidOperationException from the read counts as no reading; other
                    // exceptions, apart from cancellation, reach the caller.
                    vr = await _obdii.readVariableValue(Variable, Constants.OBD_MODE_READ_VARIABLE);
                }
                catch (InvalidOperationException)
                {
                    vr = null;
                }

                if (vr != null)
                {
                    // Example with high 95 and low 94: 96 while Normal switches to Overheat and
                    // beeps, 95 keeps Overheat, and 93 returns to Normal.
                    if (vr.value > this.highThreshold && this.SystemState == CoolingState.Normal)
                    {
                        this.SystemState = CoolingState.Overheat;
                        SoundBartender sb = new SoundBartender();
                        await sb.MakeBeep();
                        this.lastBeepTimestamp = DateTime.Now;

                    }
                    else if (vr.value < this.lowThreshold && this.SystemState == CoolingState.Overheat)
                    {
                        this.SystemState = CoolingState.Normal;
                    }
                    else if (this.SystemState == CoolingState.Overheat)
                    {
                        // While still overheated, the beep repeats once more than 10 seconds have
                        // passed since the previous one.
                        if ((DateTime.Now - this.lastBeepTimestamp).TotalSeconds > 10)
                        {
                            SoundBartender sb = new SoundBartender();
                            await sb.MakeBeep();
                            this.lastBeepTimestamp = DateTime.Now;
                        }
                    }
                }
                // A failed read publishes null, so bound views show no value, while SystemState
                // keeps its last state.
                this.VariableReading = vr;
                // Paces polling at about one second plus read time; ct is not passed here, so a
                // call that has started runs to the end.
                await Task.Delay(1000);
            }
            catch (OperationCanceledException)
            {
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
    }
}
