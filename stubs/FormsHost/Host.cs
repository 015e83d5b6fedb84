// Stand-in for the phone's screen and touch input: shows the app's pages as text and turns input lines into
// taps, typing and picks. It does what the platform's renderers would: page appearing and disappearing,
// DisplayAlert (answered with its first button), a focused Picker opening its dialog, modal pages closing
// when Application.MainPage is replaced. Each input is followed by running the UI loop until the app is idle.
using System.CodeDom.Compiler;
using System.Globalization;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Valbeno.FormsHost;

public class Host
{
    static Host current;

    readonly UiContext context = new();
    readonly StringBuilder output = new();
    readonly TextWriter writer;
    readonly HashSet<Picker> pickers = new();
    Dictionary<string, List<object>> names = new();
    Dictionary<ListView, List<(object Item, Cell Cell)>> rows = new();
    List<Button> buttons = new();
    List<Page> shown = new();
    Application app;

    public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

    Host(TextWriter writer) => this.writer = writer;

    /// <summary>Sets up the platform (as Forms.Init does on the phone); output goes to writer, if any.</summary>
    public static Host Init(TextWriter writer = null)
    {
        if (current != null)
            MessagingCenter.Unsubscribe<Page, AlertArguments>(current, "Xamarin.SendAlert");
        current = new Host(writer);
        Device.PlatformServices = new HostPlatformServices(current.context);
        Device.Info = new HostDeviceInfo();
        // The idiom is fixed to Phone here, whereas on a device Forms.Init sets it from the device
        // itself, so a tablet would report Tablet.
        Device.SetIdiom(TargetIdiom.Phone);
        DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
        MessagingCenter.Subscribe<Page, AlertArguments>(current, "Xamarin.SendAlert", (page, alert) => current.Alert(alert));
        return current;
    }

    /// <summary>Hands the app to the platform and starts it (App.OnStart); returns the screen.</summary>
    public string Start(Application application)
    {
        app = application;
        Application.SetCurrentApplication(app);
        app.PropertyChanged += (s, e) =>
        {
            // A new main page replaces the whole window, modal pages included.
            if (e.PropertyName == nameof(Application.MainPage))
                while (app.NavigationProxy.ModalStack.Count > 0)
                    app.NavigationProxy.PopModalAsync(false);
        };
        return Step(app.SendStart);
    }

    /// <summary>Reads input lines until quit or the end of the input.</summary>
    public void Run(TextReader input)
    {
        string line;
        while ((line = input.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length == 0)
                continue;
            writer?.WriteLine($"> {line}");
            try
            {
                Execute(line);
            }
            catch (Exception ex)
            {
                Write($"HATA: {ex}");
            }
        }
    }

    /// <summary>Runs one input line; returns what the screen showed after it.</summary>
    public string Execute(string line)
    {
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        var command = parts.Length > 0 ? parts[0] : "";
        string error = command switch
        {
            "show" => null,
            "type" when parts.Length >= 2 => Type(parts[1], parts.Length > 2 ? parts[2] : ""),
            "tap" when parts.Length == 2 => Tap(parts[1]),
            "tap" when parts.Length == 3 => Row(parts[1], parts[2], TapRow),
            "select" when parts.Length == 3 => Row(parts[1], parts[2], (list, row) => list.SelectedItem = row.Item),
            "pick" when parts.Length == 3 => Pick(parts[1], parts[2]),
            "date" when parts.Length == 3 => Date(parts[1], parts[2]),
            "refresh" when parts.Length == 2 => Refresh(parts[1]),
            _ => $"unknown command: {line}"
        };
        if (error != null)
        {
            output.Clear();
            Write(error);
            return output.ToString();
        }
        return Step(null);
    }

    string Step(Action action)
    {
        output.Clear();
        var previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(context);
        try
        {
            if (action != null)
                context.Post(_ => action(), null);
            // A phone's UI thread keeps running as long as the app does. Here each input gets at
            // most 20 rounds of draining posted work, and each round is bounded by Timeout. Work
            // still queued after that waits for the next input, and it never runs if the input
            // ends first.
            for (int round = 0; round < 20; round++)
            {
                if (!context.RunUntilIdle(Timeout, UpdateShownPages))
                    Write("(still waiting for the app)");
                if (!UpdateShownPages())
                    break;
            }
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }
        Print();
        return output.ToString();
    }

    void Write(string text)
    {
        output.AppendLine(text);
        writer?.WriteLine(text);
    }

