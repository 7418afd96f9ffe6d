// The phone: runs the app's main looper on its own thread, creates the activity and drives its
// lifecycle as Android does, shows the screen as text and takes the user's touches and what else a
// user does with a phone as commands (show, tap, type, search, pick, item, swipe, back, answer,
// wait, camera, photo, go, pushes, open, quit). The launcher and the tests drive the app through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Launcher
{
    public class Phone
    {
        static int httpInFlight;

        /// <summary>Counts the app's HTTP requests under way, to tell when the screen has settled.</summary>
        static Phone()
        {
            System.Diagnostics.DiagnosticListener.AllListeners.Subscribe(new Observer<System.Diagnostics.DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerSystem.Diagnostics.DiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref httpInFlight);
                        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref httpInFlight);
                    }));
            }));
        }

        readonly Instrumentation system = new Instrumentation();
        readonly Thread thread;
        readonly Func<Activity> createActivity;
        Handler handler;
        Exception crash;
        int openedBefore = Xamarin.Essentials.StandIn.Opened.All.Count;

        public Activity Activity { get; private set; }
        public bool Closed => Activity.IsFinishing || !thread.IsAlive;
        Platform Platform => ((FormsAppCompatActivity)Activity).Platform;

        /// <summary>Starts the app: the main thread creates the activity and calls OnCreate, OnStart and OnResume, then runs the main looper.</summary>
        public Phone(Func<Activity> createActivity, Intent intent = null)
        {
            this.createActivity = createActivity;
            var created = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                try
                {
                    Looper.PrepareMainLooper();
                    handler = new Handler(Looper.MainLooper);
                    Launch(intent);
                    created.Set();
                    Looper.Loop();
                }
                catch (Exception e) { crash = e; }
                finally { created.Set(); }
            }) { IsBackground = true, Name = "main" };
            thread.Start();
            created.Wait();
            ThrowIfCrashed();
        }

        void Launch(Intent intent)
        {
            Activity = createActivity();
            if (intent != null) Activity.Intent = intent;
            system.CallActivityOnCreate(Activity, null);
            system.CallActivityOnStart(Activity);
            system.CallActivityOnResume(Activity);
        }

        void ThrowIfCrashed()
        {
            if (crash != null) throw new Exception("The app stopped: " + crash.Message, crash);
        }

        /// <summary>Runs f on the main thread and returns its result. An exception from the app ends the main looper: the app stopped, as on a phone.</summary>
        public T Run<T>(Func<T> f)
        {
            if (thread == Thread.CurrentThread) return f();
            ThrowIfCrashed();
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            handler.Post(() =>
            {
                try { result.SetResult(f()); }
                catch (CommandException e) { result.SetException(e); }
                catch (Exception e) { result.SetException(e); throw; }
            });
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (Task.WaitAny(new Task[] { result.Task }, 50) < 0)
            {
                ThrowIfCrashed();
                if (!thread.IsAlive) throw new Exception("The app has closed.");
                if (watch.Elapsed > TimeSpan.FromSeconds(30)) throw new TimeoutException("The app is not responding.");
            }
            ThrowIfCrashed();
            return result.Task.GetAwaiter().GetResult();
        }

        public void Run(Action a) => Run(() => { a(); return true; });

        /// <summary>The screen as text, once the app has settled: no request under way and the same screen for 300 ms (at most 30 s). Throws when the app has stopped by an exception.</summary>
        public string Settle()
        {
            string last = null;
            var watch = System.Diagnostics.Stopwatch.StartNew();
            for (int same = 0; same < 3 && watch.Elapsed < TimeSpan.FromSeconds(30);)
            {
                Thread.Sleep(100);
                if (Closed) { ThrowIfCrashed(); return "(the app has closed)"; }
                var now = Screen();
                same = now == last && httpInFlight <= 0 ? same + 1 : 0;
                last = now;
            }
            return last;
        }

        /// <summary>Waits until the condition (checked on the main thread) holds.</summary>
        public bool WaitFor(Func<bool> condition, int seconds = 30)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                if (Run(condition)) return true;
                Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>The page on top (the last modal page or the main page).</summary>
        public Page Top => Run(() => Platform.Top);

        /// <summary>The innermost page on screen (the current page inside flyout, navigation and tabbed pages).</summary>
        public Page CurrentPage => Run(() => Leaf());

        /// <summary>Does one typed command; returns null, or why it could not be done.</summary>
        public string Do(string line)
        {
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return null;
            Android.Phone.Opened.Clear();
            openedBefore = Xamarin.Essentials.StandIn.Opened.All.Count;
            lock (Android.Phone.Notifications) Android.Phone.Notifications.Clear();
            var rest = words.Length > 1 ? words[1].Trim() : "";
            string[] Args(int n)
            {
                var a = rest.Split(' ', n, StringSplitOptions.RemoveEmptyEntries);
                if (a.Length < n) throw new CommandException("usage: " + words[0] + (n == 2 ? " <x:Name> <value>" : " <x:Name or text>"));
                return a;
            }
            // <x:Name> and a text that may be left out (an empty text).
            string[] NameText() => Args(1)[0].Split(' ', 2, StringSplitOptions.RemoveEmptyEntries).Append("").Take(2).Select(a => a.Trim()).ToArray();
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "show": return null;
                    case "tap": Args(1); Run(() => Tap(rest)); return null;
                    case "type": { var a = NameText(); Run(() => Type(a[0], a[1])); return null; }
                    case "search": { var a = NameText(); Run(() => Search(a[0], a[1])); return null; }
                    case "pick": { var a = Args(2); Run(() => Pick(a[0], Index(a[1]))); return null; }
                    case "item": { var a = Args(2); Run(() => Item(a[0], Index(a[1]))); return null; }
                    case "swipe": { var a = Args(3); Run(() => Swipe(a[0], Index(a[1]), a[2])); return null; }
                    case "back": Run(() => Activity.OnBackPressed()); return null;
                    case "wait": Args(1); Android.Phone.Wait(TimeSpan.FromSeconds(Index(rest))); return null;
                    case "answer": Args(1); Run(() => Answer(rest)); return null;
                    case "camera": Args(1); Run(() => Camera(rest)); return null;
                    case "photo": Args(1); return Photo(rest);
                    case "go": { var a = Args(1)[0].Split(' ', 2); return Go(a[0], a.ElementAtOrDefault(1)); }
                    case "pushes": return string.Join("\n", Pushes().Select((p, i) => i + ". " + p.title + ": " + p.text + (string.IsNullOrEmpty(p.command) ? "" : " (" + p.command + ")"))) is string list && list != "" ? list : "(no pushes)";
                    case "open": Args(1); Open(Index(rest)); return null;
                    case "quit": Quit(); return null;
                    default: return "commands: show, tap <x:Name or text>, type <x:Name> [<text>], search <x:Name> [<text>], pick <x:Name> <index>, item <list x:Name> <index>, swipe <list x:Name> <index> <swipe item>, back, answer <button>, wait <seconds>, camera <text>, photo <file>, go <lat,lon> [<place>], pushes, open <index>, quit";
                }
            }
            catch (CommandException e) { return e.Message; }
        }

        static int Index(string s) => int.TryParse(s, out var i) ? i : throw new CommandException("not an index: " + s);

        // ---- the device ----

        /// <summary>The user holds the phone's camera to a QR code of this text: the open scanner page reads it.</summary>
        bool Camera(string text)
        {
            NoDialog();
            if (!(Leaf() is ZXing.Net.Mobile.Forms.ZXingScannerPage scanner) || !scanner.IsScanning) throw new CommandException("no scanner is open");
            scanner.ShowToCamera(text);
            return true;
        }

        /// <summary>The user has a picture file ready for the next camera or gallery request.</summary>
        static string Photo(string file)
        {
            if (!File.Exists(file)) throw new CommandException("no picture file " + file);
            Xamarin.Essentials.StandIn.Pictures.Hand(Path.GetFullPath(file));
            return null;
        }

        /// <summary>The phone moves to lat,lon (the place there named "sublocality,locality,adminarea,postalcode,countrycode", if given); the command ends once the app has read the GPS again (at most 40 s).</summary>
        string Go(string position, string place)
        {
            var at = position.Split(',').Select(p => double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToArray();
            if (at.Length != 2 || at.Any(double.IsNaN)) throw new CommandException("usage: go <lat,lon> [<sublocality,locality,adminarea,postalcode,countrycode>]");
            int reads = Xamarin.Essentials.StandIn.Gps.Reads;
            Android.Phone.Position = at;
            Xamarin.Essentials.StandIn.Gps.MoveTo(new Xamarin.Essentials.Location(at[0], at[1]), place);
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (Xamarin.Essentials.StandIn.Gps.Reads == reads)
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(40)) return "(the app has not asked for the position)";
                ThrowIfCrashed();
                Thread.Sleep(100);
            }
            return null;
        }

        /// <summary>The pushes sent to this phone (to its token or a topic it subscribed to), oldest first. The backend stand-in keeps what it sends in the outbox table of community.db in the data folder: the phone reads them from there, as Firebase would deliver them.</summary>
        List<(string title, string text, string command)> Pushes()
        {
            var push = Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current;
            var to = push.SubscribedTopics.Append(push.Token ?? "").ToList();
            var pushes = new List<(string, string, string)>();
            var db = Path.Combine(Android.Phone.StorageDir, "community.db");
            if (!File.Exists(db)) return pushes;
            using var connection = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + db);
            connection.Open();
            using var query = connection.CreateCommand();
            query.CommandText = "select title, txtmessage, code from outbox where kind = 'PUSH' and sendto in (" + string.Join(", ", to.Select((t, i) => "@to" + i)) + ") order by smsid";
            for (int i = 0; i < to.Count; i++) query.Parameters.AddWithValue("@to" + i, to[i]);
            using var rows = query.ExecuteReader();
            while (rows.Read()) pushes.Add((rows[0] as string, rows[1] as string, rows[2] as string));
            return pushes;
        }

        /// <summary>The user taps push n in the notification shade: as for a push Android showed itself, the app's main activity is started anew with the push's data (its appcommand) as the intent's extras.</summary>
        void Open(int n)
        {
            var pushes = Pushes();
            if (n < 0 || n >= pushes.Count) throw new CommandException("pushes are 0 to " + (pushes.Count - 1));
            Run(() =>
            {
                var intent = new Intent(Activity, Activity.GetType());
                if (!string.IsNullOrEmpty(pushes[n].command)) intent.PutExtra("appcommand", pushes[n].command);
                if (!Activity.IsFinishing)
                {
                    system.CallActivityOnPause(Activity);
                    system.CallActivityOnStop(Activity);
                    system.CallActivityOnDestroy(Activity);
                }
                Launch(intent);
            });
        }

        /// <summary>The user leaves the app: the activity is paused, stopped (the app sleeps and saves its properties) and destroyed.</summary>
        public void Quit()
        {
            if (!thread.IsAlive) return;
            Run(() =>
            {
                // Leaving the app here always pauses, stops and destroys the activity, then ends
                // the main looper. On Android, leaving with the Home button pauses and stops the
                // activity but normally keeps it, and the process, alive.
                system.CallActivityOnPause(Activity);
                system.CallActivityOnStop(Activity);
                system.CallActivityOnDestroy(Activity);
            });
            Thread.Sleep(200);
            Run(() => Looper.MainLooper.Quit());
            thread.Join(5000);
        }

        // ---- the screen ----

        sealed class Node
        {
            public Element Element;
            public string Name, Text, Line;
            public object Item;
            public bool Covered; // under a panel that covers the whole page
        }

        Page Leaf()
        {
            var page = Platform.Top;
            while (true)
            {
                if (page is FlyoutPage f) page = f.IsPresented ? f.Flyout : f.Detail;
                else if (page is IPageContainer<Page> c && c.CurrentPage != null) page = c.CurrentPage;
                else return page;
            }
        }

        /// <summary>What is on screen, top to bottom: title bar, toolbar items, tabs, the page's views and list rows, then the open dialog.</summary>
        List<Node> Nodes()
        {
            var nodes = new List<Node>();
            var names = new Dictionary<Element, string>();
            var chain = new List<Page>();
            for (var page = Platform.Top; page != null;)
            {
                chain.Add(page);
                if (page is FlyoutPage f)
                {
                    if (!f.IsPresented) nodes.Add(new Node { Element = f, Text = "≡", Line = "[≡] (menu)" });
                    page = f.IsPresented ? f.Flyout : f.Detail;
                }
                else if (page is IPageContainer<Page> c && c.CurrentPage != null)
                {
                    if (page is MultiPage<Page> tabs)
                        nodes.Add(new Node { Line = "Tabs: " + string.Join(" | ", tabs.Children.Select(p => p == c.CurrentPage ? "[" + p.Title + "]" : p.Title)) });
                    foreach (var p in (page as MultiPage<Page>)?.Children ?? Enumerable.Empty<Page>())
                        nodes.Add(new Node { Element = p, Text = p.Title });
                    page = c.CurrentPage;
                }
                else break;
            }
            var leaf = chain.Last();
            var back = leaf.Parent is NavigationPage nav && nav.Navigation.NavigationStack.Count > 1 ? "< " : "";
            if (back != "") nodes.Add(new Node { Element = leaf.Parent, Text = "<" });
            nodes.Insert(0, new Node { Line = "== " + back + (string.IsNullOrEmpty(leaf.Title) ? "" : leaf.Title + " == ") + "(" + leaf.GetType().FullName + ")" });
            foreach (var p in chain) Name(p, names);
            var toolbar = chain.SelectMany(p => p.ToolbarItems).ToList();
            string Label(ToolbarItem t) => !string.IsNullOrEmpty(t.Text) ? t.Text : names.TryGetValue(t, out var n) ? n : Icon(t.IconImageSource);
            if (toolbar.Count > 0)
            {
                nodes.Add(new Node { Line = "Toolbar: " + string.Join(" ", toolbar.Select(t => "[" + Label(t) + (Platform.MenuItemOf(t).Icon is object badge ? " (" + badge + ")" : "") + "]")) });
                foreach (var t in toolbar) nodes.Add(new Node { Element = t, Name = names.TryGetValue(t, out var n) ? n : null, Text = Label(t) });
            }
            Walk(leaf, 0, nodes, names);
            return nodes;
        }

        /// <summary>A name for a picture: its file, the last part of its URI, its glyph, or the file part of its resource name.</summary>
        static string Icon(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource f: return f.File;
                case UriImageSource u: return u.Uri?.Segments.LastOrDefault();
                case FontImageSource g: return g.Glyph;
                case StreamImageSource s when Captured(s.Stream) is string resource: return string.Join(".", resource.Split('.').TakeLast(2));
                default: return "image";
            }
        }

        /// <summary>The string a stream's lambda (ImageSource.FromResource) captured: the resource name.</summary>
        static string Captured(Delegate d) => d?.Target == null ? null : d.Target.GetType().GetFields().Select(f => f.GetValue(d.Target))
            .Select(v => v as string ?? Captured(v as Delegate)).FirstOrDefault(v => v != null);

        // The app marks a wrong value by turning its field red.
        static string Red(VisualElement field) => field.BackgroundColor == Color.Red ? " (red)" : "";

        static string Indent(int depth) => new string(' ', 2 * Math.Max(0, depth));

        static void Name(object owner, Dictionary<Element, string> names)
        {
            for (var type = owner.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(owner) is Element e && !names.ContainsKey(e))
                        names[e] = field.Name;
        }

        void Walk(Element e, int depth, List<Node> nodes, Dictionary<Element, string> names)
        {
            if (e is VisualElement v && !v.IsVisible) return;
            Name(e, names);
            names.TryGetValue(e, out var name);
            var n = name == null ? "" : name + ": ";
            void Add(string text, string line) => nodes.Add(new Node { Element = e, Name = name, Text = text, Line = Indent(depth) + line });
            switch (e)
            {
                case Label l:
                    var text = l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;
                    if (!string.IsNullOrWhiteSpace(text) || name != null) Add(text, text);
                    return;
                case Button b:
                    var label = string.IsNullOrEmpty(b.Text) ? Icon(b.ImageSource) : b.Text;
                    Add(label, "[" + label + "]" + (name != null ? " (" + name + ")" : "") + (b.IsEnabled ? "" : " (disabled)")); return;
                case ImageButton ib: Add(name ?? Icon(ib.Source), "[" + (name ?? Icon(ib.Source)) + "]"); return;
                case Entry en: Add(en.Text, n + "\"" + (en.IsPassword ? new string('•', en.Text?.Length ?? 0) : en.Text) + "\"" + (string.IsNullOrEmpty(en.Placeholder) ? "" : " (" + en.Placeholder + ")") + (en.IsReadOnly || !en.IsEnabled ? " (read-only)" : "") + Red(en)); return;
                case Editor ed: Add(ed.Text, n + "\"" + ed.Text + "\"" + (string.IsNullOrEmpty(ed.Placeholder) ? "" : " (" + ed.Placeholder + ")") + Red(ed)); return;
                case SearchBar sb: Add(sb.Text, n + "\"" + sb.Text + "\" (search" + (string.IsNullOrEmpty(sb.Placeholder) ? "" : ": " + sb.Placeholder) + ")"); return;
                case Picker p:
                    Add(p.Title, n + (p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "(" + p.Title + ")") + " ▾ [" + string.Join(" | ", p.Items.Select((s, i) => i + " " + s)) + "]");
                    return;
                case DatePicker dp: Add(null, n + dp.Date.ToString(string.IsNullOrEmpty(dp.Format) ? "d" : dp.Format) + " (date)"); return;
                case TimePicker tp: Add(null, n + DateTime.Today.Add(tp.Time).ToString(string.IsNullOrEmpty(tp.Format) ? "t" : tp.Format) + " (time)"); return;
                case Switch sw: Add(name, n + (sw.IsToggled ? "(on)" : "(off)")); return;
                case CheckBox cb: Add(name, (cb.IsChecked ? "[x] " : "[ ] ") + name); return;
                case RadioButton rb: Add(rb.Content?.ToString(), (rb.IsChecked ? "(•) " : "( ) ") + rb.Content); return;
                case WebView web: Add(null, "(web page: " + ((web.Source as UrlWebViewSource)?.Url ?? "html") + ")"); return;
                case ActivityIndicator ai: if (ai.IsRunning) Add(null, "(busy…)"); return;
                case ListView lv:
                    Add(null, n + "list");
                    if (lv.HeaderElement is View header) Walk(header, depth + 1, nodes, names);
                    var cells = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
                    int row = 0;
                    if (lv.IsGroupingEnabled)
                        for (int g = 0; g < Groups(cells).Count; g++)
                        {
                            var group = Groups(cells)[g];
                            nodes.Add(new Node { Line = Indent(depth + 1) + "-- " + CellText(group.HeaderContent) });
                            for (int i = 0; i < group.Count; i++) Row(lv, group[i], (g, i), row++, depth + 1, nodes);
                        }
                    else
                        for (int i = 0; i < cells.Count; i++) Row(lv, cells[i], (-1, i), row++, depth + 1, nodes);
                    return;
                case ItemsView iv:
                    Add(null, n + "list");
                    int index = 0;
                    // Every item in ItemsSource is listed here, each with its own view, including
                    // items a user would have to scroll to. A real CollectionView only makes and
                    // recycles views for the rows on screen.
                    foreach (var item in iv.ItemsSource ?? new object[0])
                    {
                        var content = ItemView(iv, item);
                        var texts = string.Join(" | ", Texts(content));
                        nodes.Add(new Node { Element = content, Text = texts, Item = (iv, item), Line = Indent(depth + 1) + index++ + ". " + texts });
                    }
                    return;
                case ZXing.Net.Mobile.Forms.ZXingBarcodeImageView qr: Add(qr.BarcodeValue, "(QR code: " + qr.BarcodeValue + ")"); return;
                case Image im:
                    if (im.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) Add(name ?? Icon(im.Source), "[" + (name ?? Icon(im.Source)) + "]");
                    return;
            }
            int before = nodes.Count;
            var children = ((IElementController)e).LogicalChildren;
            // A visible panel laid over the whole layout covers what comes before it.
            var cover = e is AbsoluteLayout ? children.OfType<View>().LastOrDefault(c => c.IsVisible && AbsoluteLayout.GetLayoutFlags(c) == AbsoluteLayoutFlags.All && AbsoluteLayout.GetLayoutBounds(c) == new Rectangle(0, 0, 1, 1)) : null;
            foreach (var child in children)
            {
                if (child == cover) foreach (var covered in nodes.Skip(before)) covered.Covered = true;
                Walk(child, depth, nodes, names);
            }
            if (nodes.Count == before && e is View tappable && tappable.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                Add(name, "[" + (name ?? "image") + "]");
        }

        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        /// <summary>The view that an ItemsView's template makes for an item (made once, as a recycled row would keep it).</summary>
        static View ItemView(ItemsView iv, object item)
        {
            // The views are cached per ItemsView and per item, and they are never rebound to
            // another item. A real CollectionView reuses a recycled view by giving it a new
            // BindingContext.
            var views = itemViews.GetOrCreateValue(iv);
            if (!views.TryGetValue(item, out var view))
            {
                var template = iv.ItemTemplate is DataTemplateSelector s ? s.SelectTemplate(item, iv) : iv.ItemTemplate;
                view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                view.Parent = iv;
                views[item] = view;
            }
            return view;
        }

        void Row(ListView lv, Cell cell, (int group, int index) at, int row, int depth, List<Node> nodes)
        {
            nodes.Add(new Node { Element = cell, Item = (lv, cell, at), Line = Indent(depth) + row + ". " + CellText(cell) });
            if (cell is ViewCell vc && vc.View != null)
            {
                var inner = new List<Node>();
                Walk(vc.View, depth + 1, inner, new Dictionary<Element, string>());
                nodes.AddRange(inner.Where(x => x.Element != null).Select(x => { x.Line = null; return x; }));
            }
        }

        static string CellText(Cell cell)
        {
            switch (cell)
            {
                case null: return "";
                case TextCell t: return string.Join(" | ", new[] { t.Text, t.Detail }.Where(s => !string.IsNullOrEmpty(s)));
                case SwitchCell s: return s.Text + (s.On ? " (on)" : " (off)");
                case EntryCell en: return en.Label + " \"" + en.Text + "\"";
                case ViewCell v: return string.Join(" | ", Texts(v.View));
                default: return cell.ToString();
            }
        }

        static IEnumerable<string> Texts(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) yield break;
            var text = e is Label l ? (l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text)
                : e is Button b ? "[" + b.Text + "]" : e is Entry en ? "\"" + en.Text + "\"" : null;
            if (!string.IsNullOrWhiteSpace(text)) yield return text;
            foreach (var child in ((IElementController)e).LogicalChildren)
                foreach (var t in Texts(child)) yield return t;
        }

        /// <summary>The screen as text.</summary>
        public string Screen() => Run(() =>
        {
            var screen = new StringBuilder();
            foreach (var node in Nodes().Where(x => x.Line != null)) screen.AppendLine(node.Line);
            if (Platform.Dialogs.LastOrDefault() is object dialog)
            {
                switch (dialog)
                {
                    case AlertArguments a: screen.AppendLine("+-- " + a.Title).AppendLine("| " + a.Message).AppendLine("| " + Buttons(a.Accept, a.Cancel)); break;
                    case ActionSheetArguments s: screen.AppendLine("+-- " + s.Title).AppendLine("| " + Buttons(new[] { s.Destruction }.Concat(s.Buttons).Concat(new[] { s.Cancel }).ToArray())); break;
                    case PromptArguments p: screen.AppendLine("+-- " + p.Title).AppendLine("| " + p.Message).AppendLine("| \"" + p.InitialValue + "\" (" + p.Placeholder + ")").AppendLine("| " + Buttons(p.Accept, p.Cancel)); break;
                }
            }
            lock (Android.Phone.Notifications)
                foreach (var note in Android.Phone.Notifications.Values) screen.AppendLine("(notification: " + note.Title + ": " + note.Text + ")");
            foreach (var intent in Android.Phone.Opened) screen.AppendLine("(the phone opened: " + intent + ")");
            foreach (var opened in Xamarin.Essentials.StandIn.Opened.All.Skip(openedBefore)) screen.AppendLine("(the phone opened: " + opened + ")");
            return screen.ToString();
        });

        static string Buttons(params string[] buttons) => string.Join(" ", buttons.Where(b => !string.IsNullOrEmpty(b)).Select(b => "[" + b + "]"));

        // ---- the touches ----

        Node Find(string target, Func<Node, bool> fits = null)
        {
            var nodes = Nodes().Where(x => x.Element != null && (fits == null || fits(x))).ToList();
            Node Match(List<Node> among) => among.FirstOrDefault(x => x.Name == target)
                ?? among.FirstOrDefault(x => string.Equals(x.Text?.Trim(), target, StringComparison.OrdinalIgnoreCase))
                ?? among.FirstOrDefault(x => x.Text?.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
            // What the user sees first: not under a panel that covers the page.
            return Match(nodes.Where(x => !x.Covered).ToList()) ?? Match(nodes)
                ?? throw new CommandException("nothing called \"" + target + "\" on the screen");
        }

        void NoDialog()
        {
            if (Platform.Dialogs.Count > 0) throw new CommandException("a dialog is open: answer it first");
        }

        bool Tap(string target)
        {
            NoDialog();
            var node = Find(target);
            // A real phone ignores a touch on a disabled control and gives no message. Here the
            // command fails instead and says the target is disabled.
            if (node.Element is VisualElement { IsEnabled: false } || node.Element is MenuItem { IsEnabled: false }) throw new CommandException(target + " is disabled");
            switch (node.Element)
            {
                case FlyoutPage f: f.IsPresented = true; return true;
                case NavigationPage nav: nav.PopAsync(); return true;
                case Page p when p.Parent is MultiPage<Page> tabs: tabs.CurrentPage = p; return true;
                case ToolbarItem t: ((IMenuItemController)t).Activate(); return true;
                case Button b: ((IButtonController)b).SendClicked(); return true;
                case ImageButton ib: ib.SendClicked(); return true;
                case Switch sw: sw.IsToggled = !sw.IsToggled; return true;
                case CheckBox cb: cb.IsChecked = !cb.IsChecked; return true;
                case RadioButton rb: rb.IsChecked = true; return true;
                // A touch focuses the field (its Focused handler runs), which the next touch elsewhere leaves.
                case InputView input: input.SetValueFromRenderer(IsFocused, true); input.SetValueFromRenderer(IsFocused, false); return true;
            }
            for (Element e = node.Element; e != null; e = e.Parent)
            {
                if (e is View view && view.IsEnabled && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return true;
                }
                if (e is Cell cell && cell.Parent is ListView lv) return TapRow(lv, cell);
            }
            if (node.Item is ValueTuple<ListView, Cell, (int, int)> r) return TapRow(r.Item1, r.Item2);
            if (node.Item is ValueTuple<ItemsView, object> it) return SelectItem(it.Item1, it.Item2);
            throw new CommandException("\"" + target + "\" does nothing when tapped");
        }

        /// <summary>A grouped list's groups as the list has made them (its item count can run ahead of them while the app refills the list).</summary>
        static List<ITemplatedItemsList<Cell>> Groups(ITemplatedItemsList<Cell> cells) => ((IEnumerable)cells).Cast<ITemplatedItemsList<Cell>>().ToList();

        static bool TapRow(ListView lv, Cell cell)
        {
            var cells = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            if (lv.IsGroupingEnabled)
            {
                for (int g = 0; g < Groups(cells).Count; g++)
                {
                    int i = Groups(cells)[g].IndexOf(cell);
                    if (i >= 0) { lv.NotifyRowTapped(g, i, cell); return true; }
                }
            }
            else lv.NotifyRowTapped(cells.IndexOf(cell), cell);
            return true;
        }

        static bool SelectItem(ItemsView iv, object item)
        {
            if (iv is SelectableItemsView s && s.SelectionMode != SelectionMode.None) s.SelectedItem = item;
            return true;
        }

        Element Named(string name) => Find(name, x => x.Name == name).Element;

        static readonly BindablePropertyKey IsFocused = (BindablePropertyKey)typeof(VisualElement).GetField("IsFocusedPropertyKey", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);

        bool Type(string name, string text)
        {
            NoDialog();
            var view = Named(name);
            if (view is VisualElement v && !v.IsEnabled || view is InputView r && r.IsReadOnly) throw new CommandException(name + " is read-only");
            switch (view)
            {
                case InputView input:
                    // The user taps into the field, types, and leaves it.
                    input.SetValueFromRenderer(IsFocused, true);
                    // Text is set in one step, so the app sees a single TextChanged carrying the
                    // whole text. On a phone, typing into an Entry or Editor changes Text once per
                    // keystroke and raises TextChanged each time.
                    input.Text = text;
                    input.SetValueFromRenderer(IsFocused, false);
                    return true;
                case DatePicker dp: dp.Date = DateTime.Parse(text); return true;
                case TimePicker tp: tp.Time = TimeSpan.Parse(text); return true;
                default: throw new CommandException(name + " takes no text");
            }
        }

        /// <summary>Types the text (if any) into the search bar and presses the keyboard's search key.</summary>
        bool Search(string name, string text)
        {
            if (!(Named(name) is SearchBar bar)) throw new CommandException(name + " is not a search bar");
            if (text != "") Type(name, text);
            ((ISearchBarController)bar).OnSearchButtonPressed();
            return true;
        }

        bool Pick(string name, int index)
        {
            NoDialog();
            if (!(Named(name) is Picker p)) throw new CommandException(name + " is not a picker");
            if (index < 0 || index >= p.Items.Count) throw new CommandException(name + " has items 0 to " + (p.Items.Count - 1));
            p.SelectedIndex = index;
            return true;
        }

        Node Row(string name, int index)
        {
            NoDialog();
            var rows = Nodes().SkipWhile(x => x.Element == null || x.Name != name).Where(x => x.Item != null && x.Line != null).ToList();
            var list = Named(name);
            rows = rows.Where(x => x.Item is ValueTuple<ListView, Cell, (int, int)> r ? r.Item1 == list : x.Item is ValueTuple<ItemsView, object> i && i.Item1 == list).ToList();
            if (index < 0 || index >= rows.Count) throw new CommandException(name + " has rows 0 to " + (rows.Count - 1));
            return rows[index];
        }

        bool Item(string name, int index)
        {
            var node = Row(name, index);
            return node.Item is ValueTuple<ListView, Cell, (int, int)> row ? TapRow(row.Item1, row.Item2) : SelectItem(((ValueTuple<ItemsView, object>)node.Item).Item1, ((ValueTuple<ItemsView, object>)node.Item).Item2);
        }

        /// <summary>Swipes a row open (or long-presses it) and taps the swipe item (or context action) of that text (or icon).</summary>
        bool Swipe(string name, int index, string text)
        {
            var node = Row(name, index);
            Element view = node.Element is ViewCell vc ? vc.View : node.Element;
            IEnumerable<Element> Tree(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Tree));
            var item = Tree(view).OfType<SwipeView>().SelectMany(sv => sv.LeftItems.Concat(sv.RightItems).Concat(sv.TopItems).Concat(sv.BottomItems))
                .OfType<SwipeItem>().Where(si => si.IsVisible).Concat((node.Element as Cell)?.ContextActions ?? Enumerable.Empty<MenuItem>())
                .FirstOrDefault(si => string.Equals((string.IsNullOrEmpty(si.Text) ? Icon(si.IconImageSource) : si.Text)?.Trim(), text, StringComparison.OrdinalIgnoreCase))
                ?? throw new CommandException("row " + index + " of " + name + " has no swipe item or context action \"" + text + "\"");
            if (item is ISwipeItem swipe) swipe.OnInvoked();
            else ((IMenuItemController)item).Activate();
            return true;
        }

        bool Answer(string button)
        {
            bool Is(string b) => string.Equals(b, button, StringComparison.OrdinalIgnoreCase);
            var dialog = Platform.Dialogs.LastOrDefault();
            switch (dialog)
            {
                case AlertArguments a when Is(a.Accept) || Is(a.Cancel): a.SetResult(Is(a.Accept)); break;
                case ActionSheetArguments s when s.Buttons.Append(s.Cancel).Append(s.Destruction).Any(Is): s.SetResult(s.Buttons.Append(s.Cancel).Append(s.Destruction).First(Is)); break;
                // The prompt cannot be typed into here. Accepting it gives back its InitialValue,
                // while in Xamarin.Forms accepting a prompt gives back whatever the user entered.
                case PromptArguments p when Is(p.Accept) || Is(p.Cancel): p.SetResult(Is(p.Accept) ? p.InitialValue : null); break;
                case null: throw new CommandException("no dialog is open");
                default: throw new CommandException("the dialog has no button \"" + button + "\"");
            }
            Platform.Dialogs.Remove(dialog); // the answer may have opened the next dialog already
            return true;
        }

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Observer(Action<T> next) { this.next = next; }
            public void OnNext(T value) => next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }
    }

    /// <summary>A command the screen cannot do (nothing of that name, a dialog in the way).</summary>
    public class CommandException : Exception
    {
        public CommandException(string message) : base(message) { }
    }
}
