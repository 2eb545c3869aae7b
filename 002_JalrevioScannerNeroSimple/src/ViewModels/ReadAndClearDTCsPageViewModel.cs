/*
 * Reads and clears diagnostic trouble codes through the IModuleDiag service and exposes them as
 * two groups, pending and stored, inside a single collection for binding. The constructor builds
 * both groups once; later reads empty and refill those same instances on the main thread, so
 * anything bound to foundDTCs sees the changes without the collection being replaced. Raw response
 * text from each call is gathered in debugResponseText. The isSearching and isClearing flags act
 * as busy states and keep a read or clear from starting while another of the same kind is running.
 * Every property notification is posted to the main thread.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DryIoc;
using Jalrevio.Scanner.NeroSimple.Core.ModuleDiag;
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.Models;
using Jalrevio.Scanner.NeroSimple.Resources.Localization;
using Jalrevio.Scanner.NeroSimple.ViewModels.Infrastructure;
using Xamarin.Forms;

namespace Jalrevio.Scanner.NeroSimple.ViewModels
{
    internal class ReadAndClearDTCsPageViewModel : INotifyPropertyChanged
    {

        #region Fields

        /// <summary>
        /// Diagnostic service resolved in the constructor; its lastResponse is read right after
        /// each call, so reads of it depend on the order of calls.
        /// </summary>
        IModuleDiag _obdii;
        GroupedDTC _foundPendingDTCs;
        GroupedDTC _foundConfirmedDTCs;
        ObservableCollection<GroupedDTC> _foundDTCs;

        string _debugResponseText;

        /// <summary>
        /// Busy flags that serve both as bound busy indicators and as re-entry guards for
        /// readDTCsAsync and clearDTCs.
        /// </summary>
        bool _isSearching;
        bool _isClearing;

        #endregion
        #region Properties

        public GroupedDTC foundPendingDTCs
        {
            get => _foundPendingDTCs;
            set
            {
                if (_foundPendingDTCs != value)
                {
                    _foundPendingDTCs = value;
                    onPropertyChange();
                    onPropertyChange(nameof(foundConfirmedDTCs));
                }
            }
        }

        public GroupedDTC foundConfirmedDTCs
        {
            get => _foundConfirmedDTCs;
            set
            {
                if (_foundConfirmedDTCs != value)
                {
                    _foundConfirmedDTCs = value;
                    onPropertyChange();
                    onPropertyChange(nameof(foundConfirmedDTCs));
                }
            }
        }

        public ObservableCollection<GroupedDTC> foundDTCs
        {
            get => _foundDTCs;
            set
            {
                if (_foundDTCs != value)
                {
                    _foundDTCs = value;
                    onPropertyChange();
                }
            }
        }

        public string debugResponseText
        {
            get => _debugResponseText;
            set
            {
                if (_debugResponseText != value)
                {
                    _debugResponseText = value;
                    onPropertyChange();
                }
            }
        }

        public bool isSearching
        {
            get => _isSearching;
            set
            {
                if (_isSearching != value)
                {
                    _isSearching = value;
                    onPropertyChange();
                }
            }
        }

        public bool isClearing
        {
            get => _isClearing;
            set
            {
                if (_isClearing != value)
                {
                    _isClearing = value;
                    onPropertyChange();
                }
            }
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructor

        public ReadAndClearDTCsPageViewModel()
        {
            // Property setters are used below, not the fields, so each assignment also raises a
            // change notification.
            this._obdii = App._container.Resolve<IModuleDiag>();

            foundPendingDTCs = new GroupedDTC
            {
                LongName = AppResources.Pending,
                ShortName = AppResources.Pending
            };

            foundConfirmedDTCs = new GroupedDTC
            {
                LongName = AppResources.Stored,
                ShortName = AppResources.Stored
            };

            // Holds the same two group instances as the properties, so filling a group also
            // updates this collection's contents.
            foundDTCs = new ObservableCollection<GroupedDTC>
            {
                foundPendingDTCs,
                foundConfirmedDTCs
            };
        }

        #endregion

        #region Methods
        /// <summary>
        /// Skips the call entirely while a read is running. Two reads run one after the other,
        /// pending first and then stored.
        /// </summary>
        public async Task readDTCsAsync()
        {
            if (isSearching == false)
            {
                isSearching = true;

                debugResponseText = string.Empty;

                var dicDTC = await _obdii.readDTC(searchPendingDTCs: true);   //pending
                // Replaces the text emptied above with the pending response; the stored response
                // is then appended, so both end up in one string.
                debugResponseText = _obdii.lastResponse;

                // A null result leaves the group's previous contents as they were, while a
                // non-null result replaces them.
                if (dicDTC != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Clearing and refilling run together on the main thread, so a bound view
                        // never sees a half-filled group from another thread.
                        foundPendingDTCs.Clear();
                        foreach (var item in dicDTC)
                            foundPendingDTCs.Add(new DTC { DTC_Code = item.Key, DTC_Desc = item.Value });
                    });
                }

                // A variable of its own, since the pending update above may run after this read.
                var dicConfirmedDTC = await _obdii.readDTC(searchPendingDTCs: false);  //current
                debugResponseText += _obdii.lastResponse;

                if (dicConfirmedDTC != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        foundConfirmedDTCs.Clear();
                        foreach (var item in dicConfirmedDTC)
                            foundConfirmedDTCs.Add(new DTC { DTC_Code = item.Key, DTC_Desc = item.Value });
                    });
                }

                // Cleared right after the second read returns, possibly before the queued group
                // updates have run on the main thread.
                isSearching = false;
            }
        }

        public async Task clearDTCs()
        {
            // Guarded only by isClearing, so a clear can start while a read is running.
            if (isClearing == false)
            {
                isClearing = true;

                debugResponseText = string.Empty;

                await _obdii.clearDTC();
                // Shows only the clear's own response, since the text was emptied before the call.
                debugResponseText = _obdii.lastResponse;

                isClearing = false;
            }
        }

        /// <summary>
        /// Does nothing while a read is running, as readDTCsAsync does. After the clear,
        /// isSearching stays on during the 3-second wait so the busy state shows. It is set back to
        /// false just before the read, since readDTCsAsync does nothing while the flag is true.
        /// </summary>
        public async Task clearAndRereadDTCs()
        {
            if (isSearching)
                return;

            await clearDTCs();

            isSearching = true;
            await Task.Delay(3000);
            isSearching = false;

            // Runs with isSearching false, so the guard in readDTCsAsync lets the read through.
            await readDTCsAsync();
        }


        #endregion

        #region Helpers

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed.
        /// </summary>
        void onPropertyChange([CallerMemberName] string name = "")
        {
            try
            {
                // The returned task is not awaited, so the notification may fire after the setter
                // has returned; the catch sees only exceptions thrown while scheduling it.
                Device.InvokeOnMainThreadAsync(() =>
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                });
            }
            catch (Exception)
            {

            }
        }

        #endregion
    }
}
