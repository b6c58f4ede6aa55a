/*
 * Runs registered stages in order on a background task, driving each through a small state machine
 * polled every half second. A stage waits, then runs its function, and on failure runs its fail
 * function. Success moves on to the next stage, and the last success ends the flow with
 * FlowCompleted, while an unrecovered failure ends it with FlowError. Run or Resume start the loop
 * and Halt cancels it. The loop releases the task, token source and running flag itself when it
 * stops, which lets a later Run start again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Torrimex.Client.Workflow
{
    public class WorkFlowEngine
    {

        #region Variables
        private bool _workerRunning = false;
        private Task _workflowTask = null;
        private CancellationTokenSource _cancellationTokenSource = null;
        private readonly List<WorkFlowStage> _workFlowStages;
        #endregion

        #region Properties
        public WorkFlowStage CurrentStage { get; private set; }
        public string FriendlyName { get; set; }
        public bool IsRunning => _workerRunning;
        #endregion

        #region Events
        public event EventHandler FlowStarted;
        public event EventHandler FlowError;
        public event EventHandler FlowCompleted;
        public event EventHandler FlowCancelled;
        /// <summary>
        /// Stage and flow events pass the stage as sender and are raised on the background task.
        /// FlowStarted passes the engine and is raised on the caller's thread.
        /// </summary>
        public event EventHandler StageChanged;
        #endregion

        #region Constructor

        public WorkFlowEngine(string friendlyName)
        {
            FriendlyName = friendlyName;
            _workFlowStages = new List<WorkFlowStage>();
        }

        #endregion

        #region Control methods

        public void RegisterStage(WorkFlowStage workFlowStage)
        {
            _workFlowStages.Add(workFlowStage);
        }

        public void RegisterStage(string stageName, string processingText, string failText, Func<Task<StageResult>> function, Func<string, Task<StageResult>> failFunction = null)
        {
            WorkFlowStage stage = new WorkFlowStage(stageName, processingText, failText, function, failFunction);
            _workFlowStages.Add(stage);
        }


        /// <summary>
        /// Every stage is reset first, so a second run repeats all of them. An unknown stageName
        /// falls back to the first stage, and with no stages registered First throws
        /// InvalidOperationException to the caller.
        /// </summary>
        public void Run(string stageName = null)
        {
            //Prevent running the worker thread multiple times;
            if (_workflowTask != null)
            {
                return;
            }

            _workFlowStages.ForEach((s) =>
            {
                s.Reset();
            });

            CurrentStage = null;
            if (string.IsNullOrEmpty(stageName))
            {
                //Assign to first stage
                CurrentStage = _workFlowStages.First();
            }
            else
            {
                //Get desired starting stage
                CurrentStage = _workFlowStages.FirstOrDefault(s => s.StageName == stageName);
                if (CurrentStage == null)
                {
                    CurrentStage = _workFlowStages.First();
                }
            }

            RunInternal();
        }

        /// <summary>
        /// Only the current stage is put back to WaitingToStart. The others keep their states, so
        /// stages already at CompleteSuccess are passed over when reached.
        /// </summary>
        public void Resume()
        {
            //Prevent running the worker thread multiple times;
            if (_workflowTask != null)
            {
                return;
            }

            CurrentStage.State = StageStates.WaitingToStart;
            RunInternal();
        }

        /// <summary>
        /// Cancels the loop, marks the current stage Cancelled and raises FlowCancelled on the
        /// caller's thread. Any exception, such as from having no current stage, is swallowed.
        /// </summary>
        public void Halt()
        {
            try
            {
                ReleaseWorkflowEngineResources();
                CurrentStage.State = StageStates.Cancelled;
                RaiseWorkflowCancelledEvent(CurrentStage);
            }
            catch
            {
                
            }
        }

        private void ReleaseWorkflowEngineResources()
        {
            // The loop checks its own token on each pass and after each stage function, so
            // cancelling ends it even if a later run sets _workerRunning again.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = null;
            _workerRunning = false;
            _workflowTask = null;
        }

        #endregion

        private void RunInternal()
        {
            _workerRunning = true;
            FlowStarted?.Invoke(this, System.EventArgs.Empty);

            // A fresh source per run; the loop captures its own token and source so an older loop
            // still winding down is not confused with the newer run.
            var cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;
            _cancellationTokenSource = cancellationTokenSource;
            _workflowTask = Task.Run(async () =>
            {
                //Stage Loop
                while (_workerRunning && !token.IsCancellationRequested)
                {
                    switch (CurrentStage.State)
                    {
                        // One stage takes three passes: WaitingToStart becomes InProgress, the
                        // next pass runs the function and sets CompleteSuccess, and the third
                        // advances. With the 500 ms delay after each pass, a three-stage
                        // successful flow spends about 4 s waiting over nine passes.
                        case StageStates.WaitingToStart:
                            CurrentStage.State = StageStates.InProgress;
                            RaiseStageChangedEvent(CurrentStage);
                            break;
                
                        case StageStates.InProgress:
                            var stageFunctionResult = await CurrentStage.ProcessFunction();
                            // A cancel during the stage function leaves the state unchanged with
                            // no event raised, and the while condition then ends the loop.
                            if (token.IsCancellationRequested)
                            {
                                break;
                            }
                            
                            if (stageFunctionResult.IsSuccessful)
                            {
                                CurrentStage.State = StageStates.CompleteSuccess;
                            }
                            else
                            {
                                CurrentStage.State = StageStates.Error;
                            }

                            RaiseStageChangedEvent(CurrentStage);
                            break;

                        case StageStates.Error:
                            // No StageChanged is raised here. A recovered stage advances on the
                            // next pass, and an unrecovered one raises FlowError then.
                            var stageFailFunctionResult = await CurrentStage.ProcessFailFunction();
                            if (token.IsCancellationRequested)
                            {
                                break;
                            }
                            if (stageFailFunctionResult.IsSuccessful)
                            {
                                CurrentStage.State = StageStates.CompleteSuccess;
                            }
                            else
                            {
                                CurrentStage.State = StageStates.CompleteError;
                            }
                            break;

                        case StageStates.CompleteSuccess:
                            var completedStage = CurrentStage;
                            // GetNextStage returns null after the last stage, leaving CurrentStage
                            // null, so completion is reported with the stage that just finished.
                            CurrentStage = GetNextStage();
                            if (CurrentStage != null)
                            {
                                RaiseStageChangedEvent(CurrentStage);
                            }
                            else
                            {
                                RaiseWorkflowCompletedEvent(completedStage);
                            }

                            break;
                        
                        case StageStates.Cancelled:
                            RaiseWorkflowCancelledEvent(CurrentStage);
                            break;
                
                        case StageStates.CompleteError:
                            RaiseWorkflowErrorEvent(CurrentStage);
                            break;

                      
                        default:
                            break;
                    }

                    if (_workerRunning)
                    {
                        await Task.Delay(500);    
                    }
                }

                // Only the loop whose source is still current releases resources. After Halt or a
                // newer run the field is null or points elsewhere, and releasing here would tear
                // down that state.
                if (_cancellationTokenSource == cancellationTokenSource)
                {
                    ReleaseWorkflowEngineResources();
                }

            }, token);
        }

        #region Event raising

        private void RaiseStageChangedEvent(WorkFlowStage stage)
        {
            StageChanged?.Invoke(stage, System.EventArgs.Empty);

        }
        
        private void RaiseWorkflowCancelledEvent(WorkFlowStage stage)
        {
            _workerRunning = false;

            FlowCancelled?.Invoke(stage, System.EventArgs.Empty);
        }

        private void RaiseWorkflowCompletedEvent(WorkFlowStage stage)
        {
            _workerRunning = false;

            FlowCompleted?.Invoke(stage, System.EventArgs.Empty);
        }
        
        private void RaiseWorkflowErrorEvent(WorkFlowStage stage)
        {
            _workerRunning = false;

            FlowError?.Invoke(stage, System.EventArgs.Empty);
        }

        #endregion

        #region Helper methods
        /// <summary>
        /// Position is found with IndexOf, which returns the first match, so a stage instance
        /// registered twice always resolves to its earlier slot.
        /// </summary>
        private WorkFlowStage GetNextStage()
        {
            int currentIndex = _workFlowStages.IndexOf(CurrentStage);

            //Check that there is another stage
            if (currentIndex < _workFlowStages.Count - 1)
            {
                int nextIndex = currentIndex + 1;
                return _workFlowStages[nextIndex];
            }

            return null;
        }
        #endregion
    }
}
