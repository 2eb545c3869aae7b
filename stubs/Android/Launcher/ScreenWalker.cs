// Stand-in for Android: what the phone's screen would show of a Xamarin.Forms page, as text. It
// walks the visible elements (IsVisible down the tree) of the page, its title bar view and its
// toolbar items, and lists them numbered: labels, buttons (enabled or not), entries, switches,
// pickers, list views through their templates and groups, images (and whether their resource is
// found), activity indicators, plots (OxyPlot PlotView: title and last points) and gauges.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using OxyPlot;
using OxyPlot.Series;
using Xamarin.Forms;
using Element = Xamarin.Forms.Element;

namespace AndroidStandIn
{
    internal sealed class ScreenItem
    {
        public int Number;
        public string Text;
        public Func<string> Tap;
        public Func<string, string> Type;
        public Func<string> Toggle;
        public Func<int, string> Pick;
    }

    internal sealed class ScreenText
    {
        public string Text;
        public List<ScreenItem> Items;
    }

    internal sealed class ScreenWalker
    {
        private const int PointsShown = 3;
        private readonly List<ScreenItem> _items = new List<ScreenItem>();
        private readonly StringBuilder _sb = new StringBuilder();

        public ScreenText Render(Page page, Application app, AppScreen screen)
        {
            if (page == null)
            {
                _sb.AppendLine("(no page is shown)");
                return new ScreenText { Text = _sb.ToString(), Items = _items };
            }
            _sb.AppendLine($"=== {screen.Header()} ===");
            var title = page.Title;
            var nav = page.Parent as NavigationPage;
            bool hasBar = nav != null && NavigationPage.GetHasNavigationBar(page);
            if (hasBar)
            {
                var back = nav.Navigation.NavigationStack.Count > 1 && NavigationPage.GetHasBackButton(page) ? "<- " : "";
                _sb.AppendLine($"title bar: {back}\"{title}\"");
                var titleView = NavigationPage.GetTitleView(page);
                if (titleView != null) Walk(titleView, 1, null);
            }
            else if (!string.IsNullOrEmpty(title))
            {
                _sb.AppendLine($"title: \"{title}\"");
            }
            if (page.IsBusy) _sb.AppendLine("(busy)");
            _sb.AppendLine("---");
            Walk(page, 0, null);
            return new ScreenText { Text = _sb.ToString(), Items = _items };
        }

        private ScreenItem Add(int depth, string text)
        {
            var item = new ScreenItem { Number = _items.Count + 1, Text = text };
            _items.Add(item);
            _sb.Append($"{item.Number,3}. ").Append(new string(' ', depth * 2)).AppendLine(text);
            return item;
        }

        private void Line(int depth, string text) =>
            _sb.Append("     ").Append(new string(' ', depth * 2)).AppendLine(text);

        private void Walk(Element element, int depth, Func<string> inheritedTap)
        {
            if (element == null) return;
            // Only IsVisible hides an element here; a phone also leaves out what has zero opacity
            // or size, is clipped, or is scrolled out of view, so this list can show more than the
            // screen would.
            if (element is VisualElement ve && !ve.IsVisible) return;
            var view = element as View;
            var ownTap = TapOf(view);
            var tap = ownTap ?? inheritedTap;
            string tapMark = tap != null ? " (tappable)" : "";

            switch (element)
            {
                case Label label:
                    Add(depth, $"label \"{LabelText(label)}\"{tapMark}{(tap != null ? Disabled(label) : "")}").Tap = tap;
                    return;
                case Button button:
                    AddButton(depth, button, button.Text);
                    return;
                case Entry entry:
                    AddTextField(depth, "entry", entry, entry.Placeholder, () => entry.Text, t => entry.Text = t, () => entry.SendCompleted());
                    return;
                case Switch sw:
                    Add(depth, $"switch {(sw.IsToggled ? "on" : "off")}{Disabled(sw)}").Toggle = () =>
                    {
                        if (!sw.IsEnabled) return "the switch is disabled: nothing happens.";
                        sw.IsToggled = !sw.IsToggled;
                        return $"switch now {(sw.IsToggled ? "on" : "off")}";
                    };
                    return;
                case Picker picker:
                    AddPicker(depth, picker);
                    return;
                case ListView list:
                    AddList(depth, list);
                    return;
                case Image image:
                    Add(depth, $"image {DescribeImage(image.Source)}{tapMark}{(tap != null ? Disabled(image) : "")}").Tap = tap;
                    return;
                case ActivityIndicator indicator:
                    Add(depth, $"activity indicator {(indicator.IsRunning ? "running" : "stopped")}");
                    return;
                case ProgressBar bar:
                    Add(depth, $"progress bar {bar.Progress.ToString("P0", CultureInfo.InvariantCulture)}");
                    return;
            }

            if (IsPlot(element))
            {
                AddPlot(depth, (View)element);
                return;
            }

            int childDepth = depth;
            if (IsGauge(element))
            {
                Add(depth, $"gauge {element.GetType().Name}: {GaugeValues(element)}{tapMark}").Tap = tap;
                childDepth = depth + 1;
            }
            else if (ownTap != null && !(element is Page))
            {
                Add(depth, $"tappable {element.GetType().Name}{Disabled(view)}").Tap = ownTap;
                childDepth = depth + 1;
            }
            else if (element is ContentView && IsAppType(element))
            {
                Line(depth, $"[{element.GetType().Name}]");
                childDepth = depth + 1;
            }

            foreach (var child in Children(element)) Walk(child, childDepth, tap);
        }

