/*
 * Checks the Global helper library piece by piece: proxy string parsing, index expressions over a
 * collection, HTML tag filtering, hotkey text, event queues and their threads, file-backed
 * SimpleStorage, the statistics singleton, size-limited queues, the grid-backed table, cloners,
 * thread-safe counters, unique file names and string extensions. Tests that need program startup
 * or background threads run C# snippets in a separate program folder through ProgramFolder.Run and
 * compare the console output; the rest call the helpers directly. Singletons such as
 * StatsCollector.Instance and GlobalSettings persist between tests, so each test first sets the
 * values it relies on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Global;
using Global.Args;
using Global.FileSystem;
using Global.Helpers;
using Global.HotKeys;
using Global.Network;
using Global.Queues;
using Global.Queues.EventsService;
using Global.SpecialClass;
using Global.Statistics;
using Global.ZenvalorExtensions;
using Xunit;

namespace Tests.Global
{
    public class ToolsTests
    {
        /// <summary>
        /// Empty BarItem subclass, used only as something to add to a hotkey's Controls list.
        /// </summary>
        private class Item : DevExpress.XtraBars.BarItem
        {
        }

        [Fact]
        public void ProxyStringIsSplitIntoTypeHostPortAndCredentials()
        {
            ProxyProtocolV4 type;
            string ip, login, pass;
            int port;
            bool auth;
            Assert.True(ProxyHelper.ParseProxyString("socks5://bob:pw@proxy.local:1080", out type, out ip, out port, out login, out pass, out auth));
            Assert.Equal(new object[] { ProxyProtocolV4.SOCKS5, "proxy.local", 1080, "bob", "pw", true }, new object[] { type, ip, port, login, pass, auth });

            string typeName;
            // With no scheme, the string overload reports the type as http, login comes back empty
            // and auth is false.
            Assert.True(ProxyHelper.ParseProxyString("proxy.local:3128", out typeName, out ip, out port, out login, out pass, out auth));
            Assert.Equal(new object[] { "http", "proxy.local", 3128, "", false }, new object[] { typeName, ip, port, login, auth });
            // Scheme and credentials are dropped, leaving host:port.
            Assert.Equal("proxy.local:1080", ProxyHelper.GetProxyWithoutCredentials("socks4://bob:pw@proxy.local:1080"));
        }

        [Fact]
        public void ProxyStringWithoutPortIsRefused()
        {
            ProxyProtocolV4 type;
            string ip, login, pass;
            int port;
            bool auth;
            Assert.False(ProxyHelper.ParseProxyString("proxy.local", out type, out ip, out port, out login, out pass, out auth));
            Assert.False(ProxyHelper.ParseProxyString("", out type, out ip, out port, out login, out pass, out auth));
            // After a failed parse, the port out value is 0.
            Assert.Equal(0, port);
        }

        [Fact]
        public void IndexExpressionsGiveTheElementNumbers()
        {
            // With 10 elements, "1-3" is an inclusive range and commas join parts. "end-2" counts
            // back from the last index 9 to give 7, "last" is 9, and random3(all) picks three
            // distinct indexes from 0 to 9.
            Assert.Equal(new[] { 1, 2, 3, 7 }, ElementsFromCollection.NumbersOfElementCollection(10, "1-3,7"));
            Assert.Equal(new[] { 7 }, ElementsFromCollection.NumbersOfElementCollection(10, "end-2"));
            Assert.Equal(new[] { 9 }, ElementsFromCollection.NumbersOfElementCollection(10, "last"));
            var random = ElementsFromCollection.NumbersOfElementCollection(10, "random3(all)");
            Assert.Equal(3, random.Distinct().Count());
            Assert.All(random, i => Assert.InRange(i, 0, 9));
        }

        [Fact]
        public void BadIndexExpressionThrows()
        {
            Assert.ThrowsAny<Exception>(() => ElementsFromCollection.NumbersOfElementCollection(10, "1-"));
            Assert.ThrowsAny<Exception>(() => ElementsFromCollection.NumbersOfElementCollection(10, ""));
            // Running the parse on a task lets a hang show up as a timeout. Wait rethrows the
            // parse failure as an AggregateException, which ThrowsAny accepts; a timeout only
            // returns false and fails the test.
            var parse = System.Threading.Tasks.Task.Run(() => ElementsFromCollection.NumbersOfElementCollection(10, "1.5"));
            Assert.ThrowsAny<Exception>(() => parse.Wait(5000));
        }

        [Fact]
        public void HtmlFilterWritesEachListedElementOnItsOwnLine()
        {
            var html = "<div><a href=\"x\">link</a><span>s</span><p>text</p></div>";
            // Tag names are separated by semicolons, surrounding spaces are ignored and matching
            // ignores case, so "A" selects the anchor. Each match is written whole, tags and
            // contents, on its own line, while the unlisted div and span are left out.
            var lines = new HtmlTagFilter().TagFilter("A; p", html).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "<a href=\"x\">link</a>", "<p>text</p>" }, lines);
            // A stray closing tag is skipped, and the img element is still written with its line
            // break.
            Assert.Equal("<img src=\"y\">" + Environment.NewLine, new HtmlTagFilter().TagFilter("img", "</img><img src=\"y\">"));
        }

        [Fact]
        public void HotKeyTextIsParsedFormattedAndAnnounced()
        {
            var action = new HotKeyAction();
            HotKeyChangedEventArgs changed = null;
            action.HotKeyChanged += (o, e) => changed = e;
            // Parsing raises HotKeyChanged carrying the action itself. The token 1 maps to
            // Keys.D1, which ToString then writes as D1.
            action.FromString("Ctrl + Shift + 1");

            Assert.Same(action, changed.Action);
            Assert.True(action.CtrlPressed && action.ShiftPressed && !action.AltPressed);
            Assert.Equal(new[] { Keys.D1 }, action.KeyCombination);
            Assert.Equal("Ctrl + Shift + D1", action.ToString());

            var same = new HotKeyAction();
            // Feeding ToString's output back in gives the same keys, so EqualsKeys is true. Equals
            // also compares Controls, so adding one control makes the two unequal in either
            // direction.
            same.FromString(action.ToString());
            Assert.True(action.EqualsKeys(same));
            action.Controls.Add(new Item());
            Assert.False(action.Equals(same));
            Assert.False(same.Equals(action));
        }

        [Fact]
        public void UnknownHotKeyTokenRaisesNoEvent()
        {
            var action = new HotKeyAction();
            var raised = false;
            action.HotKeyChanged += (o, e) => raised = true;
            // An unknown key token leaves KeyCombination null and raises no event, though the Ctrl
            // modifier is still kept, as the "Ctrl + " text shows.
            action.FromString("Ctrl + Nope");
            Assert.False(raised);
            Assert.Null(action.KeyCombination);
            Assert.Equal("Ctrl + ", action.ToString());
            Assert.False(action.EqualsKeys(new HotKeyAction()));
        }

        [Fact]
        public void EventQueuesRunTheirActionsOnTheirThreads()
        {
            string output;
            // The snippet runs in its own process. The first action blocks on gate, so a, b and c
            // are queued while the queue's thread is busy, and the 300 ms sleeps give that thread
            // time to pick up work. The plain queue then runs all three in order, while the
            // replacement queue keeps only the newest waiting action, so only c runs. Each foreach
            // iteration captures its own s. Thread names match the queue names, and both threads
            // report being background threads.
            var code = new ProgramFolder().Run(@"
                var gate = new System.Threading.ManualResetEvent(false);
                var fifo = new Global.Queues.DefaultEventQueue(""fifo"", 5);
                var latest = new Global.Queues.DefaultReplacementEventQueue(""latest"", 5);
                foreach (var q in new Global.Queues.EventQueue<Action>[] { fifo, latest })
                {
                    q.Enqueue(() => { gate.WaitOne(); Console.Write(System.Threading.Thread.CurrentThread.Name + "":""); });
                    System.Threading.Thread.Sleep(300);
                    foreach (var s in new[] { ""a"", ""b"", ""c"" }) q.Enqueue(() => Console.Write(s));
                    gate.Set();
                    System.Threading.Thread.Sleep(300);
                    gate.Reset();
                    Console.Write("" "");
                }
                fifo.Enqueue(() => Console.Write(System.Threading.Thread.CurrentThread.IsBackground));
                latest.Enqueue(() => Console.Write(System.Threading.Thread.CurrentThread.IsBackground));
                System.Threading.Thread.Sleep(300);
                Environment.Exit(0);", out output);
            Assert.Equal(0, code);
            Assert.Equal("fifo:abc latest:c TrueTrue", output);
        }

        [Fact]
        public void EventsServiceQueueIsAFifoOfItsOwn()
        {
            var first = new EventsServiceEventArgs { Value = 1 };
            var second = new EventsServiceEventArgs { Value = 2 };
            EventsServiceEventQueue.Events.Enqueue(first);
            EventsServiceEventQueue.Events.Enqueue(second);
            // EventsServiceEventQueue.Events is a separate queue from
            // EventQueue<EventsServiceEventArgs>.Instance: items put in one are not seen in the
            // other, and Dequeue on an empty queue returns null.
            Assert.Null(EventQueue<EventsServiceEventArgs>.Instance.Dequeue());
            Assert.Same(first, EventsServiceEventQueue.Events.Dequeue());
            Assert.Same(second, EventsServiceEventQueue.Events.Dequeue());
            Assert.Null(EventsServiceEventQueue.Events.Dequeue());
        }

        [Fact]
        public void SimpleStorageKeepsVariablesAndCountersInDataFiles()
        {
            var program = new ProgramFolder();
            string output;
            // Trace of the output "5 10  0 3": counter 2 plus 3 is 5, and times 2 is 10. A counter
            // set to a non-number reads back as an empty string, hence the double space. A missing
            // variable is an empty string of length 0. A new counter starts from 0, so adding 3
            // gives 3.
            program.Run(@"
                GlobalSettings.Init();
                SimpleStorage.SetVariable(""name"", ""value"");
                SimpleStorage.SetCounter(""hits"", ""2"");
                Console.Write(SimpleStorage.AddCounter(""hits"", 3) + "" "" + SimpleStorage.MultipleCounter(""hits"", 2) + "" "");
                SimpleStorage.SetCounter(""hits"", ""not a number"");
                Console.Write(SimpleStorage.GetCounter(""hits"") + "" "" + SimpleStorage.GetVariable(""missing"").Length);
                Console.Write("" "" + SimpleStorage.AddCounter(""fresh"", 3));
                SimpleStorage.Save();", out output);

            Assert.Equal("5 10  0 3", output);
            // Each variable is stored as its raw value in Logs/GS/<name>_variable.data, and each
            // counter in <name>_counter.data.
            Assert.Equal("value", File.ReadAllText(Path.Combine(program.Dir, "Logs", "GS", "name_variable.data")));
            Assert.True(File.Exists(Path.Combine(program.Dir, "Logs", "GS", "hits_counter.data")));

            // A second process starts empty and gets the saved variable back only through
            // TryToLoadAllStorage.
            program.Run(@"SimpleStorage.TryToLoadAllStorage(); Console.Write(SimpleStorage.GetVariable(""name"") + "" "" + SimpleStorage.DataSourceVariables.Count);", out output);
            Assert.Equal("value 1", output);
        }

        [Fact]
        public void StatisticsAddUpAndReplace()
        {
            var stats = StatsCollector.Instance;
            // SetStats replaces the value, while IncreaseStats adds to it and returns the new
            // total: 5 plus 3 gives 8, read back through both the indexer and DataSource.
            stats.SetStats(StatType.WorkingThreads, 5);
            Assert.Equal(8, stats.IncreaseStats(StatType.WorkingThreads, 3));
            Assert.Equal(8, stats[StatType.WorkingThreads]);
            stats.SetStats(StatType.WorkingThreads, 1);
            Assert.Equal(1, stats.DataSource.Single(p => p.Key == StatType.WorkingThreads).Value);
            // An increment that is not a number throws.
            Assert.ThrowsAny<Exception>(() => stats.IncreaseStats(StatType.WorkingThreads, new object()));
        }

        [Fact]
        public void LimitedQueuesDropTheOldestItem()
        {
            var queue = new LimitedQueue<int>(2);
            // With capacity 2, enqueuing a third item drops the oldest one, 1.
            foreach (var i in new[] { 1, 2, 3 }) queue.Enqueue(i);
            Assert.Equal(new[] { 2, 3 }, queue.ToArray());

            var concurrent = new LimitedConcurrentQueue<string>(2);
            var removed = new List<object>();
            // The concurrent variant raises ItemRemoved once for each dropped item, oldest first.
            concurrent.ItemRemoved += (o, e) => removed.Add(e.Item);
            foreach (var s in new[] { "a", "b", "c", "d" }) concurrent.Enqueue(s);
            Assert.Equal(new[] { "c", "d" }, concurrent.ToArray());
            Assert.Equal(new object[] { "a", "b" }, removed);
        }

        [Fact]
        public void TableDataGivesTheGridLetteredColumnsAndSparseCells()
        {
            var view = new DevExpress.XtraGrid.Views.Grid.GridView();
            var table = new TableData(view, null);
            // The view gets 256 columns named like spreadsheet columns: index 0 is A, 25 is Z, 26
            // is AA and 255 is IV.
            Assert.Equal(256, view.Columns.Count);
            Assert.Equal(new[] { "A", "Z", "AA", "IV" }, new[] { 0, 25, 26, 255 }.Select(i => view.Columns.Cast<DevExpress.XtraGrid.Columns.GridColumn>().ElementAt(i).FieldName));

            // Only cells that were set hold values; others read as null. After setting cell (4,
            // 2), Width is 3 and Height is 5, one more than the second and the first argument.
            table.SetCell(4, 2, "x");
            Assert.Equal("x", table.GetCell(4, 2));
            Assert.Null(table.GetCell(4, 3));
            Assert.Equal(new[] { 3, 5 }, new[] { table.Width, table.Height });
        }

        [Fact]
        public void ClonersMakeIndependentCopies()
        {
            var list = new List<string> { "a" };
            // Adding to the copy leaves the original list with its single item.
            var copy = (List<string>)SimpleCloner.Clone(list);
            copy.Add("b");
            Assert.Single(list);

            var points = new[] { new Point(1, 2) };
            // Point is a struct, so changing the copy's element touches only the copy's array.
            var pointsCopy = Cloner.Clone(points);
            pointsCopy[0].X = 9;
            Assert.Equal(1, points[0].X);

            using (var bitmap = new Bitmap(3, 2))
            {
                bitmap.SetPixel(1, 1, Color.Red);
                using (var bitmapCopy = Cloner.Clone(bitmap))
                {
                    // Repainting the source pixel after cloning leaves the clone red, so pixel
                    // data is not shared.
                    bitmap.SetPixel(1, 1, Color.Blue);
                    Assert.Equal(Color.Red.ToArgb(), bitmapCopy.GetPixel(1, 1).ToArgb());
                }
            }
        }

        [Fact]
        public void SpecialClassesCountAcrossThreads()
        {
            var counter = new MyInt(0);
            // A thousand parallel increments all count, so none are lost.
            System.Threading.Tasks.Parallel.For(0, 1000, i => counter.Increment());
            Assert.Equal(1000, counter.GetValue());

            var flag = new MyBool(false);
            flag.Reverse();
            Assert.True(flag.GetValue());
            Assert.InRange(SpecialMath.NormalDistribution(100, 0.5, 10, 20), 10, 20);
            // Running the draw on a task with a 10 s limit makes a draw that never finishes fail
            // the test instead of hanging it; both results must fall between 10 and 20.
            var draw = System.Threading.Tasks.Task.Run(() => SpecialMath.NormalDistribution(10, 0.05, 10, 20));
            Assert.True(draw.Wait(10000));
            Assert.InRange(draw.Result, 10, 20);
        }

        [Fact]
        public void UniqueFileNamesCountUp()
        {
            GlobalSettings.Load(SettingsTests.CopyOfShipped());
            // FileHelper is used only after GlobalSettings is loaded and the cache cookie path
            // points at a temp folder.
            GlobalSettings.Settings.WriteSetting("Instance", "Main", "CacheCookiePath", Path.Combine(Path.GetTempPath(), "GlobalTrash"));
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var helper = new FileHelper();
            var file = Path.Combine(dir, "report.txt");

            // A free name comes back unchanged; once it is taken, (1) and then (2) is inserted
            // before the extension.
            Assert.Equal(file, helper.CreatePath(file, dir, "sync"));
            File.WriteAllText(file, "");
            var second = helper.CreatePath(file, dir, "sync");
            Assert.Equal(Path.Combine(dir, "report(1).txt"), second);
            File.WriteAllText(second, "");
            Assert.Equal(Path.Combine(dir, "report(2).txt"), helper.CreatePath(file, dir, "sync"));

            string longName = Path.Combine(dir, new string('n', 16) + ".txt");
            // Given a length limit of the path length minus 5, the result is one character shorter
            // than that limit.
            Assert.Equal(longName.Length - 6, helper.CreatePath(longName, dir, "sync", longName.Length - 5).Length);
        }

        [Fact]
        public void ExtensionsHashStripCommentsAndCheckUris()
        {
            // The digest is compared as lowercase hex.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", "abc".GetMD5Hash());
            // Text inside a string literal survives, while the line comment and its \n are
            // replaced by Environment.NewLine.
            Assert.Equal("var s = \"// kept\";\n" + Environment.NewLine + "x", "var s = \"// kept\";\n// gone\nx".RemoveCSharpComments());
            Assert.True("http://example.com/a".CheckUri());
            Assert.False("http://[".CheckUri());
            // Shuffle returns a permutation: sorting it restores 0 to 49.
            var shuffled = Enumerable.Range(0, 50).Shuffle().ToList();
            Assert.Equal(Enumerable.Range(0, 50), shuffled.OrderBy(i => i));

            using (var form = new Form())
            {
                form.Show();
                object[] got = null;
                // The worker calls InvokeIfRequired off the form's thread, so the delegate has to
                // run on that thread. The loop pumps messages there until the worker finishes,
                // whereas blocking in Wait alone would leave the call unserved. The delegate
                // receives the extra arguments as an array.
                var worker = System.Threading.Tasks.Task.Run(() => form.InvokeIfRequired(a => got = a, 1, 2));
                while (!worker.IsCompleted)
                    Application.DoEvents();
                worker.Wait();
                Assert.Equal(new object[] { 1, 2 }, got);
            }
        }
    }
}
