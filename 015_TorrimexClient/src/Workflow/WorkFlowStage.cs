/*
 * Holds one stage's name, texts, state and callbacks, and wraps the callbacks so that a throwing
 * callback becomes a failed StageResult instead of an exception. The engine drives State.
 * CompletedSuccessfully records the outcome of the last callback run, and Reset returns both to
 * their starting values.
 */
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Workflow
{
    public class WorkFlowStage
    {
        #region Properties

        public string StageName { get; }
        public string ProcessingText { get; set; }
        public string FailText { get; set; }
        public StageStates State { get; set; }
        public bool CompletedSuccessfully { get; set; }
        public Func<Task<StageResult>> Function { get; set; }
        public Func<string, Task<StageResult>> FailFunction { get; set; }
        #endregion

        #region Constructor
        public WorkFlowStage(string stageName, string processingText, string failText, Func<Task<StageResult>> function, Func<string, Task<StageResult>> failFunction = null)
        {
            StageName = stageName;
            ProcessingText = processingText;
            FailText = failText;
            Function = function;
            FailFunction = failFunction;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Throws when no Function is set. Otherwise any exception from Function, including reading
        /// IsSuccessful on a null result, yields StageResult(false).
        /// </summary>
        public async Task<StageResult> ProcessFunction()
        {
            if (Function == null)
            {
                throw new NullReferenceException("Processor function callback not set");
            }

            try
            {
                var result = await Function();
                CompletedSuccessfully = result.IsSuccessful;
                return result;
            }
            catch (Exception e)
            {
                return new StageResult(false);
            }

            
        }
        
        
        
        /// <summary>
        /// Passes StageName to FailFunction. If FailFunction is unset, the call throws inside the
        /// try, so the stage reports failure and the engine ends the flow with FlowError.
        /// </summary>
        public async Task<StageResult> ProcessFailFunction()
        {
            if (Function == null)
            {
                throw new NullReferenceException("Processor function callback not set");
            }

            try
            {
                var result = await FailFunction(StageName);
                CompletedSuccessfully = result.IsSuccessful;
                return result;
            }
            catch (Exception e)
            {
                return new StageResult(false);
            }
        }


        public void Reset()
        {
            State = StageStates.WaitingToStart;
            CompletedSuccessfully = false;
        }

        #endregion
    }
}