    void Alert(AlertArguments alert)
    {
        Write($"ALERT {alert.Title}: {alert.Message} [{alert.Accept ?? alert.Cancel}]");
        // On a phone the alert's task completes only when the user taps a button. Here it
        // completes at once: true whenever the alert has an accept button, and false otherwise.
        alert.SetResult(alert.Accept != null);
    }

    IEnumerable<Page> Shown()
    {
        var root = app?.NavigationProxy.ModalStack.LastOrDefault() ?? app?.MainPage;
        return root == null ? Enumerable.Empty<Page>() : Expand(root);
    }

    static IEnumerable<Page> Expand(Page page)
    {
        yield return page;
        IEnumerable<Page> inner = page switch
        {
            NavigationPage navigation when navigation.CurrentPage != null => Expand(navigation.CurrentPage),
            MasterDetailPage masterDetail => new[] { masterDetail.Master, masterDetail.Detail }.Where(x => x != null).SelectMany(Expand),
            _ => Enumerable.Empty<Page>()
        };
        foreach (var p in inner)
            yield return p;
    }

    /// <summary>Sends Appearing and Disappearing as pages come on and leave the screen; true if any did.</summary>
    bool UpdateShownPages()
    {
        var now = Shown().ToList();
        var gone = shown.Except(now).Reverse().ToList();
        var come = now.Except(shown).ToList();
        shown = now;
        foreach (var page in gone)
            page.SendDisappearing();
        foreach (var page in come)
        {
            // As a renderer does: a page on screen can show its alerts.
            page.IsPlatformEnabled = true;
            page.SendAppearing();
        }
        return gone.Count > 0 || come.Count > 0;
    }

    void Print()
    {
        names = new Dictionary<string, List<object>>();
        rows = new Dictionary<ListView, List<(object, Cell)>>();
        buttons = new List<Button>();
        foreach (var page in shown)
        {
            if (page is not ContentPage content)
                continue;
            Name(page);
            Write($"== {page.Title} ==");
            foreach (var item in page.ToolbarItems)
                Write($"(toolbar: {item.Text})");
            Walk(content.Content, true);
        }
    }

    /// <summary>Learns the x:Name of the elements of a XAML page or view from its generated fields.</summary>
    void Name(object root)
    {
        foreach (var field in root.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
        {
            var value = field.GetValue(root);
            if (value == null || field.GetCustomAttribute<GeneratedCodeAttribute>() == null)
                continue;
            if (!names.TryGetValue(field.Name, out var list))
                names[field.Name] = list = new List<object>();
            list.Add(value);
            if (value is ToolbarItem item)
                list.Add(item);
        }
    }

    string NameOf(object element) => names.FirstOrDefault(x => x.Value.Contains(element)).Key;

    string Label(string name, string text) => name == null ? text : $"{name}: {text}";

    void Walk(Element element, bool visible, string indent = "")
    {
        if (element == null)
            return;
        Name(element);
        if (element is VisualElement visual && !visual.IsVisible)
            visible = false;
        if (element is Picker picker && pickers.Add(picker))
            picker.FocusChangeRequested += (s, e) => { OpenPicker(picker); e.Result = true; };

        var name = NameOf(element);
        string line = element switch
        {
            Label label => Text(label) is { Length: > 0 } text || name != null ? Label(name, Text(label)) : null,
            Entry entry => $"{name ?? entry.Placeholder} [{(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}]",
            Button button => $"({Label(name, button.Text)}{(button.IsEnabled ? "" : ", disabled")})",
            Picker p => $"{name} <{p.Title}: {p.SelectedItem}>",
            DatePicker date => $"{name} <{date.Date.ToString(date.Format)}>",
            ListView list => $"{name}:",
            _ => null
        };
        if (visible && line != null)
            Write(indent + line);
        if (visible && element is Button shownButton)
            buttons.Add(shownButton);

        if (element is ListView listView)
        {
            WalkList(listView, visible, indent + "  ");
            return;
        }
        foreach (var child in ((IElementController)element).LogicalChildren)
            Walk(child, visible, indent);
    }

    static string Text(Label label) =>
        (label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(x => x.Text)) : label.Text ?? "").Replace("\n", " ").Trim();

