/*
 * Tests of WorkFlowEngine's stage sequencing: the order stages run in, how a stage failure and its
 * fail handler end or continue the flow, starting from a named stage, and halting. Each stage body
 * records its name in a shared list. The flow's outcome arrives through the engine's completion,
 * error or cancellation events, whose sender is the stage the flow ended on.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Workflow;
using Xunit;

namespace ClientProcessing.Tests
{
    public class WorkflowTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

        /// <summary>
        /// Builds a stage body that adds its name to the shared list under a lock, since stages may
        /// run off the test thread, and then reports the given success.
        /// </summary>
        private static Func<Task<StageResult>> Stage(List<string> ran, string name, bool ok) => () =>
        {
            lock (ran)
            {
                ran.Add(name);
            }

            return Task.FromResult(new StageResult(ok));
        };

        /// <summary>
        /// Resolves with the stage the flow ended on, whichever of FlowCompleted or FlowError fires
        /// first.
        /// </summary>
        private static Task<WorkFlowStage> Finished(WorkFlowEngine engine)
        {
            var finished = new TaskCompletionSource<WorkFlowStage>();
            engine.FlowCompleted += (s, e) => finished.TrySetResult((WorkFlowStage)s);
            engine.FlowError += (s, e) => finished.TrySetResult((WorkFlowStage)s);
            return finished.Task;
        }

        /// <summary>
        /// The stages run in the order registered; a failed stage whose fail handler fails ends
        /// the flow in error there, and the stages after it never run.
        /// </summary>
        [Fact]
        public async Task StagesRunInOrderAndStopAtFailedStage()
        {
            var ran = new List<string>();
            var engine = new WorkFlowEngine("print batch");
            engine.RegisterStage("load", "Loading", "Load failed", Stage(ran, "load", true));
            // The print stage fails, and its fail handler also reports failure, so nothing
            // recovers and the flow ends in error here.
            engine.RegisterStage("print", "Printing", "Print failed", Stage(ran, "print", false), stage => Task.FromResult(new StageResult(false)));
            engine.RegisterStage("save", "Saving", "Save failed", Stage(ran, "save", true));
            var finished = Finished(engine);

            engine.Run();

            var last = await finished.WaitAsync(Wait);
            Assert.Equal("print", last.StageName);
            Assert.Equal(StageStates.CompleteError, last.State);
            // Save never ran, which shows the flow stops at the failed stage.
            Assert.Equal(new[] { "load", "print" }, ran);
        }

        /// <summary>
        /// A fail handler that recovers lets the flow go on; a stage that throws counts as
        /// failed; Run can start from a named stage.
        /// </summary>
        [Fact]
        public async Task FailHandlerRecoversAndRunStartsAtNamedStage()
        {
            var ran = new List<string>();
            string handled = null;
            var engine = new WorkFlowEngine("recover");
            engine.RegisterStage("skip", "", "", Stage(ran, "skip", true));
            // This body throws rather than returning a failed result. The fail handler is given
            // the stage name, records it and reports success.
            engine.RegisterStage("flaky", "", "", () => throw new InvalidOperationException("flaky"), stage => { handled = stage; return Task.FromResult(new StageResult(true)); });
            engine.RegisterStage("done", "", "", Stage(ran, "done", true));
            var finished = Finished(engine);

            // Starting at "flaky" skips "skip" entirely.
            engine.Run("flaky");

            var last = await finished.WaitAsync(Wait);
            Assert.Equal("done", last.StageName);
            Assert.Equal(StageStates.CompleteSuccess, last.State);
            Assert.Equal("flaky", handled);
            // Only "done" is recorded: "skip" was never started, and flaky's body throws before it
            // could record anything.
            Assert.Equal(new[] { "done" }, ran);
        }
    
        /// <summary>
        /// Halting a running flow cancels it at its current stage; the stages after it never run.
        /// </summary>
        [Fact]
        public async Task HaltCancelsTheFlow()
        {
            var ran = new List<string>();
            var engine = new WorkFlowEngine("halt");
            var inSlowStage = new TaskCompletionSource<bool>();
            // Signals once the stage is entered, then holds for 1.5 s so the halt arrives
            // mid-stage.
            engine.RegisterStage("slow", "", "", async () => { inSlowStage.TrySetResult(true); await Task.Delay(1500); return new StageResult(true); });
            engine.RegisterStage("after", "", "", Stage(ran, "after", true));
            var cancelled = new TaskCompletionSource<WorkFlowStage>();
            engine.FlowCancelled += (s, e) => cancelled.TrySetResult((WorkFlowStage)s);

            engine.Run();
            await inSlowStage.Task.WaitAsync(Wait);
            engine.Halt();

            var stage = await cancelled.Task.WaitAsync(Wait);
            Assert.Equal("slow", stage.StageName);
            Assert.Equal(StageStates.Cancelled, stage.State);
            Assert.False(engine.IsRunning);
            // Waits past the end of the slow stage's delay, to show the next stage is not started
            // once that stage finishes.
            await Task.Delay(2500);
            Assert.Empty(ran);
        }
    }
}