        private static IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case ContentPage page: return new Element[] { page.Content };
                case ScrollView scroll: return new Element[] { scroll.Content };
                case ContentView content: return new Element[] { content.Content };
                case Grid grid:
                    return grid.Children.Select((c, i) => (c, i))
                        .OrderBy(x => Grid.GetRow(x.c)).ThenBy(x => Grid.GetColumn(x.c)).ThenBy(x => x.i)
                        .Select(x => (Element)x.c).ToList();
                case Layout<View> layout: return layout.Children.ToList();
                default: return ((IElementController)element).LogicalChildren.ToList();
            }
        }

        private void AddButton(int depth, VisualElement button, string text)
        {
            Add(depth, $"button \"{text}\"{Disabled(button)}").Tap = () =>
            {
                if (!button.IsEnabled) return $"button \"{text}\" is disabled: nothing happens.";
                var controller = (IButtonController)button;
                controller.SendPressed();
                controller.SendReleased();
                controller.SendClicked();
                return $"tapped button \"{text}\"";
            };
        }

        private void AddTextField(int depth, string kind, InputView field, string placeholder, Func<string> get, Action<string> set, Action completed)
        {
            var hint = string.IsNullOrEmpty(placeholder) ? "" : $" [{placeholder}]";
            var readOnly = field.IsReadOnly ? " (read-only)" : "";
            // On a phone, text arrives key by key, each key changing Text, and Completed fires
            // only when the keyboard's done key is pressed; here the whole text is set at once,
            // Completed always follows, and focus is set only around the change.
            Add(depth, $"{kind}{hint} \"{get()}\"{Disabled(field)}{readOnly}").Type = text =>
            {
                if (!field.IsEnabled || field.IsReadOnly) return $"the {kind} cannot be edited: nothing happens.";
                SetFocused(field, true);
                set(text);
                completed();
                SetFocused(field, false);
                return $"typed \"{text}\"";
            };
        }

        private static void SetFocused(VisualElement element, bool focused) =>
            ((IVisualElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);

        private void AddPicker(int depth, Picker picker)
        {
            var items = picker.Items.ToList();
            var index = picker.SelectedIndex;
            var selected = index >= 0 && index < items.Count ? $"\"{items[index]}\"" : "nothing";
            Add(depth, $"picker \"{picker.Title}\": {selected} selected ({items.Count} items){Disabled(picker)}").Pick = i =>
            {
                if (!picker.IsEnabled) return "the picker is disabled: nothing happens.";
                if (i < 0 || i >= picker.Items.Count) return $"the picker has no item {i} (0..{picker.Items.Count - 1}).";
                // On a phone, a picker opens a dialog listing its items to choose from; here the
                // index is set directly with no dialog, and an index out of range is refused with
                // a message.
                picker.SelectedIndex = i;
                return $"picked \"{picker.Items[i]}\"";
            };
            for (int i = 0; i < items.Count; i++)
                Line(depth + 1, $"{(i == index ? "*" : " ")} [{i}] {items[i]}");
        }

        private void AddList(int depth, ListView list)
        {
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            // Every row is listed here, while Android's list view lays out only the rows that fit
            // on the screen and the user must scroll to reach the rest.
            Line(depth, list.IsGroupingEnabled ? $"list ({templated.Count} groups):" : $"list ({templated.Count} rows):");
            if (list.Header is View header) Walk(header, depth + 1, null);
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    Line(depth + 1, $"group \"{CellSummary(group.HeaderContent)}\":");
                    for (int i = 0; i < group.Count; i++)
                    {
                        int gi = g, ii = i;
                        var cell = group[i];
                        AddRow(depth + 2, list, cell, () => list.NotifyRowTapped(gi, ii, cell));
                    }
                }
            }
            else
            {
                for (int i = 0; i < templated.Count; i++)
                {
                    int ii = i;
                    var cell = templated[i];
                    AddRow(depth + 1, list, cell, () => list.NotifyRowTapped(ii, cell));
                }
            }
            if (list.Footer is View footer) Walk(footer, depth + 1, null);
        }

        private void AddRow(int depth, ListView list, Cell cell, Action tapped)
        {
            var selected = list.SelectedItem != null && Equals(list.SelectedItem, cell.BindingContext) ? " (selected)" : "";
            var row = Add(depth, $"row \"{CellSummary(cell)}\"{selected}{(cell.IsEnabled ? "" : " (disabled)")}");
            row.Tap = () =>
            {
                if (!cell.IsEnabled || !list.IsEnabled) return "the row is disabled: nothing happens.";
                tapped();
                return $"tapped row \"{CellSummary(cell)}\"";
            };
            switch (cell)
            {
                case SwitchCell sc:
                    row.Toggle = () => { sc.On = !sc.On; return $"switch now {(sc.On ? "on" : "off")}"; };
                    break;
                case EntryCell ec:
                    row.Type = text => { ec.Text = text; ec.SendCompleted(); return $"typed \"{text}\""; };
                    break;
                case ViewCell vc:
                    // The row's own controls (buttons, switches, entries, pickers) get numbers too.
                    WalkControls(vc.View, depth + 1);
                    break;
            }
        }

        /// <summary>The interactive elements inside a row's view (its texts are in the row's summary).</summary>
        private void WalkControls(Element element, int depth)
        {
            if (element == null) return;
            if (element is VisualElement ve && !ve.IsVisible) return;
            switch (element)
            {
                case Button _:
                case Entry _:
                case Switch _:
                case Picker _:
                    Walk(element, depth, null);
                    return;
                case Label _:
                case Image _:
                    if (TapOf((View)element) != null) Walk(element, depth, null);
                    return;
            }
            if (IsPlot(element) || IsGauge(element)) { Walk(element, depth, null); return; }
            foreach (var child in Children(element)) WalkControls(child, depth);
        }

        private static string CellSummary(Cell cell)
        {
            switch (cell)
            {
                case null: return "";
                case ViewCell vc:
                    var texts = new List<string>();
                    CollectTexts(vc.View, texts);
                    return string.Join(" | ", texts);
                default: return cell.GetType().Name;
            }
        }

        private static void CollectTexts(Element element, List<string> texts)
        {
            if (element == null) return;
            if (element is VisualElement ve && !ve.IsVisible) return;
            switch (element)
            {
                case Label l: if (!string.IsNullOrEmpty(LabelText(l))) texts.Add(LabelText(l)); return;
                case Button b: texts.Add($"[{b.Text}]"); return;
                case Switch s: texts.Add(s.IsToggled ? "(on)" : "(off)"); return;
                case Entry e: texts.Add($"<{e.Text}>"); return;
                case Image i: texts.Add("image " + DescribeImage(i.Source)); return;
                case ActivityIndicator a: if (a.IsRunning) texts.Add("(busy)"); return;
            }
            if (IsGauge(element)) texts.Add($"{element.GetType().Name}: {GaugeValues(element)}");
            foreach (var child in Children(element)) CollectTexts(child, texts);
        }

        private static string LabelText(Label label) =>
            label.FormattedText != null ? label.FormattedText.ToString() : label.Text ?? "";

        private static string Disabled(VisualElement element) => element != null && !element.IsEnabled ? " (disabled)" : "";

        private static Func<string> TapOf(View view)
        {
            if (view == null) return null;
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (taps.Count == 0) return null;
            return () =>
            {
                if (!view.IsEnabled) return $"the {view.GetType().Name} is disabled: nothing happens.";
                // Every tap recognizer fires on one tap here, whatever its NumberOfTapsRequired;
                // on a device, a recognizer that needs two taps fires only on a double tap.
                foreach (var tap in taps) tap.SendTapped(view);
                return $"tapped {view.GetType().Name}";
            };
        }

        // ---- images ----------------------------------------------------------------------------

        internal static string DescribeImage(ImageSource source)
        {
            switch (source)
            {
                case null: return "(no source)";
                case FileImageSource file: return $"file \"{file.File}\"";
                case UriImageSource uri: return $"uri \"{uri.Uri}\"";
                case FontImageSource font: return $"font glyph \"{font.Glyph}\"";
                case StreamImageSource stream:
                    var name = FindString(stream.Stream, 0) ?? "stream";
                    return $"resource \"{name}\" {(OpensStream(stream) ? "found" : "NOT FOUND")}";
                default: return source.GetType().Name;
            }
        }

        private static bool OpensStream(StreamImageSource source)
        {
            try
            {
                var task = source.Stream?.Invoke(CancellationToken.None);
                if (task == null || !task.Wait(TimeSpan.FromSeconds(2))) return false;
                using (var s = task.Result) return s != null;
            }
            catch { return false; }
        }

        /// <summary>The resource name ImageSource.FromResource captured (a string in the delegate's closure).</summary>
        private static string FindString(Delegate d, int level)
        {
            if (d?.Target == null || level > 3) return null;
            foreach (var field in d.Target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var value = field.GetValue(d.Target);
                if (value is string s) return s;
                if (value is Delegate inner)
                {
                    var found = FindString(inner, level + 1);
                    if (found != null) return found;
                }
            }
            return null;
        }

        // ---- plots and gauges -------------------------------------------------------------------

        private static bool IsPlot(Element element) =>
            element is View && element.GetType().Name == "PlotView" && element.GetType().GetProperty("Model") != null;

        private static bool IsGauge(Element element) =>
            element is View && element.GetType().Name.IndexOf("Gauge", StringComparison.OrdinalIgnoreCase) >= 0;

        private static bool IsAppType(Element element)
        {
            var name = element.GetType().Assembly.GetName().Name;
            return !name.StartsWith("Xamarin.Forms", StringComparison.Ordinal);
        }

        private void AddPlot(int depth, View plotView)
        {
            var model = plotView.GetType().GetProperty("Model")?.GetValue(plotView) as PlotModel;
            if (model == null)
            {
                Add(depth, "plot (no model)");
                return;
            }
            lock (model.SyncRoot)
            {
                Add(depth, $"plot \"{model.Title}\"{(string.IsNullOrEmpty(model.Subtitle) ? "" : " - " + model.Subtitle)}");
                foreach (var series in model.Series)
                {
                    var points = LastPoints(series);
                    var name = string.IsNullOrEmpty(series.Title) ? series.GetType().Name : series.Title;
                    Line(depth + 1, $"series \"{name}\": {points}");
                }
            }
        }

        private static string LastPoints(Series series)
        {
            List<DataPoint> points = null;
            if (series is DataPointSeries dps)
            {
                if (dps.ItemsSource != null)
                    points = dps.ItemsSource.Cast<object>().Select(o => o is DataPoint p ? p : o is IDataPointProvider dp ? dp.GetDataPoint() : DataPoint.Undefined).ToList();
                else
                    points = dps.Points.ToList();
            }
            if (points == null) return series.GetType().Name;
            if (points.Count == 0) return "no points";
            var last = points.Skip(Math.Max(0, points.Count - PointsShown)).Select(p => $"({Num(p.X)}, {Num(p.Y)})");
            return $"{points.Count} points, last {string.Join(" ", last)}";
        }

        private static string GaugeValues(Element gauge)
        {
            var values = new List<string>();
            for (var type = gauge.GetType(); type != null && IsAppAssembly(type); type = type.BaseType)
            {
                foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (!prop.CanRead || prop.GetIndexParameters().Length > 0) continue;
                    var t = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                    if (!(t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))) continue;
                    object value;
                    try { value = prop.GetValue(gauge); } catch { continue; }
                    values.Add($"{prop.Name}={(value is double d ? Num(d) : value is float f ? Num(f) : value)}");
                }
            }
            return values.Count == 0 ? "(no values)" : string.Join(", ", values);
        }

        private static bool IsAppAssembly(Type type) =>
            !type.Assembly.GetName().Name.StartsWith("Xamarin.Forms", StringComparison.Ordinal);

        private static string Num(double value) => value.ToString("0.###", CultureInfo.InvariantCulture);
    }
}
