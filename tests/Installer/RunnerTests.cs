/*
 * Exercises the install runner and the requirement checks. The runner tests build StepsInstruction
 * or CompositeAction from CustomAction delegates that write to a shared log, so the order of Do
 * and Undo calls can be compared directly, with TestProcessor giving the rollback and the
 * completion signal. The requirement tests call Define and then read IsAvailable, BreakProccess or
 * IsWarning, some of them against real processes on the running system.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System;
using InstInterface.InstallerActions;
using InstInterface.Requirements;
using InstResources;
using Xunit;

namespace Tests.Installer
{
    public class RunnerTests
    {
        [Fact]
        public void FailingStepReportsAnErrorAndRollbackUndoesTheStepsDone()
        {
            var log = new List<string>();
            var instruction = new StepsInstruction();
            instruction.Steps.Add(new CustomAction { CustomName = "first", DoFunc = () => { log.Add("do first"); return true; }, UndoFunc = () => log.Add("undo first") });
            // The second step fails, so the third, at 80 percent, must never run, which is why it
            // needs no UndoFunc.
            instruction.Steps.Add(new CustomAction { CustomName = "second", StartPercent = 50, DoFunc = () => { log.Add("do second"); return false; }, UndoFunc = () => log.Add("undo second") });
            instruction.Steps.Add(new CustomAction { CustomName = "third", StartPercent = 80, DoFunc = () => { log.Add("do third"); return true; } });
            // Giving the processor the instruction is what lets its first error start
            // RollbackActions.
            var processor = new TestProcessor { Instruction = instruction, InstallPath = Scratch.NewFolder() };
            instruction.InstructionProcessor = processor;

            instruction.DoActions();

            // Rollback runs on the thread TestProcessor starts, so the test waits up to 10 seconds
            // for InstallProcessDone rather than checking right after DoActions.
            Assert.True(processor.Finished.WaitOne(10000));
            Assert.False(processor.Success);
            Assert.Single(processor.Errors);
            // The failed step is undone too, and undo runs in reverse order: second before first.
            Assert.Equal(new[] { "do first", "do second", "undo second", "undo first" }, log);
        }

        [Fact]
        public void AbortBetweenCompositeChildrenUndoesOnlyTheChildrenThatRan()
        {
            var log = new List<string>();
            var processor = new TestProcessor();
            var composite = new CompositeAction { Processor = processor };
            // The first child raises the abort flag itself, so the composite is expected to check
            // the flag between children and never run the second.
            composite.Actions.Add(new CustomAction { DoFunc = () => { processor.IsAbortedByUser = true; return true; }, UndoFunc = () => log.Add("undo first") });
            composite.Actions.Add(new CustomAction { DoFunc = () => true, UndoFunc = () => log.Add("undo second") });

            Assert.False(composite.Do());
            // Undo is expected to reach only the children that ran, here just the first.
            composite.Undo();

            Assert.Equal(new[] { "undo first" }, log);
        }

        [Fact]
        public void CompletionWaitsForPostActionsThatSleep()
        {
            bool postDone = false;
            // Post sleeps 3 seconds before setting postDone.
            var instruction = new StepsInstruction { Post = () => { System.Threading.Thread.Sleep(3000); postDone = true; } };
            var processor = new TestProcessor { Instruction = instruction, InstallPath = Scratch.NewFolder() };
            instruction.InstructionProcessor = processor;

            instruction.DoActions();

            // No wait is used, so both asserts hold only if DoActions returns after PostActions
            // has finished and completion has been reported.
            Assert.True(processor.Success);
            Assert.True(postDone);
        }

        [Fact]
        public void UpdateTakesTheInstallPathBackFromTheOldProductFolder()
        {
            string root = Scratch.NewFolder();
            // The old instruction only serves to compute the product folder that an install into
            // root would use.
            var old = new StepsInstruction { InstructionProcessor = new TestProcessor { InstallPath = root } };
            var processor = new TestProcessor();
            // The update's processor starts with no InstallPath; the test expects the update to
            // take it back from UpdatedProduct.InstallDir, giving root again.
            var update = new StepsInstruction
            {
                InstructionProcessor = processor,
                Status = InstInterface.ProductInstructionStatusEnum.Update,
                UpdatedProduct = new InstInterface.ProductDescription { Name = "Steps", InstallDir = old.InstallProductPath }
            };

            update.DoActions();

            Assert.True(processor.Success);
            Assert.Equal(root, processor.InstallPath);
        }

        [Fact]
        public void RedistributableIsDefinedOnlyWhenAskedAndSkippedWithNoAdd()
        {
            var requirement = new RedistributableRequirement { ResourceName = "vcredist2010x86", Version = "2010 x86", SuccessCodes = new List<int> { 0 } };
            // Before Define has run, the requirement does not break the process.
            Assert.False(requirement.BreakProccess);

            // With NoAddSoftware set, Define is expected to count the requirement as met and not
            // break the process.
            requirement.NoAddSoftware = true;
            requirement.Define();

            Assert.True(requirement.IsAvailable);
            Assert.False(requirement.BreakProccess);
        }

        [Fact]
        public void RedistributableThatCannotRunBreaksTheProcess()
        {
            // The resource comes back empty, so there is nothing to run; Define must then report
            // the requirement unmet and break the process.
            Assert.Empty(ResourcesProvider.GetResource("vcredist2010x86"));
            var requirement = new RedistributableRequirement { ResourceName = "vcredist2010x86", Version = "2010 x86", Parameters = "/q", SuccessCodes = new List<int> { 0 } };

            requirement.Define();

            Assert.False(requirement.IsAvailable);
            Assert.True(requirement.BreakProccess);
        }

        [Fact]
        public void DotNetFrameworkMissingWithoutItsSetupIsReportedNotThrown()
        {
            var requirement = new DotNetFrameworkRequirement { VersionDotNet = "v4.0 Full", ResourceName = "dotnet", Parameters = "/norestart", SuccessCodes = new List<int> { 0, 1641, 3010 } };

            // A missing framework is expected to show up through IsAvailable; Define must not
            // throw.
            requirement.Define();

            Assert.False(requirement.IsAvailable);
        }

        [Fact]
        public void MinimumOsVersionComparesWithTheRunningSystem()
        {
            var requirement = new MinOSVersionRequirement { Version = MinOSVersionRequirement.OSNamesEnum.WindowsXP };

            requirement.Define();

            // The expected result is worked out from the running system's version, so the test
            // holds on systems both below and above 5.1.2600.
            Assert.Equal(Environment.OSVersion.Version >= new Version(5, 1, 2600, 0), requirement.IsAvailable);
            Assert.Contains("Windows XP", requirement.Name);

            // An enum value with no version mapped to it counts as unmet.
            var unmapped = new MinOSVersionRequirement { Version = (MinOSVersionRequirement.OSNamesEnum)6 };
            unmapped.Define();
            Assert.False(unmapped.IsAvailable);
        }

        [Fact]
        public void BitGuardRunningGivesAWarningButStaysAvailable()
        {
            var requirement = new BitGuardWarningRequirement();
            requirement.Define();
            // With no process of that name running yet, no warning is given.
            Assert.False(requirement.IsWarning);

            // A copy of sleep named bg, run with 30, stays alive for 30 seconds; the test expects
            // Define to warn while a process with this name runs.
            string bg = System.IO.Path.Combine(Scratch.NewFolder(), "bg");
            System.IO.File.Copy("/bin/sleep", bg);
            using (var process = Process.Start(new ProcessStartInfo(bg, "30") { UseShellExecute = false }))
            {
                try
                {
                    // a process that exits while the list is read makes Define give up; ask again then
                    for (int i = 0; i < 5 && !requirement.IsWarning; i++)
                        requirement.Define();
                    Assert.True(requirement.IsWarning);
                    Assert.True(requirement.IsAvailable);
                }
                finally
                {
                    // The process is killed in finally so it does not outlive a failed assert.
                    process.Kill();
                }
            }
        }

        [Fact]
        public void RunningProcessRequirementFailsOnlyWhileThatProcessRuns()
        {
            // The test's own process name is surely running, so that requirement must fail; the
            // other name is expected to be absent.
            var running = new RunningProcessRequirement { ProcessName = Process.GetCurrentProcess().ProcessName };
            var absent = new RunningProcessRequirement { ProcessName = "GallaNoMCS" };

            running.Define();
            // a process that exits while the list is read makes Define give up; ask again then
            for (int i = 0; i < 5 && !absent.IsAvailable; i++)
                absent.Define();

            Assert.False(running.IsAvailable);
            Assert.True(absent.IsAvailable);
        }
    }
}
