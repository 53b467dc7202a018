/*
 * Exercises the log library piece by piece: the static InternalError queue and its ErrorPutted
 * event, per-project trace files, build message text and parsing, the two build loggers, the
 * static SimpleWriter, and XML serialization of SerializedTuple. InternalError is process-wide
 * static state. Tests that change its settings with Init set them back in a finally block. The
 * queue tests that read records by Guid use a fresh Guid so records from other tests don't mix in.
 * Files and folders the tests create are removed in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CyneRex.LogLibrary;
using Microsoft.Build.BuildEngine;
using PHP.Core;
using Xunit;

namespace Tests.Smalllibs
{
    public class LogLibraryTests
    {
        [Fact]
        public void PutErrorQueuesTheRecordAndRaisesErrorPutted()
        {
            var guid = Guid.NewGuid();
            var raised = new List<InternalErrorStruct>();
            Action<InternalErrorStruct> handler = e => raised.Add(e);
            // ErrorPutted is static, so the handler is detached in finally; left attached, it
            // would keep collecting records raised by later tests.
            InternalError.ErrorPutted += handler;
            try
            {
                InternalError.PutError(InternalErrorStruct.ErrorType.wrong, "module", "failed", guid);
            }
            finally
            {
                InternalError.ErrorPutted -= handler;
            }
            var queued = InternalError.GetErrors(new[] { guid }).Single();
            // Assert.Same shows the event hands out the very record instance that sits in the
            // queue.
            Assert.Same(queued, raised.Single());
            // ClassOfErrorMessage holds the ErrorType member's name as text.
            Assert.Equal("wrong", queued.ClassOfErrorMessage);
            Assert.Equal("module", queued.ErrorWay);
            Assert.Equal("failed", queued.ErrorMessage);
        }

        [Fact]
        public void QueueKeepsTheNewestRecordsUpToTheLimitAndTruncatesLongText()
        {
            var guid = Guid.NewGuid();
            // With 3 as the second argument, the six puts leave the newest three records: m3, m4
            // and the long record, while m0 to m2 are dropped.
            InternalError.Init(2, 3);
            try
            {
                for (int i = 0; i < 5; i++)
                    InternalError.PutError(InternalErrorStruct.ErrorType.Basic, "way", "m" + i, guid);
                // Both strings are 100001 characters long, and each comes back 100000 long.
                InternalError.PutError(InternalErrorStruct.ErrorType.info, new string('w', 100001), new string('m', 100001), guid);
            }
            finally
            {
                // Init changes settings shared by every test, so they are set back even if a put
                // throws.
                InternalError.Init(2, 300);
            }
            var errors = InternalError.GetErrors(new[] { guid });
            // Records come back oldest first, so the long record is at index 2.
            Assert.Equal(new[] { "m3", "m4" }, errors.Take(2).Select(e => e.ErrorMessage));
            Assert.Equal(100000, errors[2].ErrorMessage.Length);
            Assert.Equal(100000, errors[2].ErrorWay.Length);
        }

        [Fact]
        public void ExpiredRecordsArePrunedWhenTheirBucketIsWritten()
        {
            var guid = Guid.NewGuid();
            // With 0 as the first argument, a record is already expired 20 ms later. The second
            // put into the same Guid bucket prunes "old", leaving only "new".
            InternalError.Init(0, 300);
            try
            {
                InternalError.PutError(InternalErrorStruct.ErrorType.Message, "way", "old", guid);
                Thread.Sleep(20);
                InternalError.PutError(InternalErrorStruct.ErrorType.Message, "way", "new", guid);
            }
            finally
            {
                InternalError.Init(2, 300);
            }
            Assert.Equal("new", InternalError.GetErrors(new[] { guid }).Single().ErrorMessage);
        }

        [Fact]
        public void LabelledErrorsGoToTheSharedBucketAndCanBeClearedById()
        {
            // A string label in place of a Guid files the record under Guid.Empty, a bucket other
            // labelled puts also fill, so the record is picked as the last one in it.
            InternalError.PutError(InternalErrorStruct.ErrorType.path, "way", "labelled", "label");
            var record = InternalError.GetErrors(new[] { Guid.Empty }).Last();
            Assert.Equal("labelled", record.ErrorMessage);
            // GetErrors without arguments also returns the records of the shared bucket.
            Assert.Contains(record, InternalError.GetErrors());

            // Clearing by the record's Id removes it from what GetErrors returns.
            InternalError.ClearSpecialErrors(new[] { record.Id });
            Assert.DoesNotContain(record, InternalError.GetErrors());
        }

        [Fact]
        public void ProjectTraceWritesOnlyWhileItsTaskIsTraced()
        {
            var taskId = Guid.NewGuid();
            string project = "t" + taskId.ToString("N");
            // The trace file is Personal\CyneRex\Traces\<project>\7.txt. The project name is built
            // from the new task Guid so that no other run shares the folder.
            string dir = string.Format("{0}\\CyneRex\\Traces\\{1}", Environment.GetFolderPath(Environment.SpecialFolder.Personal), project);
            string path = string.Format("{0}\\{1}.txt", dir, 7);
            using (var trace = new ProjectTrace(taskId, 7, project))
            {
                try
                {
                    // While the task is not traced nothing reaches disk. Only the latest of these
                    // lines survives, since "first" never shows up in the file.
                    trace.PutTraceInfo(ProjectTrace.Direction.In, "first");
                    trace.PutTraceInfo(ProjectTrace.Direction.In, "buffered");
                    Assert.False(File.Exists(path));

                    // Between AddTaskId and DeleteTaskId the file gets, in order, a start marker,
                    // the last buffered line and the traced line.
                    ProjectTrace.AddTaskId(taskId);
                    trace.PutTraceInfo(ProjectTrace.Direction.Good, "traced", "15");
                    ProjectTrace.DeleteTaskId(taskId);
                    // After DeleteTaskId nothing more is written, so the file keeps three lines.
                    trace.PutTraceInfo(ProjectTrace.Direction.Bad, "dropped");

                    var lines = File.ReadAllLines(path);
                    Assert.Equal(3, lines.Length);
                    Assert.EndsWith("|Info|---Trace Start---|", lines[0]);
                    // Direction names are padded to four characters, so In appears as "In  ". The
                    // optional third argument fills the field after the message, as "15" shows.
                    Assert.EndsWith("|In  |buffered|", lines[1]);
                    Assert.EndsWith("|Good|traced|15", lines[2]);
                }
                finally
                {
                    // Unregistering again covers an assertion failing before the earlier
                    // DeleteTaskId.
                    ProjectTrace.DeleteTaskId(taskId);
                    if (Directory.Exists(dir))
                        Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void BuildMessageTextParsesBackToLineAndColumn()
        {
            int line, column;
            // Parse reads back the line and column that CreateFullMessage wrote: 12 and 4 here.
            var message = new BuildMessage(BuildMessageType.Error, "Failed", "a.cs", 12, 4);
            BuildMessage.Parse(message.CreateFullMessage(), out line, out column);
            Assert.Equal(new[] { 12, 4 }, new[] { line, column });

            // An empty message text still round-trips, giving 3 and 7.
            BuildMessage.Parse(new BuildMessage(BuildMessageType.Warning, "", "a.cs", 3, 7).CreateFullMessage(), out line, out column);
            Assert.Equal(new[] { 3, 7 }, new[] { line, column });

            // Bracketed text without line and column labels yields -1 for both.
            BuildMessage.Parse("a [b] c [d]", out line, out column);
            Assert.Equal(new[] { -1, -1 }, new[] { line, column });
            // A non-numeric line value gives -1, while the column, 2, is still read.
            BuildMessage.Parse("[Строка x; Колонка 2]", out line, out column);
            Assert.Equal(new[] { -1, 2 }, new[] { line, column });
        }

        [Fact]
        public void MSBuildLoggerCollectsWarningsAndErrorsOfABuild()
        {
            // A unique temp project file, deleted in finally.
            string project = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".proj");
            // The only target raises one warning and one error through the MSBuild Warning and
            // Error tasks, each naming a file.
            File.WriteAllText(project,
                "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\" DefaultTargets=\"Build\">" +
                "<Target Name=\"Build\"><Warning Text=\"careful\" File=\"a.cs\" /><Error Text=\"broken\" File=\"b.cs\" /></Target>" +
                "</Project>");
            var messages = new List<BuildMessage>();
            try
            {
                var engine = new Engine();
                engine.RegisterLogger(new MSBuildLogger(messages));
                // The Error task fails the build, so BuildProjectFile returns false.
                Assert.False(engine.BuildProjectFile(project));
                engine.UnregisterAllLoggers();
            }
            finally
            {
                File.Delete(project);
            }
            // The logger appends to the list it was given, in event order: the warning first, then
            // the error.
            Assert.Equal(2, messages.Count);
            Assert.Equal(BuildMessageType.Warning, messages[0].Type);
            Assert.Equal("careful", messages[0].Message);
            Assert.Equal("a.cs", messages[0].File);
            Assert.Equal(BuildMessageType.Error, messages[1].Type);
            Assert.Equal("broken", messages[1].Message);
        }

        [Fact]
        public void PhalangerLoggerStoresDiagnosticsAndMarksErrors()
        {
            var sink = new PhalangerBuildLogger();
            // Messages is not set yet, so this error is not stored. It is still counted:
            // ErrorCount reaches 2 from this report and the fatal one.
            sink.Report(1, "not stored", ErrorSeverity.Error, 0, "a.php", new ErrorPosition(1, 1, 1, 1));
            sink.Messages = new List<BuildMessage>();
            sink.Report(2, "notice", ErrorSeverity.Warning, 0, "a.php", new ErrorPosition(3, 5, 3, 9));
            // FatalError is stored as BuildMessageType.Error.
            sink.Report(3, "fatal", ErrorSeverity.FatalError, 0, "b.php", new ErrorPosition(8, 2, 8, 4));

            Assert.Equal(2, sink.ErrorCount);
            Assert.Equal(1, sink.WarningCount);
            Assert.Equal(new[] { BuildMessageType.Warning, BuildMessageType.Error }, sink.Messages.Select(m => m.Type));
            // Line and column are taken from the position values 3 and 5.
            Assert.Equal(new[] { 3, 5 }, new[] { sink.Messages[0].Line, sink.Messages[0].Column });
            Assert.Equal("b.php", sink.Messages[1].File);
        }

        [Fact]
        public void SimpleWriterCreatesAndAppendsToAFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            string other = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            try
            {
                // SimpleWriter keeps one current file. Create starts a file, AppendText reopens
                // one at its end, and after Close the written text is on disk.
                SimpleWriter.Create(path);
                SimpleWriter.Write("one");
                SimpleWriter.Close();
                SimpleWriter.AppendText(path);
                SimpleWriter.Write(" two");
                SimpleWriter.Close();
                Assert.Equal("one two", File.ReadAllText(path));

                SimpleWriter.AppendText(path);
                SimpleWriter.Write(" three");
                // Opening another file while one is open finishes the current one, so " three"
                // still lands in the first file.
                SimpleWriter.Create(other);
                SimpleWriter.Write("four");
                // AppendText on the file already open keeps both writes, giving "four five".
                SimpleWriter.AppendText(other);
                SimpleWriter.Write(" five");
                SimpleWriter.Close();
                Assert.Equal("one two three", File.ReadAllText(path));
                Assert.Equal("four five", File.ReadAllText(other));
            }
            finally
            {
                File.Delete(path);
                File.Delete(other);
            }
        }

        [Fact]
        public void SerializedTupleRoundTripsThroughXmlAttributes()
        {
            var tuple = new CyneRex.LogLibrary.Helpers.SerializedTuple<string, int, bool>("a", 2, true);
            var serializer = new System.Xml.Serialization.XmlSerializer(tuple.GetType());
            var text = new StringWriter();
            serializer.Serialize(text, tuple);
            // Each item becomes an XML attribute named Item1 to Item3, with the bool written as
            // "true".
            Assert.Contains("Item1=\"a\" Item2=\"2\" Item3=\"true\"", text.ToString());
            // The deserialized tuple is a new instance, so this == holds only by comparing item
            // values.
            Assert.True(tuple == (CyneRex.LogLibrary.Helpers.SerializedTuple<string, int, bool>)serializer.Deserialize(new StringReader(text.ToString())));
        }
    }
}