    void WalkList(ListView list, bool visible, string indent)
    {
        var found = rows[list] = new List<(object, Cell)>();
        if (list.Header is View header)
            Walk(header, visible, indent);
        var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
        void Rows(IEnumerable<Cell> cells)
        {
            foreach (var cell in cells)
            {
                if (visible)
                    Write($"{indent}[{found.Count}] {CellText(cell)}");
                found.Add((cell.BindingContext, cell));
            }
        }
        if (list.IsGroupingEnabled)
        {
            for (int g = 0; g < items.Count; g++)
            {
                var group = items.GetGroup(g);
                if (visible)
                    Write($"{indent}== {CellText(group.HeaderContent)} ==");
                Rows(group);
            }
        }
        else
        {
            Rows(items);
        }
        if (list.Footer is View footer)
            Walk(footer, visible, indent);
    }

    string CellText(Cell cell)
    {
        if (cell is TextCell textCell)
            return textCell.Text;
        var texts = new List<string>();
        void Collect(Element e)
        {
            if (e is VisualElement v && !v.IsVisible)
                return;
            if (e is Label label && Text(label).Length > 0)
                texts.Add(Text(label));
            foreach (var child in ((IElementController)e).LogicalChildren)
                Collect(child);
        }
        if (cell is ViewCell viewCell)
            Collect(viewCell.View);
        return string.Join(" | ", texts);
    }

    void OpenPicker(Picker picker)
    {
        Write($"{picker.Title}:");
        for (int i = 0; i < picker.Items.Count; i++)
            Write($"  [{i}] {picker.Items[i]}");
    }

    T Find<T>(string name) where T : class =>
        names.TryGetValue(name, out var list) ? list.OfType<T>().FirstOrDefault() : null;

    string Type(string name, string text)
    {
        if (Find<Entry>(name) is not Entry entry)
            return $"no entry named {name}";
        context.Post(_ => entry.Text = text, null);
        return null;
    }

    string Tap(string name)
    {
        var button = Find<Button>(name)
            ?? buttons.FirstOrDefault(x => x.Text == name);
        if (button != null)
        {
            // On a phone, tapping a disabled button does nothing. Here the tap is refused with a
            // message, and no step runs, so the screen is not printed again.
            if (!button.IsEnabled)
                return $"{name} is disabled";
            context.Post(_ => button.SendClicked(), null);
            return null;
        }
        var item = shown.SelectMany(x => x.ToolbarItems).FirstOrDefault(x => x.Text == name);
        if (item == null)
            return $"no button named {name}";
        context.Post(_ => ((IMenuItemController)item).Activate(), null);
        return null;
    }

    string Row(string name, string index, Action<ListView, (object Item, Cell Cell)> action)
    {
        var list = Find<ListView>(name);
        if (list == null || !rows.TryGetValue(list, out var found))
            return $"no list named {name}";
        if (!int.TryParse(index, out var row) || row < 0 || row >= found.Count)
            return $"{name} has no row {index}";
        context.Post(_ => action(list, found[row]), null);
        return null;
    }

    void TapRow(ListView list, (object Item, Cell Cell) row)
    {
        var label = Descendants((row.Cell as ViewCell)?.View).OfType<Label>().FirstOrDefault(x => x.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
        label?.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(label);
    }

    static IEnumerable<Element> Descendants(Element element)
    {
        if (element == null)
            yield break;
        yield return element;
        foreach (var child in ((IElementController)element).LogicalChildren)
            foreach (var d in Descendants(child))
                yield return d;
    }

    string Pick(string name, string index)
    {
        if (Find<Picker>(name) is not Picker picker)
            return $"no picker named {name}";
        if (!int.TryParse(index, out var i) || i < 0 || i >= picker.Items.Count)
            return $"{name} has no choice {index}";
        context.Post(_ => picker.SelectedIndex = i, null);
        return null;
    }

    string Date(string name, string text)
    {
        if (Find<DatePicker>(name) is not DatePicker picker)
            return $"no date picker named {name}";
        if (!DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            return $"not a date: {text}";
        // A phone's date dialog offers only days within the range. Here an out-of-range date is
        // refused with a message instead of being set.
        if (date < picker.MinimumDate || date > picker.MaximumDate)
            return $"{text} is outside {picker.MinimumDate:yyyy-MM-dd} - {picker.MaximumDate:yyyy-MM-dd}";
        context.Post(_ => picker.Date = date, null);
        return null;
    }

    string Refresh(string name)
    {
        if (Find<ListView>(name) is not ListView list || !list.IsPullToRefreshEnabled)
            return $"no list to refresh named {name}";
        context.Post(_ => list.BeginRefresh(), null);
        return null;
    }
}
