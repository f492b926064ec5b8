using System.Collections;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests
{
    public class SequenceRunnerTest : EngineTest
    {
        private readonly List<string> log = new List<string>();

        /// <summary>
        /// Each step spans three frames: it logs its start, yields twice, then logs its end.
        /// </summary>
        private IEnumerator Step(string name)
        {
            log.Add(name + " start");
            yield return null;
            yield return null;
            log.Add(name + " end");
        }

        private static PangolinCoroutineRunner NewRunner()
        {
            return new GameObject("CoroutineRunner", typeof(PangolinCoroutineRunner)).GetComponent<PangolinCoroutineRunner>();
        }

        [Fact]
        public void RunsQueuedSequencesOneAfterAnotherAndHoldsThemWhilePaused()
        {
            var sequences = new SequenceRunner();
            sequences.Activate(NewRunner());
            // Paused before queuing: ten frames pass with nothing started, yet work is pending.
            sequences.Pause(true);
            sequences.QueueAppend(Step, "first");
            sequences.QueueAppend(Step, "second");
            EngineLoop.Run(10);
            Assert.Empty(log);
            Assert.True(sequences.HasAnythingToDo());

            sequences.Pause(false);
            EngineLoop.Run(1);
            // Paused mid-sequence: the running one still finishes, but the next is held.
            sequences.Pause(true);
            EngineLoop.Run(10);
            Assert.Equal(new[] { "first start", "first end" }, log);

            // InsertAppend puts the step ahead of the already queued second.
            sequences.InsertAppend(Step, "inserted");
            sequences.Pause(false);
            EngineLoop.Run(20);
            Assert.Equal(new[] { "first start", "first end", "inserted start", "inserted end", "second start", "second end" }, log);
            Assert.False(sequences.HasAnythingToDo());
        }

        [Fact]
        public void ActivatedAgainItStillRunsOneSequenceAtATime()
        {
            var sequences = new SequenceRunner();
            PangolinCoroutineRunner runner = NewRunner();
            sequences.Activate(runner);
            sequences.QueueAppend(Step, "first");
            sequences.QueueAppend(Step, "second");
            EngineLoop.Run(1);
            // Activated again while first runs; second must still wait for first to end.
            sequences.Activate(runner);
            EngineLoop.Run(10);

            Assert.Equal(new[] { "first start", "first end", "second start", "second end" }, log);
        }

        [Fact]
        public void ARunnerWhoseObjectWasDisabledRunsTheQueueOnceActivatedAgain()
        {
            var sequences = new SequenceRunner();
            PangolinCoroutineRunner runner = NewRunner();
            sequences.Activate(runner);
            sequences.QueueAppend(Step, "cut short");
            EngineLoop.Run(1);
            // Deactivating the object stops its coroutines, so the cut-short step never logs its
            // end.
            runner.gameObject.SetActive(false);
            EngineLoop.Run(1);
            sequences.QueueAppend(Step, "queued");
            runner.gameObject.SetActive(true);
            // Activated after re-enabling, the queue runs again from the step queued meanwhile;
            // the cut-short one is not resumed.
            sequences.Activate(runner);
            EngineLoop.Run(10);

            Assert.Equal(new[] { "cut short start", "queued start", "queued end" }, log);
        }
    }
}
