// Stand-in for Android: the phone's screen. In place of Xamarin.Forms' Android renderers it shows
// the current page as text (a numbered list of what is visible), takes the user's touches as
// commands (tap, type, toggle, pick, back) and shows DisplayAlert dialogs until they are
// answered. It sends Appearing/Disappearing as pages are
// shown and hidden, as the platform's page renderers do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidStandIn
{
    /// <summary>
    /// The running app's screen. Every method may be called from any thread: the work runs on the
    /// app's main thread. Item numbers are those of the current screen (see Items/Render).
    /// </summary>
    public sealed class AppScreen : IDisposable
    {
        private readonly List<ScreenAlert> _alerts = new List<ScreenAlert>();
        private readonly List<Exception> _errors = new List<Exception>();
        private readonly HashSet<NavigationPage> _hooked = new HashSet<NavigationPage>();
        private Application _application;
        private Page _shownMainPage;
        private bool _stopped;
        private bool _finished;

        internal AppScreen(MainLooper looper, Type activityType)
        {
            Looper = looper;
            ActivityType = activityType;
            DataDir = AndroidEnvironment.DataDir;
            looper.UnhandledException += OnUnhandledException;
        }

        internal MainLooper Looper { get; }

        /// <summary>The launcher activity's class.</summary>
        public Type ActivityType { get; }

        /// <summary>The activity instance (MainActivity).</summary>
        public Activity Activity { get; internal set; }

        /// <summary>The app's data folder.</summary>
        public string DataDir { get; }

        /// <summary>The Xamarin.Forms application the activity loaded.</summary>
        public Application Application => _application;

        /// <summary>Exceptions that escaped work on the main thread (on a phone each would close the app).</summary>
        public IReadOnlyList<Exception> Errors { get { lock (_errors) return _errors.ToList(); } }

        /// <summary>True once the app has stopped (quit, Finish, Stop).</summary>
        public bool IsStopped => _stopped;

        /// <summary>Raised (on the main thread) when a dialog opens or closes, a page is shown, an error happens or the app closes.</summary>
        public event Action Changed;

        /// <summary>The dialog on top (the one the user answers), or null.</summary>
        public ScreenAlert PendingAlert => OnMainThread(() => _alerts.LastOrDefault());

        /// <summary>The page shown: the top of the navigation stack.</summary>
        public Page CurrentPage => OnMainThread(TopPage);

        /// <summary>Runs a function on the app's main thread (to look at Xamarin.Forms objects from a test).</summary>
        public T OnMainThread<T>(Func<T> func) => Looper.Invoke(func);

        /// <summary>Runs an action on the app's main thread.</summary>
        public void OnMainThread(Action action) => Looper.Invoke(action);

        /// <summary>The numbered items of the current screen, e.g. "3. button \"Settings\"".</summary>
        public IReadOnlyList<string> Items() => OnMainThread(() => Walk().Items.Select(i => $"{i.Number}. {i.Text}").ToList());

        /// <summary>The number of the first item whose text contains the text (case-insensitive), 0 if none.</summary>
        public int Find(string text) => OnMainThread(() =>
            Walk().Items.FirstOrDefault(i => i.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)?.Number ?? 0);

        /// <summary>The screen as the console prints it: page, numbered items, and the dialog on top.</summary>
        public string Render() => OnMainThread(() => Walk().Text + RenderAlert());

        /// <summary>Taps item n (button, tappable label/image/area, list row, toolbar item). Returns what happened.</summary>
        public string Tap(int n) => Act(n, i => i.Tap, "cannot be tapped");

        /// <summary>Types into entry n: focus, Text = text, Completed, unfocus.</summary>
        public string Type(int n, string text) => Act(n, i => i.Type == null ? null : new Func<string>(() => i.Type(text)), "is not a text field");

        /// <summary>Flips switch/check box n.</summary>
        public string Toggle(int n) => Act(n, i => i.Toggle, "is not a switch");

        /// <summary>Selects entry index of picker n (SelectedIndex = index).</summary>
        public string Pick(int n, int index) => Act(n, i => i.Pick == null ? null : new Func<string>(() => i.Pick(index)), "is not a picker");

        /// <summary>The phone's back button: the page's OnBackButtonPressed, else pop. Returns what happened.</summary>
        public string Back() => OnMainThread(() =>
        {
            if (_alerts.Count > 0) return "A dialog is open: answer it first.";
            var main = _application?.MainPage;
            if (main == null) return "No page is shown.";
            if (main.SendBackButtonPressed()) return "back";
            return "Back on the first page: on a phone Android would close the app here (type quit to leave).";
        });

        /// <summary>Answers the dialog on top with a button's number (1, 2, ...) or text.</summary>
        public string Answer(string answer) => OnMainThread(() =>
        {
            var alert = _alerts.LastOrDefault();
            if (alert == null) throw new InvalidOperationException("No dialog is open.");
            var result = alert.Resolve(answer);
            if (result == null) return $"\"{answer}\" is none of the dialog's buttons.";
            _alerts.Remove(alert);
            RaiseChanged();
            return result;
        });

        /// <summary>Waits (up to timeout, default 10 s) until the condition, run on the main thread, is true.</summary>
        public bool WaitFor(Func<bool> condition, TimeSpan? timeout = null)
        {
            var deadline = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(10));
            while (true)
            {
                if (_stopped) return OnStoppedCondition(condition);
                if (OnMainThread(condition)) return true;
                if (DateTime.UtcNow > deadline) return false;
                Thread.Sleep(50);
            }
        }

        /// <summary>Waits until the rendered screen (dialog included) contains the text.</summary>
        public bool WaitFor(string text, TimeSpan? timeout = null) =>
            WaitFor(() => (Walk().Text + RenderAlert()).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0, timeout);

        /// <summary>Waits until a dialog is open and returns it (null on timeout).</summary>
        public ScreenAlert WaitForAlert(TimeSpan? timeout = null) =>
            WaitFor(() => _alerts.Count > 0, timeout) ? PendingAlert : null;

        private static bool OnStoppedCondition(Func<bool> condition)
        {
            try { return condition(); } catch { return false; }
        }

        /// <summary>Closes the app as Android does when the activity finishes: OnPause, OnStop (Sleep: properties saved), OnDestroy (pages disappear).</summary>
        public void Stop()
        {
            if (_stopped) return;
            try
            {
                if (!Looper.IsStopped) Looper.Invoke(() => Finish(stopLooper: false));
                if (!Looper.IsStopped) Looper.Invoke(() => { });
            }
            finally
            {
                _stopped = true;
                Looper.Stop();
            }
        }

        public void Dispose() => Stop();

        // ---- the platform's part ------------------------------------------------------------

        internal void Finish(bool stopLooper)
        {
            if (_finished) return;
            _finished = true;
            try
            {
                Activity?.OnPause();
                Activity?.OnStop();
                _application?.MainPage?.SendDisappearing();
                Activity?.OnDestroy();
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
                _stopped = true;
                RaiseChanged();
                if (stopLooper) Looper.Post(() => Looper.Stop());
            }
        }

        internal void Attach(Application application)
        {
            if (_application != null) _application.PropertyChanged -= OnApplicationPropertyChanged;
            _application = application;
            application.PropertyChanged += OnApplicationPropertyChanged;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => Open(ScreenAlert.From(args)));
        }

        /// <summary>Shows Application.MainPage (after OnResume): it and its current page appear.</summary>
        internal void ShowMainPage()
        {
            var main = _application?.MainPage;
            if (main == null) return;
            _shownMainPage = main;
            Show(main);
        }

        private void OnApplicationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(Application.MainPage) || _shownMainPage == null) return;
            _shownMainPage.SendDisappearing();
            ShowMainPage();
        }

        private void Show(Page page)
        {
            if (page == null) return;
            Enable(page);
            page.SendAppearing();
            RaiseChanged();
        }

        private static void Hide(Page page) => page?.SendDisappearing();

        /// <summary>Marks pages as having a platform (so their dialogs are sent) and follows their navigation.</summary>
        private void Enable(Page page)
        {
            page.IsPlatformEnabled = true;
            if (page is NavigationPage nav)
            {
                if (_hooked.Add(nav))
                {
                    nav.Pushed += OnPushed;
                    nav.Popped += OnPopped;
                    nav.PoppedToRoot += OnPoppedToRoot;
                }
                foreach (var child in nav.Navigation.NavigationStack) Enable(child);
            }
        }

        private void OnPushed(object sender, NavigationEventArgs e)
        {
            var nav = (NavigationPage)sender;
            var stack = nav.Navigation.NavigationStack;
            if (stack.Count > 1) Hide(stack[stack.Count - 2]);
            Show(e.Page);
        }

        private void OnPopped(object sender, NavigationEventArgs e)
        {
            Hide(e.Page);
            Show(((NavigationPage)sender).CurrentPage);
        }

        private void OnPoppedToRoot(object sender, NavigationEventArgs e)
        {
            if (e is PoppedToRootEventArgs popped)
                foreach (var p in popped.PoppedPages) Hide(p);
            Show(((NavigationPage)sender).CurrentPage);
        }

        private Page TopPage()
        {
            var page = _application?.MainPage;
            return page is NavigationPage nav ? nav.CurrentPage : page;
        }

        private void Open(ScreenAlert alert)
        {
            _alerts.Add(alert);
            RaiseChanged();
        }

        private void OnUnhandledException(Exception ex)
        {
            lock (_errors) _errors.Add(ex);
            RaiseChanged();
        }

        private void RaiseChanged()
        {
            try { Changed?.Invoke(); } catch { }
        }

        // ---- commands ------------------------------------------------------------------------

        private string Act(int n, Func<ScreenItem, Func<string>> pick, string notPossible) => OnMainThread(() =>
        {
            if (_alerts.Count > 0) return "A dialog is open: answer it first.";
            var item = Walk().Items.FirstOrDefault(i => i.Number == n);
            if (item == null) throw new ArgumentOutOfRangeException(nameof(n), $"There is no item {n} on the screen.");
            var action = pick(item);
            if (action == null) return $"Item {n} ({item.Text}) {notPossible}.";
            return action();
        });

        private ScreenText Walk() => new ScreenWalker().Render(TopPage(), _application, this);

        internal string Header()
        {
            var main = _application?.MainPage;
            var pages = main is NavigationPage nav ? nav.Navigation.NavigationStack : new[] { main }.Where(p => p != null).ToList();
            return string.Join(" > ", pages.Select(p => p.GetType().Name));
        }

        private string RenderAlert()
        {
            var alert = _alerts.LastOrDefault();
            var errors = Errors;
            var text = "";
            if (errors.Count > 0)
                text += $"!! {errors.Count} unhandled exception(s) on the main thread (a phone would close the app); last: {errors[errors.Count - 1].GetType().Name}: {errors[errors.Count - 1].Message}{Environment.NewLine}";
            if (_stopped) text += "(the app has closed)" + Environment.NewLine;
            if (alert != null) text += alert.Render();
            return text;
        }
    }
}
