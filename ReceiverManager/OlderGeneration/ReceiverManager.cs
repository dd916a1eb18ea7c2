/*
 * Controls an array of networked receivers over a request and answer packet protocol. It covers
 * broadcast discovery, detection of the chain order through sync-out and sync-in probes,
 * configuration, starting and stopping measurements, and rebuilding multi-frame traces. Each
 * command goes through SendPacketToReceiver, which takes a send lock keyed on the command, records
 * the packet number in SentPackets and adds a count to cdeWaitAnswer. InterpretMessage, on the
 * receive path, matches each answer by packet number and passes it to ProcessAnswer, which queues
 * it in receivedAnswers and signals the countdown that WaitForAnswers blocks on. Callers therefore
 * send, wait, then read answers in order, and discovery runs on its own task as a state machine
 * driven through the StateForScanning setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using QuadaLor.Core;
using Quadalor.Ethernet;
using RaptorData;
using System.Timers;

namespace ReceiverManager
{    
    /// <summary>
    /// Answers only release a waiting command when they come in through InterpretMessage on this
    /// same instance. The send side and the receive side share SentPackets, cdeWaitAnswer and
    /// receivedAnswers. Every sender, on any thread, must go through SendPacketToReceiver so that
    /// the single send lock and the answer bookkeeping stay consistent.
    /// </summary>
    public class ReceiverManager : QuadaLor.Core.IMessageInterpretator<FrameData>, IReceiverManager
    {
        // does not collide with timeout codes (1-6), command codes and subcommand codes
        const int ErrorCodeStartNumber = 1000;

        const int TimeoutDetectReceivers = 10000;
        
        /// <summary>
        /// Event raised when a issue is detected during measurement
        /// </summary>
        public event EventHandler<IssueInfo> IssueEvent;
        /// <summary>
        /// Raised from inside the StateForScanning setter while lockObjectForSetState is held, and
        /// carries the value that was actually stored. That can differ from the value requested,
        /// for example when a pending stop replaces it. Handlers run on whichever thread changed
        /// the state, most often the detection task started by StartDetectionOfReceivers.
        /// </summary>
        public event EventHandler<StateForScanningEnum> ScanningStateChangedEvent;
        /// <summary>
        /// Raised by ProcessCompletedTraces when a write result is MeasureComplete or
        /// TraceBasedOnTime and the project reports that every trace has been written. The event
        /// argument is always null.
        /// </summary>
        public event EventHandler MeasureCompleteEvent;
        /// <summary>
        /// Carries a level, a status code and a message. In the calls shown the code is 0 for
        /// progress messages and ErrorCodeStartNumber for failures. It is raised synchronously by
        /// SendStatusEvent, mostly from the detection task, so handlers delay the scan while they
        /// run.
        /// </summary>
        public event Action<LogLevelEnum, int, string> StatusEvent;

        /// <summary>
        /// Debug logging level to use
        /// </summary>
        public DebugLoggingLevelsEnum DebugLogLevel;

        /// <summary>
        /// Queue for asynchronous dispatch of issue events on MainGui
        /// </summary>
        private System.ComponentModel.AsyncOperation asyncOperation;

        /// <summary>
        /// Timeout for answer from receiver, ms
        /// </summary>
        private int timeoutForAnswer = 500;
        /// <summary>
        /// Handshake flag between AbortWaitForAnswer and WaitForAnswers. The aborter sets it before
        /// forcing the countdown open. The blocked waiter clears it as soon as its Wait returns,
        /// which tells the aborter, polling in a loop, that the sender has left its wait.
        /// </summary>
        private bool AbortCommandPending = false;
        /// <summary>
        /// Starts at 1. That base count is removed by WaitForAnswers, each pending packet adds one
        /// through AddCount, and each answer removes one in ProcessAnswer. The event can therefore
        /// only reach zero once a waiter has committed and every pending answer has arrived. Reset
        /// after each wait restores the base of 1 for the next command.
        /// </summary>
        private CountdownEvent cdeWaitAnswer = new CountdownEvent(1);

        /// <summary>
        /// Mode to use when scanning antennas (receivers)
        /// </summary>
        private StopScanModeEnum StopScanMode = StopScanModeEnum.StopWhenDetectionComplete;

        /// <summary>
        /// Serializes every write to the scan state. Writes come from the detection task,
        /// StopDetection, ProcessAnswer on the receive thread, RetryDetection and the scan timer.
        /// </summary>
        private object lockObjectForSetState = new object();

        /// <summary>
        /// Wake-up signal for the detection task. It is set when a new receiver answers the
        /// broadcast, when a retry is requested from WaitForUserAction, by StopDetection, and by
        /// CloseAsync. The scan loop resets it after each wait, so every set wakes one waiting
        /// pass.
        /// </summary>
        private ManualResetEvent mreDetectReceivers = new ManualResetEvent(false);
        /// <summary>
        /// Task for detect receiver process on another thread
        /// </summary>
        private Task detectReceiverTask;
        /// <summary>
        /// Entry counter for EnableTimeAndNmeaFromInternalGps. Only the call that raises it from 0
        /// to 1 starts the worker task. Internal GPS packets that arrive while the worker runs undo
        /// their own increment and return, so the two configuration commands never run twice at the
        /// same time.
        /// </summary>
        private int lockEnableTimeAndNmeaFromInternalGps;
        /// <summary>
        /// Shared sender that hands out packet numbers and transmits packets.
        /// SendBroadcastToReceivers passes a null endpoint for discovery. Every other call passes a
        /// receiver's IpEndPoint.
        /// </summary>
        private IMessageSenderEthernet messageSender;
        /// <summary>
        /// Guards SentPackets and the changes to the count on cdeWaitAnswer between sending
        /// threads, the receive path in InterpretMessage and ProcessAnswer, and WaitForAnswers.
        /// </summary>
        private Mutex mutexAnswers = new Mutex();
        /// <summary>
        /// Held by StopDetection while it changes the state and creates its wait handle. The setter
        /// acquires and releases it before leaving StopScanningProcess for None. The scan therefore
        /// cannot reach None, and signal the handle, while a stop request is only half set up.
        /// </summary>
        private Mutex mutexStopOrderOngoing = new Mutex();
        /// <summary>
        /// Number of expected answers from receivers for commands sent (one received per answering raptor unit). 
        /// Set to 1 to expect one answer from all commands, regardless of receiver setup/held by units. 
        /// </summary>
        private int NumberOfAnswersExpectedPerCommand = 1;
        /// <summary>
        /// Template header built once in the constructor. Command packets are built on a copy of
        /// it. SendBroadcastToReceivers and CreatePacketForRecipientForTestMode write straight into
        /// this array, so its packet number, command and data bytes reflect the last such call.
        /// </summary>
        private byte[] packetHeaderForDataToReceivers;
        /// <summary>
        /// Holds the CommandInfo matched for the answer InterpretMessage is currently decoding, or
        /// null when that answer is to be dropped. It is set and read only inside InterpretMessage.
        /// </summary>
        private CommandInfo processedAnswer;
        /// <summary>
        /// One scratch instance reused for every measurement packet. bytePerSample must be set
        /// before sample frames arrive, which StartMeasure, TriggerPulse and SetTestMode all do,
        /// because ProcessMeasurementPacket divides byte lengths and offsets by it.
        /// </summary>
        private ProcessTraceDataVariables ProcessTraceData = new ProcessTraceDataVariables();
        /// <summary>
        /// Project whose receiver list, status flags, trigger settings and trace writers almost
        /// every method reads or writes. Only the Receivers property checks it for null.
        /// </summary>
        private ProjectInfo Project;
        /// <summary>
        /// Created lazily by GetRandomWaitTimeForRestartScan on first use.
        /// </summary>
        private Random random;
        /// <summary>
        /// FIFO holding up to 64 answers, but only those of Wait and DoNotWait commands. Callers
        /// take the head right after a waited command, or clear the whole buffer after a batch of
        /// DoNotWait sends followed by a single wait.
        /// </summary>
        private RingBuffer<Answer> receivedAnswers = new RingBuffer<Answer>(64, false);
        /// <summary>
        /// 0 means there is no limit on discovered receivers. A positive value moves the scan
        /// straight to fetching once that many have answered. The value 1 also switches several
        /// initialization steps to single-receiver handling, such as receiver type 1 and array
        /// index 0.
        /// </summary>
        private int ReceiverCountFoundLimit;
        /// <summary>
        /// Mode when scanning receivers (antennas)
        /// </summary>
        private ScanModeForReceiversEnum ScanModeForReceivers = ScanModeForReceiversEnum.FetchSettingsUponAbortion;
        /// <summary>
        /// Milliseconds. In FetchSettingsAfterElapsedTimeAndIgnoreSync mode a positive value
        /// replaces the 250 ms quiet period and sets the interval of scanTimer, whose handler
        /// requests a deferred stop.
        /// </summary>
        private int ScanReceiversTimeLimit;
        /// <summary>
        /// Guards waitForSendCounter, so the count of blocked senders and the Set in
        /// ReleaseWaitToSend stay in step. Without it a release could be lost between a sender
        /// counting itself and going to sleep.
        /// </summary>
        private object sendInitializeLock = new object();
        /// <summary>
        /// List with sent packages for which an answer is awaited. The packet number, key in the dictionary, is used to link answers with sent packages
        /// </summary>
        private Dictionary<ushort, CommandInfo> SentPackets = new Dictionary<ushort, CommandInfo>();
        /// <summary>
        /// Endpoints that have already been sent a stop command. Stray sample data from a unit
        /// therefore triggers at most one stop per measurement. StartMeasure clears the set, and
        /// SendStopCommandToReceivers adds every array member to it.
        /// </summary>
        private HashSet<EndPoint> SentStopCommandsToNonConnectedUnits = new HashSet<EndPoint>();
        /// <summary>
        /// Send lock. It is 0 when free, -1 while SetCommunicationMode holds it, and otherwise the
        /// command_specifier of the command being sent and awaited. Only ReleaseWaitToSend sets it
        /// back to 0, which WaitForAnswers, ProcessAnswer, AbortWaitForAnswer and the send-failure
        /// path call.
        /// </summary>
        private int sendAndReceiveCommandLocked = 0;
        /// <summary>
        /// Set by StopDetection in StopWhenDetectionComplete mode and cleared when the scan task
        /// starts. While it is set, the state setter turns the next eligible transition into
        /// StopScanningProcess instead of applying the stop at once.
        /// </summary>
        private bool stopScanPending;
        /// <summary>
        /// Closing down thread and resources if true
        /// </summary>
        private bool ShallQuit = false;
        /// <summary>
        /// Backing field for StateForScanning. The scan loop and several other methods read it
        /// directly, which bypasses nothing since only writes have logic. Writes must go through
        /// the property to keep the stop and restart rules.
        /// </summary>
        private StateForScanningEnum stateForScanning = StateForScanningEnum.None;
        /// <summary>
        /// Timer for scan, used if a time limit is given <seealso cref="ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync"/>
        /// </summary>
        private System.Timers.Timer scanTimer;
        /// <summary>
        /// Test mode, set to default when receivers are fetched.
        /// </summary>
        private TestModeEnum TestMode = TestModeEnum.Default;
        /// <summary>
        /// 1.5 s timer. StartMeasure enables it after a successful start and StopMeasure disables
        /// it. The handler disables it while it runs and re-enables it only while the project is
        /// still measuring, so ticks never overlap.
        /// </summary>
        private System.Timers.Timer timerDataReceiveCheck = new System.Timers.Timer(1500);

        /// <summary>
        /// Auto-reset event, so each Set in ReleaseWaitToSend lets exactly one blocked sender retry
        /// the CompareExchange on the send lock.
        /// </summary>
        private AutoResetEvent waitForSend = new AutoResetEvent(false);
        /// <summary>
        /// Number of threads currently blocked on waitForSend. ReleaseWaitToSend only sets the
        /// event, and decrements this counter, when it is above zero, so no stray signal is left
        /// for a later sender.
        /// </summary>
        private int waitForSendCounter = 0;
        /// <summary>
        /// Created by StopDetection for each stop. The setter sets it when the state becomes None,
        /// and StopDetection waits on it for up to 5 s and then drops the reference.
        /// </summary>
        private ManualResetEvent waitUntilScanningStopsHandle;
        private List<int> incoming = new List<int>();
        private List<int> outgoing = new List<int>();

        /// <summary>
        /// Highest trace number seen so far on channel index 0, updated in ProcessMeasurementPacket
        /// whenever a frame for a higher trace arrives.
        /// </summary>
        public uint lasttracenumber = 0;
        /// <summary>
        /// Count of completed traces on channel index 0 as tallied in ProcessMeasurementPacket. It
        /// is incremented per completed trace and by the size of any released range, and nothing
        /// shown resets it.
        /// </summary>
        public int receivedtraces;

        /// <summary>
        /// Is set if a device is connected to the receivers crossover (test purposes)
        /// </summary>
        public bool ConnectToCrossOver { get; set; }
        /// <summary>
        /// Reset to 0 by StartMeasure and updated by InterpretMessage after each sample frame from
        /// the master receiver's internal channel 0.
        /// </summary>
        public uint LastReceivedTraceNumberForMasterChannel { get; set; }
        /// <summary>
        /// Gets the receiver list, including extra information not part of the RaptorData.ReceiverInfo class
        /// </summary>
        public ReceiverInfoList Receivers
        {
            get
            {
                // Returns null while no project is assigned. Callers that use Count or indexers on
                // the result therefore need a project to be present.
                if (Project != null)
                {
                    return Project.Receivers;
                }

                return null;
            }
        }
        /// <summary>
        /// Counts restarts within one scan. It is reset when ScanAndDetectReceiversProcess begins
        /// and incremented on each scheduled restart.
        /// </summary>
        public int RetryCountForScanning { get; private set; }       
        public StateForScanningEnum StateForScanning
        {
            get { return stateForScanning; }
            private set
            {
                // A value equal to the current state is ignored completely, with no lock taken and
                // no event raised.
                if (value != stateForScanning)
                {
                    lock (lockObjectForSetState)
                    {
                        // While a stop is in progress only a move to None is accepted. Any other
                        // requested state, including RestartScanning from RetryDetection, is
                        // dropped without notice.
                        if (stateForScanning == StateForScanningEnum.StopScanningProcess)
                        {
                            if (value != StateForScanningEnum.None)
                            {
                                return;
                            }
                            else
                            {
                                // Acquire then release: this waits until a concurrent
                                // StopDetection has finished creating its wait handle, so the Set
                                // below reaches that handle.
                                mutexStopOrderOngoing.WaitOne();
                                mutexStopOrderOngoing.ReleaseMutex();
                            }
                        }

                        // Together with stopScanPending, temp decides whether the requested value
                        // is stored at the end of the setter.
                        bool temp = true;
                        // Deferred stop. With stopScanPending set,
                        // FetchInformationFromDetectedReceivers passes through unchanged and
                        // StopScanningProcess itself is refused. Any other request made from a
                        // state other than RestartScanning is replaced by StopScanningProcess and
                        // the pending flag is cleared. Example: while a stop is pending, the scan
                        // loop sets ScanningReceivers and the stored state becomes
                        // StopScanningProcess.
                        if (stopScanPending)
                        {
                            switch (value)
                            {
                                case StateForScanningEnum.FetchInformationFromDetectedReceivers:
                                case StateForScanningEnum.StopScanningProcess:
                                    {
                                        if (value == StateForScanningEnum.StopScanningProcess)
                                        {
                                            temp = false;
                                        }

                                        break;
                                    }
                                default:
                                    {
                                        // When coming from RestartScanning the request passes
                                        // unchanged and the stop stays pending, so it is applied
                                        // at the following transition instead.
                                        if (stateForScanning != StateForScanningEnum.RestartScanning)
                                        {
                                            temp = false;
                                            value = StateForScanningEnum.StopScanningProcess;
                                            stopScanPending = false;                                           
                                        }
                                        break;
                                    }
                            }
                        }
                        // unblock any reason of blockage (either wait for time out , or a receiver to be connected to this PC)
                        else if (value == StateForScanningEnum.RestartScanning)
                        {
                            switch (stateForScanning)
                            {
                                case StateForScanningEnum.ScanningReceivers:
                                    {
                                        CheckAndReleaseWaitingForAnswer();
                                        break;
                                    }
                                case StateForScanningEnum.WaitForUserAction:
                                    {
                                        // Releases the scan loop, parked on mreDetectReceivers
                                        // after 50 failed retries, so the requested restart
                                        // actually runs.
                                        mreDetectReceivers.Set();
                                        break;
                                    }
                            }
                        }

                        // The value is stored when no stop is pending, or when one is pending but
                        // temp allows it. After the replacement above stopScanPending is already
                        // false, so the substituted StopScanningProcess is stored.
                        if (!stopScanPending || temp)
                        {
                            stateForScanning = value;
                            // Reaching None releases a StopDetection caller that is waiting on
                            // waitUntilScanningStopsHandle.
                            if (stateForScanning == StateForScanningEnum.None)
                            {
                                if (waitUntilScanningStopsHandle != null)
                                {
                                    waitUntilScanningStopsHandle.Set();
                                }
                            }

                            if (ScanningStateChangedEvent != null)
                            {
                                // Handlers run while lockObjectForSetState is held, so state
                                // changes requested by other threads wait until the handlers
                                // return.
                                ScanningStateChangedEvent(this, value);
                            }
                        }
                    }
                }
            }
        }        

        /// <summary>
        /// Constructor for the UI. Issues are posted through asyncOperation to the thread that
        /// created it. Command packets use the 54-byte command header, and the sender and project
        /// are kept for the lifetime of this object.
        /// </summary>
        public ReceiverManager(System.ComponentModel.AsyncOperation asyncOperation, IMessageSenderEthernet sender, ProjectInfo projectInfo)
        {
            this.asyncOperation = asyncOperation;
            //Instantiate default packet to reuse between every sending. 
            packetHeaderForDataToReceivers = this.CreateDefaultPacketForDataSent(PacketCreationTypeEnum.CommandPacket);
            //Set the received message sender. This object shall be shared over the whole application (for Raptor Rover).
            messageSender = sender;
            //Store project reference. Lifetime of this object is for this complete application, as well as the assigned project. 
            Project = projectInfo;
            // The data-check timer handler is attached here, but the timer only starts when
            // StartMeasure succeeds.
            timerDataReceiveCheck.Elapsed += TimerDataReceiveCheck_Elapsed;
        }
        /// <summary>
        /// Test constructor. It builds the larger test-mode header and gives the test provider that
        /// same header array plus the test packet builder and the plain sender. asyncOperation
        /// stays null, so RaiseIssueEvent calls handlers directly on the receive thread.
        /// </summary>
        public ReceiverManager(IMessageSenderEthernet sender, ProjectInfo projectInfo, out TalonTestProvider talonTestProvider)
        {
            //Instantiate default packet to reuse between every sending. 
            packetHeaderForDataToReceivers = this.CreateDefaultPacketForDataSent(PacketCreationTypeEnum.TestModePacket);
            //Provide a TestProvider to Talon
            talonTestProvider = new TalonTestProvider(this, this.packetHeaderForDataToReceivers)
            {
                CreatePacketMethod = CreatePacketForRecipientForTestMode,
                SendPacketMethod = SendPacketToRecipientForTestPurposes
            };
            //Set the received message sender. This object shall be shared over the whole application (for Raptor Rover).
            messageSender = sender;
            //Store project reference. Lifetime of this object is for this complete application, as well as the assigned project. 
            Project = projectInfo;
            timerDataReceiveCheck.Elapsed += TimerDataReceiveCheck_Elapsed;
        }

        /// <summary>
        /// Stops any ongoing detection of receivers and waits until it has ended
        /// </summary>
        public async Task CloseAsync()
        {
            // Only acts while a detection task exists. With no scan running the returned task
            // completes immediately and nothing is signalled.
            if (detectReceiverTask != null)
            {
                // ShallQuit makes the inner answer loop and every initialization step fall
                // through, so the detection task can reach its end.
                ShallQuit = true;
                // The blocking Wait on the detection task runs on a worker, so the caller awaiting
                // CloseAsync does not have its own thread held.
                await Task.Run(() =>
                {
                    // Wakes the task whether it is parked in WaitForUserAction or waiting for
                    // broadcast answers, so it can notice ShallQuit.
                    mreDetectReceivers.Set();
                    CheckAndReleaseWaitingForAnswer();
                    // Checked again because the scan task sets detectReceiverTask to null as its
                    // last step, possibly between the outer check and this one.
                    if (detectReceiverTask != null)
                    {
                        detectReceiverTask.Wait();
                    }
                });
            }
        }

        /// <summary>
        /// choose trigger source to use, wheelcounter or a time interval
        /// </summary>
        /// <param name="triggerSource">Time or wheel trigger. 
        /// 0x57, 'W', is sent when trig source is set to the wheelcounter,
        /// 0x54, 'T', is sent when trig source is set to the time interval
        /// </param>
        /// <param name="error"></param>
        /// <returns>True if command sent sucessfully</returns> 
        public bool SetTriggerParametersOnMasterReceiver(TriggerSourceEnum triggerSource, TriggerModeForWheelEnum triggerMode, uint triggerInterval, short measureDirection, out string error)
        {
            // The result is true only when every command in the chosen sequence was sent and
            // answered in time. Each later command is skipped once one fails, so error holds the
            // first failure.
            error = null;

            // Trigger settings go only to the master receiver. A negative MasterReceiverIndex,
            // meaning no master or several, fails with an error before anything is sent.
            if (Project.Receivers.MasterReceiverIndex >= 0)
            {
                bool success;
                ushort packetNumber;
                var ri = Project.Receivers[Project.Receivers.MasterReceiverIndex];
                // Command code 5 carries the trigger source letter. The CommandEnum value passed
                // alongside each numeric code is what SentPackets records, so
                // GetParameterInResponseCount sizes the answer by it. WaitAndIgnoreAnswer blocks
                // until the answer arrives but keeps it out of receivedAnswers.
                byte[] data = CreatePacketForReceiverCommand(5, new[] {(uint)((triggerSource == TriggerSourceEnum.WheelTrigger) ? 87 : 84)}, out packetNumber);
                success = SendPacketToReceiver(data, ri.IpEndPoint, packetNumber, CommandEnum.TriggerSource, 0, AnswerWaitModeEnum.WaitAndIgnoreAnswer, out error);
                if (success)
                {
                    if (triggerSource == TriggerSourceEnum.WheelTrigger)
                    {
                        // Normal wheel mode is sent as 0 and any other mode as 2, using command
                        // code 7.
                        uint triggerType = (uint)(triggerMode == TriggerModeForWheelEnum.Normal ? 0 : 2);
                        data = CreatePacketForReceiverCommand(7, new[] { triggerType }, out packetNumber);
                        success = SendPacketToReceiver(data, ri.IpEndPoint, packetNumber, CommandEnum.SetWheelTriggerMode, 0, AnswerWaitModeEnum.WaitAndIgnoreAnswer, out error);
                        if (success)
                        {
                            // The interval goes out only after the wheel mode was accepted, and
                            // the direction only after the interval was.
                            data = CreatePacketForReceiverCommand(6, new[] { triggerInterval }, out packetNumber);
                            success = SendPacketToReceiver(data, ri.IpEndPoint, packetNumber, CommandEnum.SetTriggerInterval, 0, AnswerWaitModeEnum.WaitAndIgnoreAnswer, out error);
                        }
                        if (success)
                        {
                            // A negative direction is sent as its 32-bit two's-complement pattern.
                            // Example: -1 is sent as 4294967295.
                            data = CreatePacketForReceiverCommand(8, new[] { (uint)measureDirection }, out packetNumber);
                            success = SendPacketToReceiver(data, ri.IpEndPoint, packetNumber, CommandEnum.SetWheelMeasureDirection, 0, AnswerWaitModeEnum.WaitAndIgnoreAnswer, out error);
                        }
                    }
                    else
                    {
                        // A time trigger needs only the source and the interval. Wheel mode and
                        // direction are not sent for it.
                        data = CreatePacketForReceiverCommand(6, new[] { triggerInterval }, out packetNumber);
                        success = SendPacketToReceiver(data, ri.IpEndPoint, packetNumber, CommandEnum.SetTriggerInterval, 0, AnswerWaitModeEnum.WaitAndIgnoreAnswer, out error);                        
                    }
                }
            }
            else
            {
                error = "No master receiver exist in the array!";
            }

            return string.IsNullOrEmpty(error);
        }
        
        /// <summary>
        /// Here instead of in platform manager because it needs info about the receiver array
        /// </summary>
        /// <returns></returns>
        public async Task<ResultStatus> GetInternalGPSStatusAsync()
        {
            // Preset to failure, so the no-master path returns this message with SendCommandFailed
            // without touching the network.
            var retLevelStatus = new ResultStatus(SuccessEnum.SendCommandFailed)
                {Error = "No master receiver exist. Connect one master receiver with an internal GPS and try again!"};
                
            if (Project.Receivers.MasterReceiverIndex >= 0)
            {
                // The send blocks until the answer arrives or times out, so it runs on a worker to
                // keep the caller's thread free.
                var task = Task.Run(() =>
                {
                    var res = new ResultStatus();
                    if (CreateAndSendPacketForReceiver(Project.Receivers[Project.Receivers.MasterReceiverIndex],
                        CommandEnum.GetInternalGpsStatus, out res.Error))
                    {
                        // CreateAndSendPacketForReceiver waited in Wait mode, so the GPS answer,
                        // if one came, is at the head of the ring buffer.
                        Answer answer = receivedAnswers.GetHeadAndAdvanceToNext();
                        if (answer != null)
                        {
                            // The state is in word 2 of the three-word answer.
                            // GetParameterInResponseCount returns 3 for this command, so words 0
                            // to 2 exist.
                            res.ReturnValue = (InternalGpsStateEnum) (int)answer.AnswerParameters[2];
                        }
                        else
                        {
                            res.Error = String.Format("No answer received when requesting internal GPS state");
                        }
                    }
                    else
                    {
                        res.Error =
                            $"Could not retrieve internal GPS status. Internal GPS connected to {Project.Receivers[Project.Receivers.MasterReceiverIndex].IpEndPoint}. Error:{res.Error}";
                    }

                    return res;
                });
                await task;
                retLevelStatus = task.Result;

                // Sets the flag that makes incoming internal GPS packets call
                // EnableTimeAndNmeaFromInternalGps. It is set when the GPS is locked, and also
                // when no state could be read.
                if (retLevelStatus.ReturnValue == null
                    || (InternalGpsStateEnum)retLevelStatus.ReturnValue == InternalGpsStateEnum.GpsPresentAndLocked)
                {
                    Project.ProjectStatus.TryInitializeTimeMessagesFromInternalGps = true;
                }
            }

            // Success is derived purely from whether an error text is present, for both the
            // no-master path and the worker result.
            retLevelStatus.Success = string.IsNullOrEmpty(retLevelStatus.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;
            if (retLevelStatus.Success == SuccessEnum.Success)
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Internal GPS status fetched:{(InternalGpsStateEnum) retLevelStatus.ReturnValue}");
            }
            else
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Internal GPS status fail:{retLevelStatus.Error}");
            }
            return retLevelStatus;
        }

        /// <summary>
        /// Number of frames needed for one trace
        /// </summary>
        /// <param name="samples">Samples in the trace</param>
        /// <param name="bitsPerSample">Bits per sample</param>
        /// <returns>Frames per trace</returns>
        public static ushort GetNumberOfFramesPerTrace(int samples, int bitsPerSample)
        {
            // Each frame carries 496 data bytes, and the first frame loses 24 of them, which is
            // why 24 is added before dividing. Example: 512 samples at 16 bits is 1024 bytes, +24
            // gives 1048, /496 gives 2, and +1 gives 3 frames. A sum that is an exact multiple of
            // 496, such as 992, still gets the +1 and yields 3.
            return (ushort)((samples * bitsPerSample / 8 + 24) / 496 + 1);
        }

        /// <summary>
        /// Interprets the packet received and returns a frame and the answer contained in the packet
        /// </summary>
        /// <param name="fromIp"></param>
        /// <param name="data"></param>
        /// <param name="error"></param>
        /// <returns>Frame data if anything could be interpreted, else null</returns>
        public FrameData InterpretMessage(IPEndPoint fromIp, byte[] data, out string error)
        {
            // Returns a FrameData for answers, GPS info, additional data and test-mode frames. It
            // returns null for anything dropped or consumed internally, including sample data,
            // which is stored in channel data instead.
            error = null;
            FrameData interpretedData = null;

            // Anything shorter than 22 bytes, the offset where answer data starts, is ignored and
            // null is returned with no error.
            if (data != null && data.Length >= 22)
            {
                const int packetTypeOffset = 2;
                const int dataTypeOffset = 16;
                const ushort protocolId = 21845;
                const ushort packetTypeIdAnswerFromReceiver = 21762;
                const ushort packetTypeIdCommand = 21761;

                // Header words are read with ByteOrderManager, in the same swapped order the
                // builders write. The protocol id is at offset 0 and the packet type at offset 2.
                ushort guardId = ByteOrderManager.ToUshort(data, 0);
                ushort dataTypeId = ByteOrderManager.ToUshort(data, packetTypeOffset);
                if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.Communication) > 0)
                {
                    Logger.WriteLog(LogLevelEnum.Info, String.Format("Received packet with packet ID {0} and protocol ID {1}", dataTypeId, guardId));
                }
                // Only packets with this protocol id and the answer-from-receiver type are
                // decoded. Test-mode packets carry the same type, as set in
                // CreateDefaultPacketForDataSent, so they arrive here too.
                if (guardId == protocolId && dataTypeId == packetTypeIdAnswerFromReceiver)
                {
                    // Byte 16 selects which of the frame kinds below the packet holds. Unknown
                    // values fall to the default branch.
                    byte dataType = data[dataTypeOffset];
                    if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.Communication) > 0)
                    {
                        Logger.WriteLog(LogLevelEnum.Info, String.Format("Correct packet type received. Frame type:{0}", (FrameTypeEnum)dataType));
                    }
                    switch ((FrameTypeEnum)dataType)
                    {
                        case FrameTypeEnum.AnswerCommand:
                            {
                                const int packetNumberInAnswerOffset = 18;
                                const int answerOffset = 22;

                                // The packet number echoed at offset 18 links the answer to the
                                // CommandInfo stored under that key by SendPacketToReceiver.
                                ushort packetNumberInAnswer = ByteOrderManager.ToUshort(data, packetNumberInAnswerOffset);

                                if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.Communication) > 0)
                                {
                                    Logger.WriteLog(LogLevelEnum.Info, String.Format("Received answer from {2} with packet number {0}; Pending sends:{1}", packetNumberInAnswer, SentPackets.Count, fromIp));
                                }
                                // The lookup and the decrement run under mutexAnswers, so they
                                // cannot interleave with a sender registering a packet or a waiter
                                // clearing SentPackets after a timeout.
                                mutexAnswers.WaitOne();
                                incoming.Add(packetNumberInAnswer);
                                if (SentPackets.ContainsKey(packetNumberInAnswer))
                                {
                                    processedAnswer = SentPackets[packetNumberInAnswer];
                                    // WaitForAnswers marked this command as timed out. The late
                                    // answer is dropped and its entry removed, so the sender's
                                    // error stands.
                                    if (processedAnswer.Timeout)
                                    {
                                        SentPackets.Remove(packetNumberInAnswer);
                                        processedAnswer = null;
                                        mutexAnswers.ReleaseMutex();
                                        return interpretedData;
                                    }
                                    // don't remove until all answer are received. need them to check for wrong packetIDs being used.
                                    if (--processedAnswer.NumberOfExpectedAnswers > 0)
                                    {
                                        // Example: with NumberOfAnswersExpectedPerCommand set to
                                        // 3, the first two answers decrement 3 to 2 and then 1 and
                                        // return null here. Only the third one reaches
                                        // ProcessAnswer.
                                        processedAnswer = null;
                                        mutexAnswers.ReleaseMutex();
                                        return interpretedData;
                                    }
                                }
                                else
                                {
                                    // An unknown packet number leaves nothing to process. The
                                    // block below only logs which command was being awaited.
                                    processedAnswer = null;
                                }
                                mutexAnswers.ReleaseMutex();

                                if (processedAnswer == null)
                                {
                                    try
                                    {
                                        mutexAnswers.WaitOne();
                                        // FirstOrDefault on an empty dictionary yields a default
                                        // pair with key 0, so ContainsKey tells a real pending
                                        // entry from that default.
                                        var first = SentPackets.FirstOrDefault(o => true);
                                        var firstKey = first.Key;
                                        if (SentPackets.ContainsKey(firstKey))
                                        {
                                            processedAnswer = SentPackets[firstKey];
                                            Logger.WriteLog(LogLevelEnum.Warning, String.Format("First command awaited:{0}", processedAnswer.CommandId));
                                            Logger.WriteLog(LogLevelEnum.Warning, String.Format("Command answer recieved with the wrong packet Id. Received:{0}; Expected commands:{1}", packetNumberInAnswer, string.Join(", ", SentPackets.Select(o => o.Value.CommandId).ToList())));
                                        }
                                        else
                                        {
                                            Logger.WriteLog(LogLevelEnum.Warning, String.Format("Command answer recieved with the wrong packet Id. Received:{0}; No waiting packets", packetNumberInAnswer));
                                        }

                                    }
                                    catch
                                    {

                                    }
                                    mutexAnswers.ReleaseMutex();
                                }
                                else
                                {
                                    // The two bytes at offset 22 are stored as the answer's
                                    // sequence number. The parameter words start at the same
                                    // offset.
                                    ushort sequenceNumber = ByteOrderManager.ToUshort(data, answerOffset);
                                    Answer answer = new Answer(packetNumberInAnswer, sequenceNumber);
                                    answer.IpEndPoint = fromIp;
                                    int numberInResponse = 0;
                                    // Bytes 24 and 25 both 0xFF mark a reply to the discovery
                                    // broadcast. The exception is when the awaited command is
                                    // DO_TEST or PC_WORK, whose answers are always parsed as
                                    // normal parameter words.
                                    if (data.Length >= 26 && data[24] == 0xFF && data[25] == 0xFF &&
                                        processedAnswer.CommandId != (ushort)CommandEnum.DO_TEST &&
                                        processedAnswer.CommandId != (ushort)CommandEnum.PC_WORK)
                                    {
                                        answer.BroadcastAnswer = true;
                                        answer.AnswerParameters = new uint[1];
                                        // The single broadcast parameter is the word at offset 8,
                                        // the ReceiverId slot of the header layout. ProcessAnswer
                                        // turns it into the receiver's MAC bytes.
                                        answer.AnswerParameters[0] = ByteOrderManager.ToUint32(data, 8);

                                    }
                                    else if (data.Length > answerOffset)
                                    {
                                        // The expected word count comes from the command recorded
                                        // at send time, not from the packet itself. A result of -1
                                        // means the table has no entry for that command.
                                        numberInResponse = GetParameterInResponseCount(processedAnswer);

                                        answer.AnswerParameters = ByteOrderManager.ToUInt32Array(data, answerOffset, numberInResponse);
                                        if (numberInResponse == -1)
                                        {
                                            Logger.WriteLog(LogLevelEnum.Info, String.Format("Command {0},{1} recieved with parameter count not set.", processedAnswer.CommandId, processedAnswer.SubCommand));
                                        }
                                    }

                                    // always pass to process answer
                                    interpretedData = new FrameData((FrameTypeEnum)dataType, answer);

                                    // ProcessAnswer queues the answer and signals the waiting
                                    // sender. Its error text, such as a duplicate IP during
                                    // discovery, comes back to the caller through error.
                                    ProcessAnswer(processedAnswer, interpretedData.Answer, out error);
                                }
                            }
                            break;
                        case FrameTypeEnum.MeasureData:
                            {
                                // Byte 17 indexes Project.Receivers, byte 28 selects the channel
                                // inside that receiver, and byte 29 gives the payload kind.
                                const int ReceiverIndexOffset = 17;
                                const int PacketIdOffset = 29;
                                const int InternalChannelOffset = 28;

                                // Packets that do not reach byte 29 carry no payload id and are
                                // skipped without a frame.
                                if (data.Length <= PacketIdOffset)
                                {
                                    break;
                                }

                                byte receiverIndex = data[(int)ReceiverIndexOffset];
                                byte packetId = data[(int)PacketIdOffset];
                                byte internalChannel = data[(int)InternalChannelOffset];
                                IssueInfo issue = null;

                                switch (packetId)
                                {
                                    case (byte)PacketIdInSessionPacket.SampleData:
                                        {
                                            RaptorData.ChannelData cd = null;
                                            if (receiverIndex < Project.Receivers.Count)
                                            {
                                                cd = Project.Receivers[(int)receiverIndex].Status.GetChannelStatus(internalChannel);
                                            }

                                            // Outside a measurement, sample data is only accepted
                                            // for a channel that had a pulse triggered. Otherwise,
                                            // in default test mode, the sending unit gets one stop
                                            // command and the packet is dropped, unless a stop is
                                            // still pending for that channel. In that case the
                                            // remaining traces are processed.
                                            if (!Project.Receivers.Status.MeasureOngoing)
                                            {
                                                if (receiverIndex >= Project.Receivers.Count || cd == null || (!cd.PulseTriggered))
                                                {
                                                    if (this.TestMode == TestModeEnum.Default)
                                                    {
                                                        if (cd == null || cd.StopPendingUntilLastTrace == 0)
                                                        {
                                                            string error2;
                                                            SendStopCommand(fromIp, out error2);
                                                            return null;
                                                        }
                                                    }
                                                }
                                            }
                                            // A packet for an unknown receiver or channel that did
                                            // not lead to a stop, for example in test mode, ends
                                            // here.
                                            if (cd == null)
                                            {
                                                break;
                                            }
                                            // Appends this frame to the trace being assembled for
                                            // the channel and writes any traces that become
                                            // complete.
                                            issue = ProcessMeasurementPacket(receiverIndex, internalChannel, data);

                                            if (issue == null && Project.Receivers.MasterReceiverIndex == receiverIndex && internalChannel == (byte)0)
                                            {
                                                // The master's channel 0 is the reference progress
                                                // counter. It stores 0 while that channel has no
                                                // last received trace.
                                                LastReceivedTraceNumberForMasterChannel = (cd.LastReceivedTrace == null) ? 0 : cd.LastReceivedTrace.TraceNumber;
                                            }
                                            break;
                                        }
                                    case (byte)PacketIdInSessionPacket.InternalGpsInfo:
                                        {
                                            if (data.Length < 38)
                                            {
                                                break;
                                            }
                                            // The length word is at 34 and the text starts at 38.
                                            // The length is capped at the bytes actually present.
                                            // Example: a claimed 200 with only 120 bytes left
                                            // reads 120.
                                            int messageLength = Math.Min(ByteOrderManager.ToUshort(data, 34), data.Length - 38);
                                            string nmeaString = ByteOrderManager.ToString(data, 38, messageLength);
                                            
                                            // A parse failure still produces a frame, with -1
                                            // satellites instead of a count, and the raw text is
                                            // logged.
                                            int numberOfSatellites = GpsManager.GetNumberOfSatellitesFromNmea(nmeaString, out error);
                                            
                                            if (!String.IsNullOrEmpty(error))
                                            {
                                                Logger.WriteLog(LogLevelEnum.Warning, $"Incoming internal GPS NMEA string could not be interpreted. Received string:{ nmeaString }");
                                            }

                                            interpretedData = new FrameData(FrameTypeEnum.InternalGpsInfo, (AdditionalData)null);
                                            if (String.IsNullOrEmpty(error))
                                            {
                                                interpretedData.InternalSatellites = numberOfSatellites;
                                            }
                                            else
                                            {
                                                interpretedData.InternalSatellites = -1;
                                            }
                                            
                                            // Outside a measurement, every internal GPS packet
                                            // retries enabling time and NMEA output while the
                                            // project flag is still set.
                                            if (!Project.Receivers.Status.MeasureOngoing && Project.ProjectStatus.TryInitializeTimeMessagesFromInternalGps)
                                            {
                                                this.EnableTimeAndNmeaFromInternalGps();
                                            }

                                            break;
                                        }
                                    case (byte)PacketIdInSessionPacket.ExternalGpsInfo:
                                        {
                                            if (data.Length < 38)
                                            {
                                                break;
                                            }
                                            int messageLength = Math.Min(ByteOrderManager.ToUshort(data, 34), data.Length - 38);
                                            string nmeaString = ByteOrderManager.ToString(data, 38, messageLength);
                                            // External GPS frames are returned only when the
                                            // sentence parses into GpsData. Otherwise null is
                                            // returned with error set by the parser.
                                            GpsData gpsdata = GpsManager.InterpretNmeaString(nmeaString, out error);
                                            if (String.IsNullOrEmpty(error) && (gpsdata != null))
                                            {
                                                interpretedData = new FrameData(FrameTypeEnum.ExternalGpsInfo, gpsdata);
                                            }
                                            break;
                                        }
                                    // Wheel and GPS measure payloads are accepted but produce no
                                    // frame and no issue.
                                    case (byte)PacketIdInSessionPacket.WheelMeasureData:
                                        break;
                                    case (byte)PacketIdInSessionPacket.GpsMeasureData:
                                        break;
                                }
                                if (issue != null && IssueEvent != null)
                                {
                                    RaiseIssueEvent(issue);
                                }
                                break;
                            }
                        case FrameTypeEnum.AdditionalData:
                            {
                                const int WheelPositionOffset = 46;
                                const int PacketLengthOffset = 34;
                                const int LengthOfHeader = 38; // containing wheelpos and time stamp till here
                                const int MinimumPacketLength = 68;
                                // Frames shorter than 38 bytes are ignored entirely.
                                if (data.Length >= LengthOfHeader)
                                {
                                    int receiverId;
                                    // The wheel position at offset 46, read into receiverId,
                                    // updates the current trace position only for wheel-triggered
                                    // projects that have a wheel and a positive ticks-per-trigger
                                    // value.
                                    if (Project.TriggerSourceType == TriggerSourceEnum.WheelTrigger && data.Length >= WheelPositionOffset + 4)
                                    {
                                        receiverId = (int)ByteOrderManager.ToUint32(data, WheelPositionOffset);
                                        if (Project.WheelConfiguration != null && Project.ProjectStatus.TriggerIntervalInTicksForWheel > 0)
                                        {
                                            // The trace position is the ticks divided by the ticks
                                            // per trigger, plus one, multiplied by both direction
                                            // factors. Example: 300 ticks at 100 ticks per trigger
                                            // with directions 1 and 1 gives 300/100 = 3, +1 = 4.
                                            Project.ProjectStatus.CurrentTracePosition = (uint)((receiverId / Project.ProjectStatus.TriggerIntervalInTicksForWheel + 1)
                                                * Project.WheelMeasurementDirection * Project.WheelConfiguration.Direction);
                                        }
                                    }

                                    ushort packetLength = ByteOrderManager.ToUshort(data, PacketLengthOffset);
                                    // The payload starts at offset 106 and is packetLength − 68
                                    // bytes long, and the frame must hold all of it. Example:
                                    // packetLength 100 gives 32 payload bytes, so the data must be
                                    // at least 138 bytes long.
                                    if (packetLength >= MinimumPacketLength && data.Length >= 106 + (packetLength - 64) - 4)
                                    {
                                        // The word at offset 102 is passed to AdditionalData as
                                        // its command number.
                                        uint cmdNumber = ByteOrderManager.ToUint32(data, 102);
                                        AdditionalData ad = new AdditionalData(cmdNumber, data, 106, (packetLength - 64) - 4);
                                        interpretedData = new FrameData((FrameTypeEnum)dataType, ad);
                                    }
                                }                
                            }
                            break;
                        case FrameTypeEnum.TestMode:
                            {
                                // Test-mode frames use native byte order through BitConverter,
                                // matching CreatePacketForRecipientForTestMode: the command is at
                                // 22 and the parameters start at 24.
                                const int CommandOffset = 22;
                                const int DataOffset = 24;

                                CommandEnum command = (CommandEnum)System.BitConverter.ToUInt16(data, CommandOffset);
                                TestModeInfo info = null;

                                switch (command)
                                {
                                    case CommandEnum.Test_SetTestMode:
                                        {                                            
                                            uint tmode = System.BitConverter.ToUInt32(data, DataOffset);
                                            info = new TestModeInfo() { TestMode = (TestModeEnum)tmode };

                                            switch ((TestModeEnum)info.TestMode)
                                            {
                                                case TestModeEnum.Default:
                                                    break;
                                                // Enabled carries four more words after the mode, at
                                                // offsets 28, 32, 36 and 40. Parameters[0] holds the
                                                // command itself so the receiver of the frame can
                                                // tell what it is.
                                                case TestModeEnum.Enabled:
                                                    {
                                                        info.Parameters = new uint[1 + 4];
                                                        info.Parameters[0] = (uint)command;
                                                        for (int i = 0; i < 4; i++)
                                                        {
                                                            info.Parameters[i + 1] = System.BitConverter.ToUInt32(data, DataOffset + (4 * (i + 1)));
                                                        }
                                                        break;
                                                    }
                                                default:
                                                    break;
                                            }
                                            break;
                                        }
                                    case CommandEnum.Test_Reset:
                                    case CommandEnum.Test_InitArraySizeAndPos:
                                        // These commands carry no data, so only the command is
                                        // recorded as the single parameter.
                                        info = new TestModeInfo() { Parameters = new uint[] { (uint)command } };
                                        break;
                                    case CommandEnum.Test_StopMeasure:
                                        {
                                            info = new TestModeInfo();
                                            // Two words per receiver are read, starting at offset
                                            // 26. The frame must be at least 26 + 8 × receiver
                                            // count bytes long, or BitConverter throws.
                                            var receiverCount = this.Project.Receivers.Count * 2;
                                            info.Parameters = new uint[receiverCount + 1];
                                            info.Parameters[0] = (uint)command;
                                            for (int i = 0; i < receiverCount; i++)
                                            {
                                                uint param = System.BitConverter.ToUInt32(data, CommandOffset + i * 4 + 4);
                                                info.Parameters[i+1] = param;                                               
                                            }
                                            break;
                                        }
                                    default:
                                        break;
                                }

                                if (info != null)
                                {
                                    interpretedData = new FrameData((FrameTypeEnum)dataType, info);
                                }
                            }
                            break;
                        default:
                            if (dataTypeId != packetTypeIdCommand && this.TestMode == TestModeEnum.Default)
                            {
                                Logger.WriteLog(LogLevelEnum.Warning, $"Received data from ip {fromIp.ToString()} contains an invalid frame type id {dataType}. Frame dropped!");
                            }
                            break;
                    }
                }
                else
                {
                    // Packets carrying the command packet type that this class sends are dropped
                    // silently, and so is everything outside default test mode. Only other
                    // mismatches are logged.
                    if (dataTypeId != packetTypeIdCommand && this.TestMode == TestModeEnum.Default)
                    {
                        Logger.WriteLog(LogLevelEnum.Warning, $"Data packet received with unusable data: Protocol ID {guardId:X} and packet ID {dataTypeId:X}");
                    }
                }
            }

            return interpretedData;
        }
        /// <summary>
        /// Send command to certain receiver
        /// </summary>
        /// <param name="receiver">Receiver to send command to</param>
        /// <param name="command">Command to apply</param>
        /// <param name="error">Returns error(s) if any</param>
        /// <param name="parameters">Parameter for the command, optional parameter</param>
        /// <returns></returns>
        public uint[] PerformCommand(ReceiverInfo receiver, CommandEnum command, out string error, uint[] parameters = null)
        {
            ResultStatus res = new ResultStatus();
            error = null;
            // Manual commands run only while no scan is active. Otherwise the error is logged and
            // null is returned without sending anything.
            if(StateForScanning == StateForScanningEnum.None)
            {
                switch (command)
                {
                    case CommandEnum.ResetWheelPosition:
                        // The reset result is not returned. Only error reports failure, and the
                        // method falls through to null.
                        this.ResetWheelPosition(out error);
                        break;
                    case CommandEnum.GetClockChipPhase:
                        res = GetClockChipPhase(receiver);
                        error = res.Error;
                        // Returns the two phase words, or null with error set when the send or the
                        // answer failed.
                        return res.Success == SuccessEnum.Success ? (uint[])res.ReturnValue : null;
                    case CommandEnum.GetWheelTicks:
                        return new uint[] { (uint)GetWheelTicks(out error) };
                    case CommandEnum.GetTriggerParameters:
                        uint[] parametersInReceiver;
                        // Returns only the first trigger parameter word that the master reported
                        // for subcommand 50.
                        if (this.GetTriggerParameters(out parametersInReceiver, out error))
                        {
                            return new uint[] { parametersInReceiver[0] /*TriggerSource*/ };
                        }
                        break;
                    case CommandEnum.PC_WORK:
                        {
                            //Application is working
                            if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.KeepAlive) > 0)
                            {
                                Logger.WriteLog(LogLevelEnum.Info, $"Sending keep alive to {receiver.IpEndPoint}");
                            }
                            
                            // The keep-alive uses WaitAndIgnoreAnswer, so it blocks until answered
                            // but its answer is not queued.
                            if (!this.CreateAndSendPacketForReceiver(receiver, command, out error, 0, true))
                            {
                                return null;
                            }
                            return new[] { 1u }; // ok so returns true (statement in called function verifies this)
                        }
                    case CommandEnum.SetLedState:
                        // This always switches the LED on, and SetLedState does not wait for an
                        // answer.
                        res = this.SetLedState(receiver, LedStateEnum.On);
                        break;
                    case CommandEnum.TriggerSource:
                        // hard-coding for data collection.
                        this.SetTriggerParametersOnMasterReceiver(TriggerSourceEnum.WheelTrigger, TriggerModeForWheelEnum.Normal, 1, 1, out error);
                        break;
                    case CommandEnum.DO_TEST:
                        {
                            // DO_TEST needs the subcommand in parameters[0]. A null or empty array
                            // sends nothing and returns null.
                            if (parameters == null || parameters.Length == 0)
                            {
                                break;
                            }

                            uint[] commandParameters;
                            Answer answer;
                            
                            switch (parameters[0])
                            {
                                // with return from the unit
                                case 100:
                                // The subcommand is sent as the first word and the remaining
                                // parameters follow it. Example: {100, 18} sends the words 100 and
                                // 18 and records subcommand 100, whose answer holds one word.
                                case 101:
                                    {
                                        // skip the 1st parameter in returned
                                        commandParameters = new uint[parameters.Length - 1];
                                        Array.Copy(parameters, 1, commandParameters, 0, commandParameters.Length);
                                        this.CreateAndSendPacketForReceiver(receiver,
                                            CommandEnum.DO_TEST, out error, parameters[0], false,
                                            commandParameters);
                                        // Read after the Wait-mode send. It is null if nothing was
                                        // queued, for example after a timeout.
                                        answer = this.receivedAnswers.GetHeadAndAdvanceToNext();
                                        if (answer != null)
                                        {
                                            return answer.AnswerParameters;
                                        }
                                        return null;
                                    }
                                case 330:
                                    {
                                        // Subcommand 330 carries the caller's extra words, and its
                                        // answer is awaited but not queued.
                                        commandParameters = new uint[parameters.Length - 1];
                                        Array.Copy(parameters, 1, commandParameters, 0, commandParameters.Length);
                                        this.CreateAndSendPacketForReceiver(receiver, CommandEnum.DO_TEST, out error,
                                            330, true, commandParameters);
                                        break;
                                    }
                                case 360:
                                case 362:
                                case 364:
                                    {
                                        // These subcommands carry no extra words, and their
                                        // answers are awaited but discarded.
                                        this.CreateAndSendPacketForReceiver(receiver, CommandEnum.DO_TEST, out error,
                                            parameters[0], true);
                                        break;
                                    }
                                case 332:
                                    {
                                        this.CreateAndSendPacketForReceiver(receiver,
                                            CommandEnum.DO_TEST, out error, 332, false);
                                        answer = this.receivedAnswers.GetHeadAndAdvanceToNext();
                                        if (answer != null)
                                        {
                                            return answer.AnswerParameters;
                                        }
                                        return null;
                                    }
                                case 340:
                                    {
                                        // parameters[1] selects the action, so at least two values
                                        // are needed. The value 1 raises sync out through
                                        // SetSyncOutHigh and returns its answer words. Any other
                                        // value sends subcommand 342.
                                        if (parameters[1] == (uint)1)
                                        {
                                            string error2;
                                            this.SetSyncOutHigh(receiver, out answer, out error2);
                                            return answer?.AnswerParameters;
                                        }
                                        else
                                        {
                                            this.CreateAndSendPacketForReceiver(receiver,
                                                CommandEnum.DO_TEST, out error, 342, true);
                                        }
                                        break;
                                    }
                                case 350:
                                    {
                                        ushort syncInState;
                                        ushort returnSignal;
                                        this.GetSyncInState(receiver, out syncInState, out returnSignal, out error);

                                        // The order is the returned signal first, then the sync-in
                                        // state. Both are 0 if no answer was queued.
                                        var returnValues = new uint[2];
                                        returnValues[0] = returnSignal;
                                        returnValues[1] = syncInState;
                                        return returnValues;
                                    }
                                default:
                                    error = $"Not a support command:{command}({parameters[0]})!";
                                    break;
                            }
                        }
                        break;
                    default:
                        error = $"Not a support command:{command}!";
                        break;
                }
            }
            else
            {
                error = $"Command {command} cannot be used when scanning for receivers is ongoing. Curretnt state:{stateForScanning}";
                Logger.WriteLog(LogLevelEnum.Warning, error);
            }
            // Commands that only act, or that failed, fall through to null, so null alone does not
            // mean failure. Callers must check error.
            return null;
        }

        /// <summary>
        /// Set a command with parameter, data sent from the system.
        /// </summary>
        /// <param name="receiver">Receiver to process command</param>
        /// <param name="command">Command to set</param>
        /// <param name="parameters">Parameters for the command</param>
        /// <param name="error">Returns error if unable to process</param>
        /// <returns></returns>
        public bool PerformSetCommand(ReceiverInfo receiver, CommandEnum command, uint[] parameters, out string error)
        {
            error = null;
            if (StateForScanning == StateForScanningEnum.None)
            {
                ResultStatus res = ResultStatus.Empty;
                // Every case reads parameters[0], so at least one value is required.
                switch (command)
                {
                    case CommandEnum.SetClockChipPhase:
                        // 0 selects the default phase and any other value shifts the phase by one
                        // step.
                        res = SetClockChipPhase(receiver, (parameters[0] == 0 ? false : true));
                        break;
                    case CommandEnum.SetSamples:
                        // Samples and signal position are also saved in the receiver's settings
                        // after the echo is checked.
                        res = SetSamples(receiver, parameters[0], true);
                        break;
                    case CommandEnum.SetSignalPosition:
                        res = SetSignalPosition(receiver, parameters[0], true);
                        break;
                    case CommandEnum.SetStacks:
                        res = SetStacks(receiver, parameters[0]);
                        break;
                    default:
                        res.Error = $"Not a support command:{command}!";
                        res.Success = SuccessEnum.SendCommandFailed;
                        break;
                }
                if (res.Success != SuccessEnum.Success)
                {
                    error = res.Error;
                }
            }
            else
            {
                error = $"Command {command} cannot be used when scanning for receivers is ongoing. Curretnt state:{stateForScanning}";
                Logger.WriteLog(LogLevelEnum.Warning, error);
            }
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Retry detection of receivers, if timeout occured, and if ScanModeForReceivers will not proceed with original set of receivers.
        /// </summary>
        public void RetryDetection()
        {
            switch (stateForScanning)
            {
                case StateForScanningEnum.StopScanningProcess:
                    {
                        // This goes through the setter. During a stop only None is accepted, so
                        // this request is ignored.
                        StateForScanning = StateForScanningEnum.RestartScanning;
                        break;
                    }
                case StateForScanningEnum.ScanningReceivers:
                    {
                        // The setter wakes the running scan, and the loop then sleeps a random
                        // pause and clears the receiver list before broadcasting again.
                        StateForScanning = StateForScanningEnum.RestartScanning;
                        break;
                    }
                case StateForScanningEnum.WaitForUserAction:
                    {
                        // Leaves the state unchanged and only wakes a scan that is parked after
                        // its failed retries.
                        mreDetectReceivers.Set();
                        break;
                    }
                case StateForScanningEnum.None:
                    {
                        // With no scan running, a new one starts with the default arguments, which
                        // means fetch on abortion with no count limit.
                        StartDetectionOfReceivers();
                        break;
                    }
                case StateForScanningEnum.FetchInformationFromDetectedReceivers:
                default:
                    break;
            }
        }
        
        public void SetCommunicationMode(RaptorAntennaCommunicationModeEnum communicationMode)
        {            
            Logger.WriteLog(LogLevelEnum.Info, $"Setting communication mode to {communicationMode}");
            // all commands must have returned, their WaitForAnswer has to complete

            while (true)
            {
                // Takes the send lock with the -1 marker when it is free. If another mode switch
                // already holds -1, this one proceeds as well.
                var lockResult = Interlocked.CompareExchange(ref sendAndReceiveCommandLocked, -1, 0);
                if (lockResult == 0 || lockResult == -1)
                {
                    break;
                }
                else
                {
                    lock (sendInitializeLock)
                    {
                        ++this.waitForSendCounter;
                        if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.Communication) > 0)
                        {
                            QuadaLor.Core.Logger.WriteLog(QuadaLor.Core.LogLevelEnum.Info, String.Format("Wait for switching communication mode"));
                        }

                    }
                    // Woken by ReleaseWaitToSend after the current holder's answers arrive or time
                    // out, then it loops to retry the lock.
                    waitForSend.WaitOne();
                    if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.Communication) > 0)
                    {
                        QuadaLor.Core.Logger.WriteLog(QuadaLor.Core.LogLevelEnum.Info, String.Format("Released from Wait for switching communication mode"));
                    }

                }
            }

            messageSender.SetCommunicationMode(communicationMode);
            // Frees the lock so blocked senders resume, now sending in the new communication mode.
            ReleaseWaitToSend(-1);
            Logger.WriteLog(LogLevelEnum.Info, $"Communication mode set to {communicationMode}");            
        }
        
        /// <summary>
        /// Sets external GPS communication settings. Used by platform manager if the base unit 
        /// is connected to an external GPS setup
        /// </summary>
        /// <param name="baudrate">Baudrate to use</param>
        /// <param name="error">Errors if any. if no error, string is empty.</param>
        /// <returns>True if communication settings are updated succesfully, else false</returns>
        public bool SetExternalGpsCommunicationSettings(uint baudrate, out string error)
        {
            error = null;
            // MasterReceiverIndex is -1 with no master and -2 with several, as computed by
            // SetReceiverType and by the detection step.
            if (Project.Receivers.MasterReceiverIndex >= 0)
            {
                // The words 2, 10 and the baud rate follow the SetUartParameters command. The
                // answer is awaited but not queued.
                this.CreateAndSendPacketForReceiver(Project.Receivers[Project.Receivers.MasterReceiverIndex],
                    CommandEnum.SetUartParameters,
                    out error, 0,
                    true,
                    new uint[] { 2, 10, baudrate });
            }
            else if (Project.Receivers.MasterReceiverIndex == -2)
            {
                error = "Multiple master receiver exist!";
            }
            else
            {
                error = "No master receiver exist!";
            }

            return String.IsNullOrEmpty(error);
        }
        
        public bool SetReceiverType(ReceiverInfo receiver, int newReceiverType, out string error)
        {
            error = null;
            int numberOfMaster;
            // 101 makes this receiver a master. Making one master demotes every other receiver
            // that is not already 100 to 100, and the loop stops at the first failure because
            // error is shared.
            if (newReceiverType == 101)
            {
                if (CreateAndSendPacketForReceiver(receiver, CommandEnum.SetReceiverType, out error, 0, true, new uint[] { 2, 101 }))
                {
                    receiver.ProductionLine = 101;
                    // no more than one master per receiver array is supported by Raptor 
                    for (int i = 0; string.IsNullOrEmpty(error) && i < Project.Receivers.Count; i++)
                    {
                        if ((Project.Receivers[i]) != receiver && Project.Receivers[i].ProductionLine != 100)
                        {
                            if (!CreateAndSendPacketForReceiver(Project.Receivers[i], CommandEnum.SetReceiverType, out error, 0, true, new uint[] { 2, 100 }))
                            {
                                error = string.Format("Receiver with serial number {0} failed to set as Slave receiver:{1}", Project.Receivers[i].SerialNumber, error);
                                Logger.WriteLog(LogLevelEnum.Error, error);
                            }
                            else
                            {
                                Project.Receivers[i].ProductionLine = 100;
                            }
                        }
                    }
                }
                else
                {
                    error = string.Format("Receiver with serial number {0} failed to set as Master receiver:{1}", receiver.SerialNumber, error);
                    Logger.WriteLog(LogLevelEnum.Error, error);
                }
            }
            else
            {
                // Any other value is sent and stored on the receiver exactly as given.
                if (CreateAndSendPacketForReceiver(receiver, CommandEnum.SetReceiverType, out error, 0, true, new uint[] { 2, (uint)newReceiverType }))
                {
                    receiver.ProductionLine = (uint)newReceiverType;
                }
                else
                {
                    error = string.Format("Receiver with serial number {0} failed to set as Slave receiver:{1}", receiver.SerialNumber, error);
                    Logger.WriteLog(LogLevelEnum.Error, error);
                }

            }

            // set the master receier index
            WaitForAnswers(500);
            // The index is recomputed from ProductionLine. No 101 gives -1, more than one gives
            // -2, and exactly one gives its index in the list.
            numberOfMaster = Project.Receivers.Where(o => o.ProductionLine == 101).Count();
            if (numberOfMaster == 0)
            {
                Project.Receivers.MasterReceiverIndex = -1;
            }
            else if (numberOfMaster > 1)
            {
                Project.Receivers.MasterReceiverIndex = -2;
            }
            else
            {
                Project.Receivers.MasterReceiverIndex = Project.Receivers.IndexOf(Project.Receivers.Where(o => o.ProductionLine == 101).FirstOrDefault());
            }
            
            return string.IsNullOrEmpty(error);
        }
        
        public void SetTestMode(TestModeInfo testInfo, EndPoint endpoint = null)
        {
            // TestMode is stored before the switch, so it changes even when building the receivers
            // throws.
            this.TestMode = testInfo.TestMode;
            try
            {
                switch (testInfo.TestMode)
                {
                    case TestModeEnum.Default:
                        {
                            // Default mode discards the synthetic receivers and ends the simulated
                            // measurement.
                            this.Project.Receivers.Clear();
                            this.Project.Receivers.Status.MeasureOngoing = false;
                            break;
                        }
                    case TestModeEnum.Enabled:
                        {
                            // Parameters[0] is twice the receiver count, [1] the samples per trace
                            // and [2] the bit mode. Example: {8, 512, 16} creates 4 receivers with
                            // 512 samples at 16 bits.
                            int numberOfReceivers = (int)testInfo.Parameters[0] / 2;
                            this.Project.Receivers.Clear();
                            this.Project.BitMode = (byte)testInfo.Parameters[2];
                            for (int i = 0; i < numberOfReceivers; i++)
                            {
                                var receiver = new ReceiverInfo((IPEndPoint)null);
                                receiver.SamplesToUse = (ushort)testInfo.Parameters[1];
                                receiver.InternalChannelSetting = 255;
                                receiver.Runs = 32;
                                receiver.AdcFrequency = 160000000;
                                this.Project.Receivers.Add(receiver);
                                
                            }
                            int numberOfSamples = (int)testInfo.Parameters[1];
                            this.ProcessTraceData.bytePerSample = Project.BitMode / 8;
                            this.Project.Receivers.MasterReceiverIndex = 0;
                            // Same frame arithmetic as GetNumberOfFramesPerTrace. For 512 samples
                            // at 16 bits that is 3 frames, with a last block of 1048 % 496 = 56
                            // bytes.
                            this.Project.Receivers.Status.FramesPerTrace = (ushort)((numberOfSamples * Project.BitMode / 8 + 24) / 496 + 1);
                            this.Project.Receivers.Status.BlockLengthForLastBlock = (ushort)((numberOfSamples * Project.BitMode / 8 + 24) % 496);
                            // Marks a measurement as running, so sample frames are accepted
                            // without any start command being sent.
                            this.Project.Receivers.Status.MeasureOngoing = true;
                            break;
                        }
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // A missing parameter word or a null list ends here, and the error is only logged.
                Logger.WriteLog(LogLevelEnum.Error, $"Error when setting test mode:{ex.Message}", ex);

            }
        }

        /// <summary>
        /// Scan process to stop.
        /// </summary>
        /// <param name="stopMode">Define how the scan shall proceed. <see cref="StopScanModeEnum">Valid stop modes to use</see></param>
        public void StopDetection(StopScanModeEnum stopMode)
        {
            // Longest time to wait for the scan to reach None after a direct stop.
            int timeoutMs = 5000;
            bool tempListenForStopComplete = true;
            bool expected;
            StateForScanningEnum state = stateForScanning;
            // Only states in which a scan is active are handled. In any other state the call does
            // nothing.
            switch (state)
            {
                case StateForScanningEnum.ScanningReceivers:
                case StateForScanningEnum.WaitForUserAction:
                case StateForScanningEnum.FetchInformationFromDetectedReceivers:
                    {
                        // Held until the request is fully set up, so the setter's move to None
                        // waits for this method first.
                        mutexStopOrderOngoing.WaitOne();
                        expected = stateForScanning == StateForScanningEnum.FetchInformationFromDetectedReceivers ? true : false;
                        StopScanMode = stopMode;
                        // StopWhenDetectionComplete only marks the stop as pending. The setter
                        // then refuses the direct transition on the next line and applies the stop
                        // at the scan's next eligible state change.
                        stopScanPending = StopScanMode == StopScanModeEnum.StopWhenDetectionComplete;
                        StateForScanning = StateForScanningEnum.StopScanningProcess;
                        waitUntilScanningStopsHandle = new ManualResetEvent(false);
                        // Reading the state back shows whether the setter accepted the stop. If it
                        // did not, there is nothing to wait for.
                        if (StateForScanning == StateForScanningEnum.StopScanningProcess)
                        {
                            // A scan already fetching receiver information is not woken here,
                            // while one waiting for answers or for the user is.
                            if (!expected)
                            {
                                // unlocks any blocking reason of the scan
                                if (mreDetectReceivers != null)
                                {
                                    mreDetectReceivers.Set();
                                }
                            }
                        }
                        else
                        {
                            tempListenForStopComplete = false;
                        }
                        if (mreDetectReceivers != null)
                        {
                            mreDetectReceivers.Set();
                        }
                        mutexStopOrderOngoing.ReleaseMutex();

                        if (tempListenForStopComplete)
                        {
                            // Waits up to 5 s for the setter to reach None, and returns after the
                            // timeout regardless of the outcome.
                            waitUntilScanningStopsHandle.WaitOne(timeoutMs);
                        }
                        waitUntilScanningStopsHandle = null;
                        break;
                    }
            }
        }

        public void StartDetectionOfReceivers(ScanModeForReceiversEnum scanMode = ScanModeForReceiversEnum.FetchSettingsUponAbortion, int scanReceiversTimeLimit = 1000,
            int receiverCountFoundLimit = 0, int numberOfAnswersExpectedPerCommand = 1)
        {
            // Only one detection task runs at a time, and none is started during a measurement.
            if (detectReceiverTask != null && detectReceiverTask.Status == TaskStatus.Running)
            {
                return;
            }
            if (Project.Receivers.Status.MeasureOngoing)
            {
                return;
            }

            //Just in case this hasn't been properly shut down.
            ShallQuit = false;

            Logger.WriteLog(LogLevelEnum.Info, "Start detect receivers!");

            if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.VerboseDebugPackets) > 0)
            {
                Logger.WriteLog(LogLevelEnum.Info, "Before aborting any ongoing command!");
            }


            // Cancels any command still waiting for answers, so the scan starts with an empty
            // SentPackets and a free send lock.
            AbortWaitForAnswer();
            if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.VerboseDebugPackets) > 0)
            {
                Logger.WriteLog(LogLevelEnum.Info, "Aborting any ongoing command completed!");
            }

            ScanModeForReceivers = scanMode;
            ScanReceiversTimeLimit = scanReceiversTimeLimit;
            this.ReceiverCountFoundLimit = receiverCountFoundLimit;

            // The scan runs on a pool thread, and this method returns immediately.
            detectReceiverTask = Task.Run(() =>
            {
                ScanAndDetectReceiversProcess();
            });

            // Stored after the task starts. Every command sent afterwards expects this many
            // answers per packet.
            this.NumberOfAnswersExpectedPerCommand = numberOfAnswersExpectedPerCommand;
        }
        
        public ResultStatus StartMeasure(ProjectInfo project)
        {
            // The project argument supplies trigger and sample settings, while bit mode and
            // receivers come from the Project field.
            this.LastReceivedTraceNumberForMasterChannel = 0;
            ResultStatus res = new ResultStatus();
            StartMeasureStepsEnum[] InitMeasureSteps = {StartMeasureStepsEnum.SetTriggerParameters, StartMeasureStepsEnum.InitializePositioning, StartMeasureStepsEnum.SetShootingChannel, StartMeasureStepsEnum.StartMeasure};
            uint triggerAFValue = 0;
            // Lets each unit that sends stray data during this measurement receive a fresh stop
            // command.
            this.SentStopCommandsToNonConnectedUnits.Clear();
            foreach (StartMeasureStepsEnum step in InitMeasureSteps)
            {
                if (ShallQuit || !string.IsNullOrEmpty(res.Error))
                {
                    continue;
                }

                switch (step)
                {
                    case StartMeasureStepsEnum.SetTriggerParameters:
                        {
                            switch (project.TriggerSourceType)
                            {
                                case TriggerSourceEnum.TimeTrigger:
                                    {
                                        // Converts seconds to milliseconds with rounding. Example:
                                        // 0.0254 s gives 25. Intervals of 0.5 ms or less round to
                                        // 0 and are rejected.
                                        triggerAFValue = (uint)Math.Round(project.TriggerIntervalTime * 1000, 0); // get result in 1 ms intervals

                                         if (triggerAFValue == 0)
                                         {
                                             res.Error =
                                                 $"Time interval is 0, which is invalid. Set a valid time interval and retry!";
                                         }
                                        break;
                                    }
                                case TriggerSourceEnum.WheelTrigger:
                                    {
                                        if (project.WheelConfiguration != null)
                                        {
                                            // The trigger value is the wheel calibration times the
                                            // trigger distance, truncated. Example: 200 × 0.05
                                            // gives 10. A product below 1 becomes 0 and is
                                            // rejected.
                                            triggerAFValue = (uint)(
                                                project.WheelConfiguration.Calibration * project.TriggerDistanceInMetersForWheel);

                                            if (triggerAFValue == 0)
                                            {
                                                res.Error =
                                                    $"Wheel {project.WheelConfiguration.Name} has an invalid calibration. Calibrate the wheel and retry!";
                                            }
                                        }
                                        else
                                        {
                                            res.Error =
                                                $"No valid wheel is selected for this project, and trigger type is set to wheel! Select a wheel and retry!";
                                            Logger.WriteLog(LogLevelEnum.Error, res.Error);
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        res.Error =
                                            $"The trigger source for the project is invalid! Trigger source:{project.TriggerSourceType}";
                                        Logger.WriteLog(LogLevelEnum.Error, res.Error);
                                        break;
                                    }
                            }

                            if (!string.IsNullOrEmpty(res.Error))
                            {
                                continue;
                            }
                            // For a wheel trigger the direction argument is the product of the
                            // project and wheel direction factors. A time trigger always uses 1.
                            SetTriggerParametersOnMasterReceiver(
                                project.TriggerSourceType,
                                TriggerModeForWheelEnum.Normal,
                                triggerAFValue,
                                (short)
                                (project.TriggerSourceType == TriggerSourceEnum.WheelTrigger
                                    ? (short) project.WheelMeasurementDirection *
                                      project.WheelConfiguration.Direction
                                    : (short) 1),
                                out res.Error);
                            break;
                        }
                    case StartMeasureStepsEnum.InitializePositioning:
                        {
                            // Resets both the wheel position and the time counter of the master.
                            // Failures are reported through StatusEvent.
                            if (!this.ResetWheelPosition(out res.Error))
                            {
                                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, string.Format("Could not reset wheel position. Error {0}", res.Error));
                            }

                            if (!this.ResetTimeCounter(out res.Error))
                            {
                                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, string.Format("Could not reset time counter. Error {0}", res.Error));
                            }

                            break;
                        }
                    case StartMeasureStepsEnum.StartMeasure:
                        {
                            // bytePerSample and the frame layout are set before the start command,
                            // because ProcessMeasurementPacket uses them as soon as frames arrive.
                            this.ProcessTraceData.bytePerSample = Project.BitMode / 8;

                            Project.Receivers.Status.MeasureOngoing = true;                            
                            // Example: 1024 samples at 32 bits is 4096 bytes, +24 gives 4120, /496
                            // gives 8, and +1 gives 9 frames. The last block is 4120 % 496 = 152
                            // bytes.
                            Project.Receivers.Status.FramesPerTrace = (ushort)((project.Samples * Project.BitMode / 8 + 24) / 496 + 1);
                            Project.Receivers.Status.BlockLengthForLastBlock = (ushort)((project.Samples * Project.BitMode / 8 + 24) % 496);

                            var sir = SendStartCommandToReceivers();
                            if (sir.Success != SuccessEnum.Success)
                            {
                                res.Error = sir.Error;
                                res.SerialNumberOfReceiver = sir.SerialNumberOfReceiver;
                                // MeasureOngoing is set back, so later sample data is again
                                // treated as stray.
                                Project.Receivers.Status.MeasureOngoing = false;
                                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, String.Format("Could not start a measure for receiver {0}. Error {1}", res.SerialNumberOfReceiver, res.Error));
                            }
                            else
                            {
                                // Starts the 1.5 s check that flags channels receiving too few
                                // traces.
                                timerDataReceiveCheck.Enabled = true;
                            }
                            break;
                        }
                }
            }

            res.Success = string.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;

            Logger.WriteLog(LogLevelEnum.Info, $"Start measure success:{res.Success}. Error (if any):{res.Error}");

            return res;
        }
        
        public ResultStatus StopMeasure()
        {
            ResultStatus res = new ResultStatus();
            // The check timer is stopped before the stop commands go out.
            this.timerDataReceiveCheck.Enabled = false;

            UInt64 errorReceiver = 0;
            // Returns 0 on success, or the serial number of the last receiver whose stop failed.
            if ((errorReceiver = SendStopCommandToReceivers(out res.Error)) != 0)
            {
                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, String.Format("Could not stop measure for receiver {0}. Error {1}", errorReceiver, res.Error));
            }

            // Cleared even when a stop failed. After this, sample data is only accepted for
            // channels with a stop still pending.
            Project.Receivers.Status.MeasureOngoing = false;

            res.Success = string.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;

            Logger.WriteLog(LogLevelEnum.Info, $"Stop measure success:{res.Success}. Error (if any):{res.Error}");
            return res;
        }
        
        public bool TriggerPulse(ReceiverInfo receiver, byte internalChannel, out string error)
        {
            error = null;
            // The channel state is cleared and marked as pulse-triggered, so InterpretMessage
            // accepts its sample frames outside a measurement.
            var cd = receiver.Status.GetChannelStatus(internalChannel);
            cd.ClearData();
            cd.PulseTriggered = true;
            // The frame layout uses this receiver's sample count and the project bit mode.
            Project.Receivers.Status.FramesPerTrace = (ushort)((receiver.SamplesToUse * Project.BitMode / 8 + 24) / 496 + 1);
            Project.Receivers.Status.BlockLengthForLastBlock = (ushort)((receiver.SamplesToUse * Project.BitMode / 8 + 24) % 496);
            ProcessTraceData.bytePerSample = Project.BitMode / 8;

            ushort packetNumber;
            // Code 15 is sent with the channel. No answer is waited for, so the call returns right
            // after sending.
            var data = CreatePacketForReceiverCommand(15, new[] { (uint)internalChannel }, out packetNumber);
            this.SendPacketToReceiver(data, receiver.IpEndPoint, packetNumber, CommandEnum.DoTrig, 0, AnswerWaitModeEnum.DoNotWaitAndIgnoreAnswer, out error);

            return string.IsNullOrEmpty(error);
        }
        
        public ResultStatus UpdateBinary(UpdateBinaryTypeEnum updateType, string fileName)
        {
            ResultStatus res = new ResultStatus();
            // File bytes per frame. With the 4-byte length word they fit in the 1000-byte packet
            // from offset 22.
            const int dataPerPacket = 930;
            try
            {
                // Application images use modifier 1 and every other image type uses 2.
                ushort firmwareUpdateType = (ushort)((updateType == UpdateBinaryTypeEnum.Application) ? 1 : 2);
                FileStream inStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                // Only what one Read into this 400000-byte buffer returns is sent.
                byte[] data2 = new byte[400000];
                int readNum;

                if ((readNum = inStream.Read(data2, 0, data2.Length)) > 0)
                {
                    inStream.Close();
                    int pos2 = 0;
                    ushort frameNumber = 1;
                    
                    // Every receiver gets frame N before frame N+1 is built. Example: a 2000-byte
                    // file goes out as frames 1 and 2 of 930 bytes and frame 3 of 140 bytes,
                    // flagged as last.
                    do
                    {
                        for (int i = 0; i < this.Project.Receivers.Count; i++)
                        {
                            // The frame is last when at most 930 bytes remain.
                            bool last = (readNum - pos2) <= dataPerPacket;
                            byte[] data = this.CreatePacketForReceiverData(39, firmwareUpdateType, data2, pos2, Math.Min(dataPerPacket, readNum - pos2), last, frameNumber);
                            if (!this.messageSender.SendCommand(data, Project.Receivers[i].IpEndPoint))
                            {
                                // Send failures are collected in the error text but do not stop
                                // the transfer to other receivers or later frames.
                                res.Error += string.Format("Could not send packet to receiver {0}!", Project.Receivers[i].IpEndPoint);
                            }
                        }

                        frameNumber++;
                        System.Threading.Thread.Sleep(20); // this might have to be increased so we don't overflow the ethernet buffer!
                        pos2 += dataPerPacket;
                    }
                    while (pos2 < readNum);
                }
                else
                {
                    res.Error = "Could read binary file, but file doesn't contain any data!\n";
                }

                if (!string.IsNullOrEmpty(res.Error))
                {
                    Logger.WriteLog(LogLevelEnum.Error, res.Error);
                }
            }
            catch (Exception ex)
            {
                res.Error += $"Error during update:{ex.Message}";
                Logger.WriteLog(LogLevelEnum.Error, res.Error, ex);
            }
            res.Success = String.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;

            return res;
        }


        #region privatemethods
        private void AbortWaitForAnswer()
        {
            // Holds mutexAnswers for the whole abort, so meanwhile no answer is matched and no new
            // packet is registered.
            var nonBlockingWaitOk = mutexAnswers.WaitOne();
            if (nonBlockingWaitOk)
            {
                if (SentPackets.Count > 0)
                {
                    // This flag tells the blocked waiter it was aborted, and it then returns true
                    // without resetting anything itself.
                    AbortCommandPending = true;
                    // Clears the send lock and wakes one blocked sender.
                    ReleaseWaitToSend(-1);
                    while (!cdeWaitAnswer.Signal()) ;
                    // Signal returns true only when the count reaches zero, so the loop above
                    // releases the waiter whatever the count was. Reset then restores the base of
                    // 1.
                    cdeWaitAnswer.Reset();
                    SentPackets.Clear();
                    var abortWatch = Stopwatch.StartNew();
                    // Gives the woken waiter up to timeoutForAnswer (500 ms) to clear the flag.
                    // WaitForAnswers checks the flag before taking mutexAnswers, so holding the
                    // mutex here does not block it.
                    while (AbortCommandPending && abortWatch.ElapsedMilliseconds < timeoutForAnswer)
                    {
                        Thread.Sleep(20);
                    }
                    AbortCommandPending = false;
                }

                mutexAnswers.ReleaseMutex();
            }
        }
        private void CheckAndReleaseWaitingForAnswer()
        {
        }

        /// <summary>
        /// Checks all received answers and verifies that return value is correct
        /// </summary>
        /// <param name="validReturnCode">Valid return code when checking all received answers</param>
        /// <returns>If value not equal to 0, this is the serial number of the first non conforming unit</returns>
        private UInt64 CheckAndVerifyReturnCodeInAnswers(uint validReturnCode)
        {
            Answer answer=null;
            // Drains the buffer up to the first answer that has no parameters or whose first word
            // differs. Answers after that one stay queued. Returns 0 when all matched or none were
            // queued.
            while (!receivedAnswers.IsEmpty)
            {
                answer = receivedAnswers.GetHeadAndAdvanceToNext();
                if(answer.AnswerParameters == null || answer.AnswerParameters[0] != validReturnCode)
                {
                    ReceiverInfo receiver = Project.Receivers.Where(o => o.IpEndPoint == answer.IpEndPoint).FirstOrDefault();
                    if (receiver == null)
                    {
                        // UInt64.MaxValue marks a failing answer from an endpoint that matches no
                        // receiver.
                        return UInt64.MaxValue;
                    }
                    else
                    {
                        return receiver.SerialNumberAsNumber;
                    }
                }
            }
            return 0; // Ok
        }

        /// <summary>
        /// Creates a packet, and sends it to the receiver
        /// </summary>
        /// <param name="receiver">Receiver to send packet to</param>
        /// <param name="command">Command to send</param>
        /// <param name="error">Errors if any method fails. Null if no errors occurred.</param>
        /// <param name="subCommand">Subcommand</param>
        /// <param name="ignoreAnswer">True, if the answer shall be ignored. If so, wrong return status in answer will not invalidate action</param>
        /// <param name="parameters">Parameters in the command</param>
        /// <returns></returns>
        private bool CreateAndSendPacketForReceiver(ReceiverInfo receiver, CommandEnum command, out string error, uint subCommand = 0, bool ignoreAnswer = false, uint[] parameters = null)
        {
            ushort packetNumber;
            error = null;

            uint[] actualParameters = null;

            // A non-zero subcommand becomes the first word, followed by the parameters. Example:
            // subCommand 330 with {7, 9} sends {330, 7, 9}, while subCommand 0 with null sends no
            // data words.
            if (subCommand != 0 || parameters != null)
            {
                actualParameters = new uint[(subCommand == 0 ? 0 : 1) + (parameters == null ? 0 : parameters.Length)];
                if (subCommand != 0)
                {
                    actualParameters[0] = subCommand;
                }

                if (parameters != null)
                {
                    Array.Copy(parameters, 0, actualParameters, (subCommand == 0 ? 0 : 1), parameters.Length);
                }
            }
            byte[] data = CreatePacketForReceiverCommand((ushort)command, actualParameters, out packetNumber);

            // When ignoreAnswer is set the call still waits for the answer but keeps it out of
            // receivedAnswers. The return value reflects only whether error is empty.
            this.SendPacketToReceiver(data, receiver.IpEndPoint, packetNumber, command, subCommand, (ignoreAnswer ? AnswerWaitModeEnum.WaitAndIgnoreAnswer : AnswerWaitModeEnum.Wait), out error);

            return String.IsNullOrEmpty(error);
        }
        private byte[] CreateDefaultPacketForDataSent(PacketCreationTypeEnum creationType)
        {
            byte[] partOfTotalData = null;

            byte[] hData;
            switch (creationType)
            {
                case PacketCreationTypeEnum.CommandPacket:
                    // Command packets are 54 bytes and test-mode packets 534 bytes. Any other type
                    // throws.
                    hData = new byte[54];
                    break;
                case PacketCreationTypeEnum.TestModePacket:
                    hData = new byte[534];
                    break;
                default:
                    throw new Exception("Unsupported packet creation type!");
            }
            var hIndex = 0;
            // Fields are laid out in DataTypeInPacketEnum declaration order, each right after the
            // previous one. That gives the protocol id at 0, packet type at 2, PC id at 4,
            // receiver id at 8, a 2-byte gap for the packet number at 12 and the frame number at
            // 14. Reordering the enum shifts this layout.
            foreach (int type in Enum.GetValues(typeof(DataTypeInPacketEnum)))
            {
                switch ((DataTypeInPacketEnum)type)
                {
                    case DataTypeInPacketEnum.ProtocolId:
                        // Written with BitConverter in host order, unlike the swapped fields
                        // below.
                        partOfTotalData = BitConverter.GetBytes((ushort)21845);
                        break;
                    case DataTypeInPacketEnum.PacketType:

                        switch (creationType)
                        {
                            case PacketCreationTypeEnum.CommandPacket:
                                // Command packets carry the command type. Test-mode packets carry
                                // the answer type, so InterpretMessage decodes them like receiver
                                // answers.
                                partOfTotalData = BitConverter.GetBytes(ByteOrderManager.Swap((ushort)21761));
                                break;
                            case PacketCreationTypeEnum.TestModePacket:
                                partOfTotalData = BitConverter.GetBytes(ByteOrderManager.Swap((ushort)21762));
                                break;
                            default:
                                break;
                        }
                    
                        break;
                    case DataTypeInPacketEnum.PCSoftwareID:
                        // Both id fields are set to uint.MaxValue.
                        partOfTotalData = BitConverter.GetBytes(uint.MaxValue);
                        break;
                    case DataTypeInPacketEnum.ReceiverId:
                        partOfTotalData = BitConverter.GetBytes(uint.MaxValue);
                        break;
                    case DataTypeInPacketEnum.PacketNumber:
                        {
                            hIndex += 2; // skip bytes for packet number
                            partOfTotalData = null;
                            break;
                        }
                    case DataTypeInPacketEnum.FrameNumber:
                        // 32769 is 0x8001, meaning frame 1 with the 0x8000 last-frame flag that
                        // CreatePacketForReceiverData also uses.
                        partOfTotalData = BitConverter.GetBytes(ByteOrderManager.Swap((ushort)32769));
                        break;
                    // Command, modifier, unused and data fields yield null here, so the header
                    // stops at offset 16 and everything after it stays zero.
                    default:
                        partOfTotalData = null;
                        break;
                }

                if (partOfTotalData != null)
                {
                    int length = partOfTotalData.Length;
                    System.Buffer.BlockCopy(partOfTotalData, 0, hData, hIndex, length);
                    hIndex += length;
                }
            }
            return hData;
        }

        private byte[] CreatePacketForReceiverData(ushort command, ushort commandModifier, byte[] buffer, int pos,
            int dataLength, bool last, ushort frameID)
        {
            ushort packetNumber = this.messageSender.GetNextPacketNumber();
            int index = 0;
            byte[] partOfTotalData = null;

            // Fixed 1000-byte buffer. The header is copied first, then fields are overwritten at
            // their offsets.
            byte[] packetData = new byte[1000];

            Buffer.BlockCopy(this.packetHeaderForDataToReceivers, 0, packetData, 0, this.packetHeaderForDataToReceivers.Length);
            foreach (int type in Enum.GetValues(typeof(DataTypeInPacketEnum)))
            {
                switch ((DataTypeInPacketEnum)type)
                {
                    case DataTypeInPacketEnum.PacketNumber:
                        {
                            // Fields with an explicit offset reset index, while the others
                            // continue where the previous field ended. The frame number therefore
                            // lands at 14 and the command modifier at 18.
                            index = 12; // start of packet number

                            partOfTotalData = BitConverter.GetBytes(ByteOrderManager.Swap(this.messageSender.GetNextPacketNumber())); // might have to be changed for more than 1 RA
                            break;
                        }
                    case DataTypeInPacketEnum.FrameNumber:
                        // if the frame is the last one in the sub command sequence, use the last bit flag to indicate this
                        if (last)
                        {
                            // The top bit marks the final frame. Example: frame 3 marked last
                            // becomes 0x8003.
                            frameID = (ushort)(frameID | (ushort)0x8000);
                        }
                        partOfTotalData = BitConverter.GetBytes(ByteOrderManager.Swap(frameID));
                        break;
                    case DataTypeInPacketEnum.Command:
                        {
                            index = 16; // start of command

                            partOfTotalData = BitConverter.GetBytes(ByteOrderManager.Swap(command));
                            break;
                        }
                    case DataTypeInPacketEnum.CommandModifier:
                        partOfTotalData = BitConverter.GetBytes(ByteOrderManager.Swap(commandModifier));
                        break;
                    case DataTypeInPacketEnum.Data:
                        {
                            // Data starts at 22 with a 4-byte big-endian length, followed by the
                            // bytes. Example: 140 bytes occupy offsets 26 to 165.
                            index = 22;
                            byte[] length_specifier = new byte[dataLength + sizeof(Int32)];
                            partOfTotalData = BitConverter.GetBytes(ByteOrderManager.Swap(System.Convert.ToUInt32(dataLength)));
                            Array.Copy(partOfTotalData, length_specifier, partOfTotalData.Length);
                            partOfTotalData = length_specifier;
                            Array.Copy(buffer, pos, partOfTotalData, 4, dataLength);
                            break;
                        }
                    default:
                        partOfTotalData = null;
                        break;
                }

                if (partOfTotalData != null)
                {
                    int length = partOfTotalData.Length;
                    System.Buffer.BlockCopy(partOfTotalData, 0, packetData, index, length);
                    index += length;
                }
            }
             return packetData;
        }

        /// <summary>
        /// Creates a packet to send
        /// </summary>
        /// <param name="command">Command to send</param>
        /// <param name="parameters">Parameters for the command, if any</param>
        /// <param name="packetNumber">Used packet number</param>
        /// <param name="createCopyOfPacketHeader">True: uses a copy of the predefined packet header, else use the default created at start.
        /// Use false if there is a risk that multiple commands are created while previous command packages are not sent.</param>
        /// <returns></returns>
        private byte[] CreatePacketForReceiverCommand(ushort command, uint[] parameters, out ushort packetNumber,
            bool createCopyOfPacketHeader = true)
        {
            packetNumber = 0;
            byte[] partOfTotalData = null;
            int index = 0;
            int length;
            byte[] packetData = this.packetHeaderForDataToReceivers;

            if (createCopyOfPacketHeader)
            {
                packetData = new byte[this.packetHeaderForDataToReceivers.Length];
                Buffer.BlockCopy(this.packetHeaderForDataToReceivers, 0, packetData, 0, this.packetHeaderForDataToReceivers.Length);
            }

            foreach (int type in Enum.GetValues(typeof(DataTypeInPacketEnum)))
            {
                switch ((DataTypeInPacketEnum)type)
                {
                    case DataTypeInPacketEnum.PacketNumber:
                        {
                            // Each packet takes a fresh number from the sender. That number is
                            // also the SentPackets key the answer is matched by.
                            index = 12; // start of packet number
                            packetNumber = messageSender.GetNextPacketNumber();
                            partOfTotalData = BitConverter.GetBytes(ByteOrderManager.Swap(packetNumber));
                            break;
                        }
                    case DataTypeInPacketEnum.Command:
                        {
                            index = 16; // start of command
                            partOfTotalData = BitConverter.GetBytes(ByteOrderManager.Swap(command));
                            break;
                        }
                    case DataTypeInPacketEnum.Data:
                        {
                            // Words are written big-endian from offset 22. The 54-byte command
                            // header has room for 8 words, and more make BlockCopy throw. Example:
                            // {340} fills bytes 22 to 25.
                            if (parameters != null && parameters.Length > 0)
                            {
                                index = 22;
                                int index2 = 0;
                                var data = new byte[parameters.Length * 4];
                                foreach (uint word in parameters)
                                {
                                    partOfTotalData = ByteOrderManager.ToBigEndianByteArray(word);
                                    Buffer.BlockCopy(partOfTotalData, 0, data, index2, partOfTotalData.Length);
                                    index2 += partOfTotalData.Length;
                                }
                                partOfTotalData = data;
                            }
                            else
                            {
                                partOfTotalData = null;
                            }
                            break;
                        }
                    default:
                        partOfTotalData = null;
                        break;
                }

                if (partOfTotalData != null)
                {
                    length = partOfTotalData.Length;
                    System.Buffer.BlockCopy(partOfTotalData, 0, packetData, index, length);
                    index += length;
                }
            }

            return packetData;
        }

        /// <summary>
        /// Creates a data frame with the custom message type (TestMode)
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private byte[] CreatePacketForRecipientForTestMode(ushort command, uint[] parameters)
        {
            byte[] partOfTotalData = null;
            int index = 0;
            int length;
            // Writes straight into the shared test header without copying, so every call returns
            // the same array.
            byte[] packetData = this.packetHeaderForDataToReceivers;

            foreach (int type in Enum.GetValues(typeof(DataTypeInPacketEnum)))
            {
                switch ((DataTypeInPacketEnum)type)
                {
                    case DataTypeInPacketEnum.Command:
                        {
                            // The command goes at 22 and the words from 24, in host byte order, as
                            // InterpretMessage's TestMode branch reads them.
                            index = 22; // start of command
                            partOfTotalData = BitConverter.GetBytes(command);
                            break;
                        }
                    case DataTypeInPacketEnum.Data:
                        {
                            if (parameters != null && parameters.Length > 0)
                            {
                                index = 24;
                                int index2 = 0;
                                var data = new byte[parameters.Length * 4];
                                foreach (uint word in parameters)
                                {
                                    partOfTotalData = BitConverter.GetBytes(word);
                                    Buffer.BlockCopy(partOfTotalData, 0, data, index2, partOfTotalData.Length);
                                    index2 += partOfTotalData.Length;
                                }
                                partOfTotalData = data;
                            }
                            else
                            {
                                partOfTotalData = null;
                            }
                            break;
                        }
                    default:
                        partOfTotalData = null;
                        break;
                }

                if (partOfTotalData != null)
                {
                    length = partOfTotalData.Length;
                    System.Buffer.BlockCopy(partOfTotalData, 0, packetData, index, length);
                    index += length;
                }
            }

            return packetData;
        }

        /// <summary>
        /// Called when Master raptor unit is properly initialized. If TryInitializeTimeMessagesFromInternalGps is true,
        /// it will try to initialize the system with reading time from the internal GPS attached to the master raptor unit
        /// </summary>
        private void EnableTimeAndNmeaFromInternalGps()
        {
            ResultStatus resStatus = new ResultStatus();
            // Runs only with a valid master index and while no scan is active.
            if (Project.Receivers.MasterReceiverIndex >= 0 && StateForScanning == StateForScanningEnum.None)
            {
                // The first entrant starts the worker, and any concurrent entrant undoes its
                // increment in the else branch. The worker decrements the counter when it
                // finishes.
                if (Interlocked.Increment(ref lockEnableTimeAndNmeaFromInternalGps) == 1)
                {
                    Logger.WriteLog(LogLevelEnum.Info, "Enable time and nmea entered!");
                    // run async, otherwise need to process answers();
                    Task.Run(() =>
                    {
                        ushort packetNumber;
                        // Runs on a worker because the waits below block until answers arrive
                        // through InterpretMessage, which is also what called this method. Code 96
                        // with {1, 120} is sent without waiting, then answers are awaited for up
                        // to 4 s.
                        byte[] data =
                            this.CreatePacketForReceiverCommand(
                                96,
                                new uint[] {1, 120},
                                out packetNumber);
                        bool success = this.SendPacketToReceiver(data,
                            Project.Receivers[Project.Receivers.MasterReceiverIndex].IpEndPoint, packetNumber,
                            CommandEnum.SetUartParameters, 0, AnswerWaitModeEnum.DoNotWait, out resStatus.Error);
                        if (success)
                        {
                            if (!this.WaitForAnswers(4000))
                            {
                                resStatus.Error = "Timeout when waiting to enable time messages.";
                            }
                            else
                            {
                                // The answer is taken off the buffer so it does not sit ahead of
                                // later reads.
                                var answer = receivedAnswers.GetHeadAndAdvanceToNext();
                                
                            }

                            if (string.IsNullOrEmpty(resStatus.Error))
                            {
                                // The second configuration, {1, 102, 1}, is sent only after the
                                // first one succeeded.
                                data =
                                    this.CreatePacketForReceiverCommand(
                                        96,
                                        new uint[] {1, 102, 1},
                                        out packetNumber);
                                success = this.SendPacketToReceiver(data,
                                    Project.Receivers[Project.Receivers.MasterReceiverIndex].IpEndPoint, packetNumber,
                                    CommandEnum.SetUartParameters, 0, AnswerWaitModeEnum.DoNotWait, out resStatus.Error);
                                if (success)
                                {
                                    if (!this.WaitForAnswers(4000))
                                    {
                                        resStatus.Error = "Timeout when waiting to enable nmea, GGA messages.";
                                    }
                                    else
                                    {
                                        var answer = receivedAnswers.GetHeadAndAdvanceToNext();
                                    }
                                }
                                else
                                {
                                    resStatus.Error = "Unsuccessful call to enable NMEA, GGA messages.";
                                }
                            }
                        }
                        else
                        {
                            resStatus.Error = "Unsuccessful call to enable time messages.";
                        }

                        // The flag stays true after a failure, so the next internal GPS packet
                        // retries. On success it is cleared and retries stop.
                        Project.ProjectStatus.TryInitializeTimeMessagesFromInternalGps =
                            !String.IsNullOrEmpty(resStatus.Error);
                        if (Project.ProjectStatus.TryInitializeTimeMessagesFromInternalGps)
                        {
                            Project.ProjectStatus.InternalGpsState = InternalGpsStateEnum.GpsPresent;
                        }
                        Logger.WriteLog(LogLevelEnum.Info, $"Enable time and nmea completed with status {resStatus.Success}!");
                        Interlocked.Decrement(ref lockEnableTimeAndNmeaFromInternalGps);
                    });
                    if (!string.IsNullOrEmpty(resStatus.Error))
                    {
                        Logger.WriteLog(LogLevelEnum.Error, resStatus.Error);
                    }
                    resStatus.Success = String.IsNullOrEmpty(resStatus.Error)
                        ? SuccessEnum.Success
                        : SuccessEnum.SendCommandFailed;
                }
                else
                {
                    Interlocked.Decrement(ref lockEnableTimeAndNmeaFromInternalGps);
                }
            }
        }

        private ResultStatus EndOrderDetectionForReceivers(bool onlyOnSlaveReceivers)
        {
            ResultStatus res = new ResultStatus();
            ushort packetNumber;
            uint subCommand = 334;
            // Without a master an error is set, but the slave commands are still sent.
            if (Project.Receivers.MasterReceiverIndex == -1)
            {
                res.Error = "No master antenna is detected in the array!";
            }

            // slaves first
            for (int i = 0; i < Project.Receivers.Count; i++)
            {
                // Slaves get subcommand 334 first. With onlyOnSlaveReceivers set, only receivers
                // with ProductionLine 100 get it.
                if ((i) != Project.Receivers.MasterReceiverIndex)
                {
                    if (!onlyOnSlaveReceivers || (onlyOnSlaveReceivers && Project.Receivers[i].ProductionLine == 100))
                    {
                        byte[] data = CreatePacketForReceiverCommand(65, new[] { subCommand},
                            out packetNumber);
                        if (!SendPacketToReceiver(data, Project.Receivers[i].IpEndPoint, packetNumber,
                            CommandEnum.DO_TEST, subCommand, AnswerWaitModeEnum.DoNotWait, out string sendError))
                        {
                            res.Error = sendError;
                            res.SerialNumberOfReceiver = Project.Receivers[i].SerialNumberAsNumber;
                        }
                    }
                }
            }

            // The master follows unless only slaves were requested.
            if (!onlyOnSlaveReceivers && Project.Receivers.MasterReceiverIndex >= 0)
            {
                var data = CreatePacketForReceiverCommand(65, new[] { subCommand }, out packetNumber);
                if (!SendPacketToReceiver(data, Project.Receivers[Project.Receivers.MasterReceiverIndex].IpEndPoint, packetNumber,
                    CommandEnum.DO_TEST, subCommand, AnswerWaitModeEnum.DoNotWait, out string sendError))
                {
                    res.Error = sendError;
                    res.SerialNumberOfReceiver = this.Project.Receivers[Project.Receivers.MasterReceiverIndex].SerialNumberAsNumber;
                }
            }

            // Every packet above has the same command and first word, so the send lock let them
            // all out, and this single wait covers them.
            if (this.WaitForAnswers(timeoutForAnswer))
            {
                this.receivedAnswers.Clear();
            }
            else
            {
                res.Error = "Timeout when ending autodetection!";
            }

            res.Success = string.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;
            return res;
        }

        /// <summary>
        /// Empty buffers in receivers and set then in default (not scanning) mode, and ready to scan for receivers.
        /// </summary>
        /// <param name="error">Error description (if any)</param>
        /// <returns>0 if success, or serial number of faulted receiver.</returns>
        private UInt64 EraseAndInitReceivers(out string error)
        {
            error = null;
            ushort packetNumber;
            uint subCommand = 342;

            // Subcommand 342 goes to every receiver. The first send failure returns that
            // receiver's serial number immediately.
            for (int i = 0; i < Project.Receivers.Count; i++)
            {
                byte[] data = CreatePacketForReceiverCommand(65, new[] { subCommand},
                    out packetNumber);
                if (!SendPacketToReceiver(data, Project.Receivers[i].IpEndPoint, packetNumber,
                    CommandEnum.DO_TEST, subCommand, AnswerWaitModeEnum.DoNotWait, out error))
                {
                    return Project.Receivers[i].SerialNumberAsNumber;
                }
            }

            // The result of the wait is ignored, and the answers are discarded either way.
            this.WaitForAnswers(timeoutForAnswer);
            this.receivedAnswers.Clear();

            return 0;
        }
        
        /// <summary>
        /// Get clock chip phase setting
        /// </summary>
        /// <param name="ri">Receiver to get the setting from</param>
        /// <returns>Result, with the clock chip phase configuration as return value</returns>
        private ResultStatus GetClockChipPhase(RaptorData.ReceiverInfo ri)
        {
            ResultStatus res = new ResultStatus();
            if (CreateAndSendPacketForReceiver(ri, CommandEnum.GetClockChipPhase, out res.Error))
            {
                var answer = receivedAnswers.GetHeadAndAdvanceToNext();
                if (answer != null)
                {
                    uint[] values = new uint[2];
                    // Words 1 and 2 of the four-word answer are returned.
                    values[0] = answer.AnswerParameters[1];
                    values[1] = answer.AnswerParameters[2];
                    res.ReturnValue = values;
                }
                else
                {
                    res.Error = String.Format("No clock chip phase configuration received (timeout occurred) for receiver {0}", ri);
                }
            }
            if (!String.IsNullOrEmpty(res.Error))
            {
                res.Success = SuccessEnum.SendCommandFailed;
            }
            return res;
        }

        private ResultStatus GetClockFpgaStatus(ReceiverInfo ri)
        {
            var res = new ResultStatus();
            // DO_TEST is sent with the words 100 and 18. Bit 0x0008 of the first answer word gives
            // the lock state.
            if (CreateAndSendPacketForReceiver(ri,CommandEnum.DO_TEST, out res.Error,0,false,new uint[] { 100, 18 }))
            {
                var answer = receivedAnswers.GetHeadAndAdvanceToNext();
                if (answer != null)
                {
                    var lock0 = answer.AnswerParameters[0];
                    var lockOK = (lock0 & (uint)0x0008) == 0 ? false : true;
                    // ReturnValue stays null when the send or the answer fails, and the caller
                    // treats null like a missing lock.
                    res.ReturnValue = lockOK;
                }
                else
                {
                    res.Error = String.Format("No clock chip phase configuration received (timeout occurred) for receiver {0}",
                        ri);
                }
            }
            if (!String.IsNullOrEmpty(res.Error))
            {
                res.Success = SuccessEnum.SendCommandFailed;
            }

            return res;
        }
       
        /// <summary>
        /// Gets the number of parameters expected in the answer to a command
        /// </summary>
        /// <param name="commandInfo">Command sent</param>
        /// <returns>Number of parameters, -1 if unknown</returns>
        private int GetParameterInResponseCount(CommandInfo commandInfo)
        {
            // Answer sizes per command, used to read that many 32-bit words from offset 22.
            // Unlisted commands and unlisted DO_TEST subcommands give -1.
            switch ((CommandEnum)commandInfo.CommandId)
            {

                case CommandEnum.DO_TEST:
                    switch (commandInfo.SubCommand)
                    {
                        case 50:
                            return 5;
                        case 66:
                            return 2;
                        case 100:
                            return 1;
                        case 101:
                            return 0;
                        case 330:
                            return 0;
                        case 332:
                            return 2;
                        case 333:
                            return 1;
                        case 334:
                            return 0;
                        case 340:
                            return 1;
                        case 342:
                            return 0;
                        case 350:
                            return 2;
                        case 360:
                            return 0;
                        case 362:
                        case 364:
                            return 0;
                        case 390:
                            return 0;
                        default:
                            break;
                    }
                    
                    break;
                case CommandEnum.DoTrig:
                    return 2;
                case CommandEnum.GetClockChipPhase:
                    return 4; // 4 because of return of ADF setings in pattern paramater
                case CommandEnum.GetInternalGpsStatus:
                    return 3; // three because return code is added, new firmware.
                case CommandEnum.GetVersion:
                    return 10;
                case CommandEnum.GetParameters:
                    return 20;
                case CommandEnum.GetWheelID:
                    return 4;
                case CommandEnum.GetWheelTicks:
                    return 2;
                case CommandEnum.PC_WORK:
                    return 0;
                case CommandEnum.SetBitMode:
                case CommandEnum.SaveSettings:
                case CommandEnum.SetReceiverIndexInArray:
                    return 0;
                case CommandEnum.StartMeasure:
                    return 0;
                case CommandEnum.StopMeasure:
                    return 4;
                case CommandEnum.SetClockChipPhase:
                case CommandEnum.SetAutoStack:
                case CommandEnum.SetReceiverType:
                case CommandEnum.SetLedState:                
                    return 0;
                case CommandEnum.SetSamples:
                case CommandEnum.SetSignalPosition:
                    return 1;
                case CommandEnum.SetStacks:
                case CommandEnum.SetTriggerInterval:
                case CommandEnum.SetWheelTriggerMode:
                case CommandEnum.SetWheelMeasureDirection:
                case CommandEnum.SetRuns:
                case CommandEnum.SetTimeWindow:
                     return 0;
                case CommandEnum.SetUartParameters:
                    return 0;
                case CommandEnum.TriggerSource:
                    return 0;
                case CommandEnum.ResetWheelPosition:
                case CommandEnum.ResetTimeCounter:
                    return 0;
                case CommandEnum.SetShootingChannel:
                    return 0;
                default:
                    break;
            }
            return -1;
        }

        /// <summary>
        /// Get msCount for Restart scan
        /// </summary>
        /// <returns></returns>
        private int GetRandomWaitTimeForRestartScan()
        {
            if (random == null)
            {
                random = new Random();
            }
            // The upper bound of Random.Next is exclusive, so the result is 400 to 599 ms.
            return random.Next(400, 600);
        }

        /// <summary>
        /// Gets the hardware (pre etched) and firmware version (programmed)
        /// </summary>
        /// <param name="ri"></param>
        /// <returns></returns>
        private bool GetReceiverHardwareAndFirmwareInfo(ReceiverInfo ri, out string error)
        {
            error = null;
            if (CreateAndSendPacketForReceiver(ri, CommandEnum.GetVersion, out error))
            {
                var answer = receivedAnswers.GetHeadAndAdvanceToNext();
                if (answer != null)
                {
                    // Indexes into the ten-word GetVersion answer. Word 1 is not used.
                    ri.FirmwareVersion = answer.AnswerParameters[0];
                    ri.FPGAversion = answer.AnswerParameters[2];
                    ri.ProductionLine = answer.AnswerParameters[3];
                    ri.AntennaID = answer.AnswerParameters[4];
                    ri.AntennaModel = answer.AnswerParameters[5];
                    ri.Hardware = answer.AnswerParameters[6];                    
                }
                else
                {
                    error = String.Format("No configuration received (timeout occurred) for receiver {0}", ri);
                }
            }

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Gets the current receiver configuration
        /// </summary>
        /// <param name="ri"></param>
        /// <returns></returns>
        private bool GetReceiverConfiguration(ReceiverInfo ri, out string error)
        {
            error = null;
            if (CreateAndSendPacketForReceiver(ri, CommandEnum.GetParameters, out error))
            {
                var answer = receivedAnswers.GetHeadAndAdvanceToNext();
                if (answer != null)
                {
                    // Indexes into the twenty-word GetParameters answer. Only the low byte of word
                    // 1 is kept, and AutoStacks is true only when word 6 is exactly 1.
                    ri.InternalChannelSetting = (byte)(answer.AnswerParameters[1] & 255);
                    ri.MeasurementSamples = (ushort)answer.AnswerParameters[2];
                    ri.SamplesToUse = (ushort)answer.AnswerParameters[3];
                    ri.Runs = (ushort)answer.AnswerParameters[4];
                    ri.Stacks = answer.AnswerParameters[5];
                    ri.AutoStacks = (answer.AnswerParameters[6] == 1u);
                    ri.SignalPosition = (short)answer.AnswerParameters[7];
                    ri.RepeatRate = answer.AnswerParameters[10];
                    ri.AdcFrequency = answer.AnswerParameters[11];
                    ri.Frequency[0] = answer.AnswerParameters[12];
                    ri.Frequency[1] = answer.AnswerParameters[15];
                }
                else
                {
                    error = String.Format("No configuration received (timeout occurred) for receiver {0}", ri);
                }
            }

            return string.IsNullOrEmpty(error);
        }
        

        private bool GetShootingChannel(ReceiverInfo ri, out string error)
        {
            error = null;            
            ushort packetNumber;
            uint subCommand = 66;
            var data = CreatePacketForReceiverCommand(65, new[] { subCommand }, out packetNumber);
            // Subcommand 66 is sent in Wait mode. The method fails when the send or the answer
            // wait fails.
            if (!SendPacketToReceiver(data, ri.IpEndPoint, packetNumber,
                    CommandEnum.DO_TEST, subCommand, AnswerWaitModeEnum.Wait, out error))
            {
                return false;
            }
            if (!this.receivedAnswers.IsEmpty)
            {
                var shootingChannel = receivedAnswers.GetHeadAndAdvanceToNext().AnswerParameters[0];
            }
            return string.IsNullOrEmpty(error);
        }

        private bool GetSyncInState(ReceiverInfo ri, out ushort syncInState, out ushort returnSignal, out string error)
        {
            error = null;
            syncInState = 0;
            returnSignal = 0;
            ushort packetNumber;
            uint subCommand = 350;
            var data = CreatePacketForReceiverCommand(65, new[] { subCommand }, out packetNumber);
            if (!SendPacketToReceiver(data, ri.IpEndPoint, packetNumber,
                    CommandEnum.DO_TEST, subCommand, AnswerWaitModeEnum.Wait, out error))
            {
                return false;
            }
            // Word 0 is the returned signal and word 1 the sync-in state. With an empty buffer
            // both stay 0, and the order scan treats sync-in 1 as a link.
            if (!this.receivedAnswers.IsEmpty)
            {
                var answer = receivedAnswers.GetHeadAndAdvanceToNext();
                returnSignal = (ushort) answer.AnswerParameters[0];
                syncInState = (ushort)answer.AnswerParameters[1];
            }
            return string.IsNullOrEmpty(error);
        }
        /// <summary>
        /// Gets the trigger parameters from the master receiver
        /// </summary>
        /// <param name="triggerParameters">Trigger parameters returned by the receiver</param>
        /// <param name="error">Error if any</param>
        /// <returns>True if successful</returns>
        private bool GetTriggerParameters(out uint[] triggerParameters, out string error)
        {
            error = null;
            triggerParameters = null;
            ushort packetNumber;
            uint subCommand = 50;
            if (Project.Receivers.MasterReceiverIndex >= 0)
            {
                ReceiverInfo ri = Project.Receivers[Project.Receivers.MasterReceiverIndex];
                byte[] data = CreatePacketForReceiverCommand(65, new[] { subCommand }, out packetNumber);
                if (!SendPacketToReceiver(data, ri.IpEndPoint, packetNumber,
                    CommandEnum.DO_TEST, subCommand, AnswerWaitModeEnum.Wait, out error))
                {
                    return false;
                }
                if (!this.receivedAnswers.IsEmpty)
                {
                    // Copies every word the answer holds. GetParameterInResponseCount gives 5 for
                    // subcommand 50.
                    var answer = receivedAnswers.GetHeadAndAdvanceToNext();
                    triggerParameters = new uint[answer.AnswerParameters.Length];
                    for (int i = 0; i < answer.AnswerParameters.Length; i++)
                    {
                        triggerParameters[i] = answer.AnswerParameters[i];
                    }
                }
            }
            else
            {
                error = $"There is no master receiver. Command {CommandEnum.DO_TEST}:{subCommand} requires a master receiver";
            }
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Gets the wheel configuration
        /// </summary>
        /// <param name="ri"></param>
        /// <returns></returns>
        private bool GetWheelInfo(ReceiverInfo ri, out string error)
        {
            error = null;
            if (CreateAndSendPacketForReceiver(ri, CommandEnum.GetWheelID, out error))
            {
                var answer = receivedAnswers.GetHeadAndAdvanceToNext();
                if (answer != null)
                {
                    // Only word 0 of the answer is used.
                    ri.WheelId = (ushort)answer.AnswerParameters[0];
                }
                else
                {
                    error = String.Format("No configuration received (timeout occurred) for receiver {0}", ri);
                }
            }

            return string.IsNullOrEmpty(error);
        }
               
        private int GetWheelTicks(out string error)
        {
            error = null;
            int returnValue = 0;
            if (Project.Receivers.MasterReceiverIndex >= 0)
            {
                ushort packetNumber;
                var endPoint = Project.Receivers[Project.Receivers.MasterReceiverIndex].IpEndPoint;
                byte[] data = CreatePacketForReceiverCommand((ushort)CommandEnum.GetWheelTicks, null, out packetNumber);
                this.SendPacketToReceiver(data, endPoint, packetNumber, CommandEnum.GetWheelTicks, 0, AnswerWaitModeEnum.Wait, out error);
                if (!this.receivedAnswers.IsEmpty)
                {
                    Answer answer = this.receivedAnswers.GetHeadAndAdvanceToNext();
                    returnValue = (int)answer.AnswerParameters[0];
                }
            }
            else
            {
                error = "No master receiver exist in the array!";
            }

            // Returns 0 on any error, so callers that ignore error see 0 ticks and a failure
            // alike.
            return string.IsNullOrEmpty(error) ? returnValue : 0;
        }

        private void onIssue(object issue)
        {
            // Runs on the thread that asyncOperation posts to.
            IssueEvent(this, (IssueInfo)issue);
        }

        /// <summary>
        /// Prepares receivers for order and position determination
        /// </summary>
        /// <returns>True if commands are sent correctly, else false.</returns>
        private ResultStatus PrepareReceiversForOrderDetection()
        {
            ResultStatus res = new ResultStatus();
            ushort packetNumber;
            uint subCommand = 333;

            for (int i = 0; i < Project.Receivers.Count; i++)
            {
                byte[] data = CreatePacketForReceiverCommand(65, new[] { subCommand },
                    out packetNumber);
                // A send failure records the serial number but does not stop the sends to later
                // receivers.
                if (!SendPacketToReceiver(data, Project.Receivers[i].IpEndPoint, packetNumber,
                    CommandEnum.DO_TEST, subCommand, AnswerWaitModeEnum.DoNotWait, out res.Error))
                {
                    res.SerialNumberOfReceiver = Project.Receivers[i].SerialNumberAsNumber;
                }
            }

            // answers are expected
            if (this.WaitForAnswers(timeoutForAnswer))
            {
                // check answers that all return success
                UInt64 serial; // errorReceiver
                // Every answer must return 0. A mismatch is only reported through StatusEvent and
                // does not fail this step.
                if ((serial = CheckAndVerifyReturnCodeInAnswers(0)) != 0)
                {
                    SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, String.Format("Prepare receivers for auto detection failed. Receiver with serial number {0} did not respond properly", serial));
                }
            }
            else
            {
                res.Error = "Timeout when preparing receivers for autodetection!";
            }

            res.Success = string.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;
            return res;
        }
        /// <summary>
        /// Process answer from receivers
        /// </summary>
        /// <param name="commandToProcess">Command associated with the packet. Null if not set (e.g. unable to fetch command associated with packet sent).</param>
        /// <param name="answer">Answer received</param>
        /// <param name="error">Error if unable to proceed. Null if successful</param>
        /// <returns>If answer can be processed true, else false.</returns>
        private bool ProcessAnswer(CommandInfo commandToProcess, Answer answer, out string error)
        {
            error = null;
            // Returns true without processing when no receiver list exists.
            if (Project.Receivers == null)
            {
                Logger.WriteLog(LogLevelEnum.Error, "Cannot handle incoming answer due to that list of receivers is null!");
                return true;
            }
            CommandEnum command = (CommandEnum)commandToProcess.CommandId;

            if (answer.BroadcastAnswer || command == CommandEnum.Broadcast)
            {
                // A plain answer to the broadcast command drops the pending packets and restarts
                // the scan, unless a stop is under way.
                if (!answer.BroadcastAnswer)
                {
                    mutexAnswers.WaitOne();
                    SentPackets.Clear();
                    mutexAnswers.ReleaseMutex();
                    if (stateForScanning != StateForScanningEnum.StopScanningProcess)
                    {
                        StateForScanning = StateForScanningEnum.RestartScanning;
                    }
                    CheckAndReleaseWaitingForAnswer();
                    Logger.WriteLog(LogLevelEnum.Warning, String.Format("A non broadcast answer received, broadcast answers are expected!"));
                    return false;
                }
                else
                {
                    Logger.WriteLog(LogLevelEnum.Info, String.Format("Broadcast answer received with ip {0}. State:{1}", answer.IpEndPoint, stateForScanning));
                    // Broadcast answers that arrive outside ScanningReceivers are only logged.
                    if (stateForScanning == StateForScanningEnum.ScanningReceivers)
                    {
                        var ri = new ReceiverInfo(answer.IpEndPoint);
                        
                        // The word read from offset 8 becomes the MAC bytes.
                        byte[] mac = ByteOrderManager.ToByteArrayFromBigEndian((uint)answer.AnswerParameters[0]);
                        ri.SetMac(mac);

                        // verify that no more than one antenna is defined with the given ip address.
                        var sameIpExist = Receivers.FirstOrDefault(o => o.IpEndPoint.Address.Equals(answer.IpEndPoint.Address));
                        // A second unit on an address already in the list is not added. The
                        // existing entry carries the warning, and error goes back to
                        // InterpretMessage.
                        if (sameIpExist != null)
                        {                            
                            error =
                                $"Two receivers with serial number {sameIpExist.SerialNumber} and {ri.SerialNumber} have the same IP address:{answer.IpEndPoint.Address}. This is not allowed!";
                            sameIpExist.WarningMessage = error;
                        }
                        else
                        {
                            Project.Receivers.Add(ri);
                            // Wakes the scan loop, which restarts its quiet-period wait with the
                            // time it has left.
                            mreDetectReceivers.Set();
                        }
                       
                        mutexAnswers.WaitOne();
                        if (commandToProcess.Timeout)
                        {
                            SentPackets.Remove(answer.PacketNumber);
                        }
                        else if (commandToProcess.Answers++ == 0)
                        {
                            if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.VerboseDebugPackets) > 0)
                            {
                                Logger.WriteLog(LogLevelEnum.Info, String.Format("Before SIGNAL in broadcast answer - cde Answer state: Current: {0}!", cdeWaitAnswer.CurrentCount));
                            }
                            // Only the first broadcast answer signals, releasing the broadcast's
                            // WaitForAnswers. The entry stays in SentPackets, so later answers
                            // still match and just add receivers.
                            cdeWaitAnswer.Signal();                            
                        }
                        mutexAnswers.ReleaseMutex();
                    }
                }
            }
            else
            {
                if (command == CommandEnum.Broadcast)
                {
                    mutexAnswers.WaitOne();
                    SentPackets.Clear();
                    mutexAnswers.ReleaseMutex();
                    if (stateForScanning != StateForScanningEnum.StopScanningProcess)
                    {
                        StateForScanning = StateForScanningEnum.RestartScanning;
                    }
                    Logger.WriteLog(LogLevelEnum.Warning, String.Format("A non broadcast answer received, but app is expecting broadcast answers!"));
                    return false;
                }
                // The command and subcommand are copied, so readers of receivedAnswers can tell
                // what each answer belongs to.
                answer.CommandID = commandToProcess.CommandId;
                answer.SubCommand = commandToProcess.SubCommand;
                // Only Wait and DoNotWait answers are queued. The ignore modes discard theirs.
                if (commandToProcess.AnswerMode == AnswerWaitModeEnum.Wait || commandToProcess.AnswerMode == AnswerWaitModeEnum.DoNotWait)
                {
                    receivedAnswers.Add(answer);
                }
                mutexAnswers.WaitOne();
                // The entry is removed here because its last expected answer has arrived.
                SentPackets.Remove(answer.PacketNumber);
                // verify that the awaited command is part of the answer
                if (cdeWaitAnswer.CurrentCount > 0)
                {
                    if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.VerboseDebugPackets) > 0)
                    {
                        Logger.WriteLog(LogLevelEnum.Info, String.Format("Before SIGNAL - cde Answer state: Current: {0}!", cdeWaitAnswer.CurrentCount));
                    }
                    // Each answer removes one count. The waiter in WaitForAnswers wakes when the
                    // count reaches zero.
                    cdeWaitAnswer.Signal();
                    // If nobody waits on a DoNotWaitAndIgnoreAnswer command and this answer brings
                    // the count to zero, the base count is restored and the send lock released
                    // here.
                    if (commandToProcess.AnswerMode == AnswerWaitModeEnum.DoNotWaitAndIgnoreAnswer && cdeWaitAnswer.CurrentCount == 0)
                    {
                        if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.VerboseDebugPackets) > 0)
                        {
                            Logger.WriteLog(LogLevelEnum.Info, String.Format("Before RESET with do not wait and ignore answer - cde Answer state: Current: {0}!", cdeWaitAnswer.CurrentCount));
                        }
                        cdeWaitAnswer.Reset();                        
                        ReleaseWaitToSend(-1);
                    }
                }
                else
                {
                    if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.VerboseDebugPackets) > 0)
                    {
                        Logger.WriteLog(LogLevelEnum.Info, String.Format("Answer received, but cdwAnswer count is 0! Nothing to release"));
                    }
                }
                mutexAnswers.ReleaseMutex();                
            }

            return string.IsNullOrEmpty(error);
        }
        /// <summary>
        /// Process an incoming measurement packet
        /// </summary>
        /// <param name="receiverIndex">Receiver index in received packet</param>
        /// <param name="internalChannel">Internal channel, usually one receiver in measurement system</param>
        /// <param name="data">Received data</param>
        /// <returns>If issues occur during measurement, this returns the issue. 
        /// If anything else fails that issue can't be reported, this call fails</returns>
        private IssueInfo ProcessMeasurementPacket(byte receiverIndex, byte internalChannel, byte[] data)
        {
            const int dataTypeOffset = 29;
            const int traceNumberOffset = 30;
            const int stacksOffset = 34;
            const int sequenceNumberOffset = 14;
            const int wheelPositionOffset = 42;

            const int lengthOfHeader = 38; // containing wheelpos and time stamp till here
            const int lengthOfOverhead = 62;
            const int dataPerFrame = 24;
            const int dataSizePerFrame = 496;

            const int gpsWeekNumberOffset = 46;
            const int gpsWeekTimeInMillisecondsOffset = 50;
            const int gpsTicksWithinCurrentSecondOffset = 54;
            const int gpsTicksPerSecondOffset = 58;

            ChannelData channelData = null;
            // Only existing receivers and channels are processed, and only during a measurement,
            // after a pulse trigger, or while a stop is pending for the channel.
            if (Project.Receivers.Count > (int) receiverIndex &&
                Project.Receivers[(int) receiverIndex].Status.GetChannelStatus(internalChannel) != null) // if 0, project can't be null so no need to verify.
            {
                if (Project.Receivers.Status.MeasureOngoing ||
                    Project.Receivers[(int) receiverIndex].Status.GetChannelStatus(internalChannel).PulseTriggered ||
                    Project.Receivers[(int) receiverIndex].Status.GetChannelStatus(internalChannel)
                        .StopPendingUntilLastTrace > 0)
                {
                    byte dataType = data[dataTypeOffset];
                    switch ((PacketIdInSessionPacket) dataType)
                    {
                        case PacketIdInSessionPacket.SampleData:
                            // The trace number is at 30 and the stacks at 34. The frame word at 14
                            // holds a one-based frame index in its low 15 bits and the last-frame
                            // flag in its top bit.
                            this.ProcessTraceData.traceNumber = ByteOrderManager.ToUint32(data, traceNumberOffset);
                            this.ProcessTraceData.stacks = ByteOrderManager.ToUshort(data, stacksOffset);
                            this.ProcessTraceData.frameNumberFromPacket =
                                ByteOrderManager.ToUshort(data, sequenceNumberOffset);
                            channelData = Project.Receivers[(int) receiverIndex].Status.GetChannelStatus(internalChannel);
                            TraceHandledInfo traceCompleted;
                            
                            // Returns the trace being built for this number, and reports in
                            // traceCompleted any traces it considers finished.
                            var td = channelData.GetTraceDataCurrentlyReceived(
                                    this.ProcessTraceData.traceNumber, channelData.BitMode,
                                    (int) Project.Receivers[(int) receiverIndex].SamplesToUse,
                                    out traceCompleted);
                            if (td != null)
                            {
                                if (channelData.ChannelIndex == 0)
                                {
                                    if(td.TraceNumber > lasttracenumber)
                                    {
                                        lasttracenumber = td.TraceNumber;
                                    }
                                }
                                if (traceCompleted != null)
                                {
                                    this.ProcessCompletedTraces(channelData, traceCompleted.FirstTraceNumber,
                                        traceCompleted.TraceCount);

                                    // Only the first missed-packet occurrence raises an issue.
                                    // Once MissedPacketsReported is non-zero, later differences
                                    // are not reported.
                                    if (channelData.MissedPackets != channelData.MissedPacketsReported)
                                    {
                                        if (channelData.MissedPacketsReported == 0)
                                        {
                                            // inform user of issue iff it is the 1st time an incorrect trace is found (all other should recover from this issue)
                                            
                                            channelData.MissedPacketsReported = channelData.MissedPackets;
                                            RaiseIssueEvent(new IssueInfo(IssueInfo.IssueTypeEnum.MissedFrame, (int)channelData.ChannelIndex));
                                        }
                                    }
                                }

                                if (td.TraceNumber == 0)
                                {
                                    // fix for 1st packet (trace number = 0), won't get correct trace # otherwise.
                                    td.TraceNumber = this.ProcessTraceData.traceNumber;
                                    td.Stacks = this.ProcessTraceData.stacks;
                                }

                                // Frames outside the trace's frame count are dropped. Example:
                                // frame word 0x8003 gives index 2, which is valid for 3 frames.
                                int frameIndex = (this.ProcessTraceData.frameNumberFromPacket & 0x7FFF) - 1;
                                if (frameIndex < 0 || frameIndex >= this.Project.Receivers.Status.FramesPerTrace)
                                {
                                    break;
                                }

                                // The flagged last frame carries BlockLengthForLastBlock bytes,
                                // and every other frame carries 496.
                                if ((this.ProcessTraceData.frameNumberFromPacket & 0x8000) != 0)
                                {
                                    this.ProcessTraceData.dataLength =
                                        this.Project.Receivers.Status.BlockLengthForLastBlock;
                                }
                                else
                                {
                                    this.ProcessTraceData.dataLength = dataSizePerFrame;
                                }

                                this.ProcessTraceData.frameNumberFromPacket =
                                    (ushort)((this.ProcessTraceData.frameNumberFromPacket & 0x7FFF) - 1);
                                // One bit per frame in a byte, so only frame indexes 0 to 7 set a
                                // bit.
                                td.ReceivedFrames |=
                                    (byte)(1 << this.ProcessTraceData.frameNumberFromPacket); // add received bit

                                // Frame 0 holds 24 fewer sample bytes because its data begins at
                                // 62 instead of 38.
                                if (this.ProcessTraceData.frameNumberFromPacket == 0)
                                {
                                    this.ProcessTraceData.dataLength -= dataPerFrame;

                                    // Position and GPS time are taken only from the first frame of
                                    // the master's channel 0.
                                    if (Project.Receivers.MasterReceiverIndex == receiverIndex &&
                                        internalChannel == 0)
                                    {
                                        td.WheelPosition = ByteOrderManager.ToUint32(data, wheelPositionOffset);
                                        this.Project.ProjectStatus.CurrentTracePosition = this.ProcessTraceData.traceNumber;
                                        td.GpsWeekNumber = ByteOrderManager.ToUint32(data, gpsWeekNumberOffset);
                                        td.GpsWeekTimeInMilliseconds =
                                            ByteOrderManager.ToUint32(data, gpsWeekTimeInMillisecondsOffset);
                                        td.GpsTicksWithinCurrentSecond =
                                            ByteOrderManager.ToUint32(data, gpsTicksWithinCurrentSecondOffset);
                                        td.GpsTicksPerSecond = ByteOrderManager.ToUint32(data, gpsTicksPerSecondOffset);
                                        // The top bit of the ticks-per-second word is masked off.
                                        td.GpsTicksPerSecond &= 0x7FFFFFFF;
                                    }
                                }

                                if (this.ProcessTraceData.frameNumberFromPacket == 0)
                                {
                                    this.ProcessTraceData.startIndexForTraceData = lengthOfOverhead;
                                    this.ProcessTraceData.destIndex = 0;
                                }
                                else
                                {
                                    this.ProcessTraceData.startIndexForTraceData = lengthOfHeader;
                                    // The destination sample index is frame × 496 minus the 24
                                    // bytes missing from frame 0, converted to samples. Example at
                                    // 16 bits: frame 1 starts at (496 − 24) / 2 = 236 and frame 2
                                    // at (992 − 24) / 2 = 484.
                                    this.ProcessTraceData.destIndex =
                                        ((this.ProcessTraceData.frameNumberFromPacket * dataSizePerFrame -
                                          dataPerFrame)) / this.ProcessTraceData.bytePerSample;
                                }

                                // The length and destination range checks drop malformed frames
                                // instead of writing past either array.
                                if (this.ProcessTraceData.dataLength < 0 ||
                                    this.ProcessTraceData.startIndexForTraceData + this.ProcessTraceData.dataLength > data.Length)
                                {
                                    break;
                                }

                                int sampleCount = this.ProcessTraceData.dataLength / this.ProcessTraceData.bytePerSample;
                                int destinationLength = Project.BitMode == 16 ? td.Samples16.Length : td.Samples32.Length;
                                if (this.ProcessTraceData.destIndex < 0 ||
                                    this.ProcessTraceData.destIndex + sampleCount > destinationLength)
                                {
                                    break;
                                }

                                // 16-bit projects fill Samples16, and every other bit mode fills
                                // Samples32.
                                if (Project.BitMode == 16)
                                {
                                    ByteOrderManager.ToLittleEndianShortArray(data, this.ProcessTraceData.startIndexForTraceData,
                                        this.ProcessTraceData.dataLength, td.Samples16, this.ProcessTraceData.destIndex);
                                }
                                else
                                {
                                    ByteOrderManager.ToLittleEndianIntArray(data, this.ProcessTraceData.startIndexForTraceData,
                                        this.ProcessTraceData.dataLength, td.Samples32, this.ProcessTraceData.destIndex);
                                }

                                // Once all frames have arrived, the trace is converted to signed
                                // values and marked complete, and any traces released by that are
                                // written.
                                if ((td.ReceivedFrames & ReceiverInfoListStatus.ReceivedFrameMask) == ReceiverInfoListStatus.ReceivedFrameMask)
                                {
                                    td.ChannelIndex = channelData.ChannelIndex;
                                    td.ConvertDataToSignedFormat();
                                    traceCompleted = channelData.TraceCompleted(td.TraceNumber);

                                    if(channelData.ChannelIndex == 0)
                                    {
                                        receivedtraces++;
                                    }

                                    if (traceCompleted != null)
                                    {

                                        if (channelData.ChannelIndex == 0)
                                        {
                                            receivedtraces += traceCompleted.TraceCount;
                                        }
                                        this.ProcessCompletedTraces(channelData, traceCompleted.FirstTraceNumber,
                                            traceCompleted.TraceCount);
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            return null;
        }

        private void ProcessCompletedTraces(ChannelData channelData, uint startTraceNumber, int completedTraces)
        {
            if (Project.MeasureOngoing)
            {
                // Fetches traces startTraceNumber through startTraceNumber + count − 1 (for
                // example 10 and 3 give 10 to 12) and writes them only while the project measures.
                List<RaptorData.TraceData> traces = channelData.GetTraces(startTraceNumber,
                    (uint) (startTraceNumber + completedTraces - 1), out _);
                for (int j = 0; j < traces.Count; j++)
                {
                    traces[j].ChannelIndex = channelData.ChannelIndex;

                    var writeResult = Project.WriteData(traces[j], (int) traces[j].ChannelIndex);
                    // MeasureCompleteEvent fires once the project reports that every trace has
                    // been written.
                    if (writeResult == WriteTraceResultEnum.MeasureComplete ||
                        writeResult == WriteTraceResultEnum.TraceBasedOnTime)
                    {
                        //Has to wait for data to be saved, both trace data and settings
                        if (Project.HasAllTracesBeenWritten)
                        {
                            // inform that all traces were received
                            MeasureCompleteEvent?.Invoke(this, null);
                        }
                    }
                }
            }
        }

        private void RaiseIssueEvent(IssueInfo issue)
        {
            if (IssueEvent != null)
            {
                // Without asyncOperation, as with the test constructor, handlers run on the
                // receive thread. Otherwise they are posted to the asyncOperation context.
                if (asyncOperation == null)
                {
                    IssueEvent(this, issue);
                }
                else
                {
                    this.asyncOperation.Post(this.onIssue, issue);
                }
            }
        }
        private void ReleaseWaitToSend(int waitCommand)
        {
            // Always clears the send lock, then wakes one blocked sender if there is one, which
            // then retries the lock.
            var id = Interlocked.Exchange(ref sendAndReceiveCommandLocked, 0);
            lock (sendInitializeLock)
            {
                if (this.waitForSendCounter > 0)
                {
                    if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.VerboseDebugPackets) > 0)
                    {
                        Logger.WriteLog(LogLevelEnum.Info,
                            $"Release wait for send process - send command lock: {id}!");
                    }
                    --this.waitForSendCounter;
                    waitForSend.Set();
                }
            }
        }
        
        private bool ResetTimeCounter(out string error)
        {
            error = null;
            if (Project.Receivers.MasterReceiverIndex >= 0)
            {
                ushort packetNumber;
                var endPoint = Project.Receivers[Project.Receivers.MasterReceiverIndex].IpEndPoint;
                byte[] data = CreatePacketForReceiverCommand((ushort)CommandEnum.ResetTimeCounter, null, out packetNumber);
                // Sent with DoNotWait and followed by an explicit wait. The answer is discarded.
                this.SendPacketToReceiver(data, endPoint, packetNumber, CommandEnum.ResetTimeCounter, 0, AnswerWaitModeEnum.DoNotWait, out error);
                if (this.WaitForAnswers(timeoutForAnswer))
                {
                    this.receivedAnswers.Clear();
                }
                else
                {
                    error = "Timeout when reset time counter for the master receiver!";
                }
            }
            else
            {
                error = "No master receiver exist in the array!";
            }

            return String.IsNullOrEmpty(error);
        }

        private bool ResetToFactoryDefaults(ReceiverInfo ri, out string error)
        {
            error = null;
            // Each setting that differs from its default is sent. Auto stacks goes to every
            // receiver that lacks it, not only ri.
            if (ri.Stacks != 512)
            {
                ri.Stacks = 512;
                SetStacks(ri, ri.Stacks);
            }

            if (!ri.AutoStacks)
            {
                ri.AutoStacks = true;
                SetAutoStacksForReceivers(ri.AutoStacks);
            }

            // Runs use the default for the antenna id, or 32 otherwise, and are always sent.
            if (ReceiverInfo.DefaultRunsPerAntennaID.ContainsKey(ri.AntennaID))
            {
                ri.Runs = ReceiverInfo.DefaultRunsPerAntennaID[ri.AntennaID];
            }
            else
            {
                ri.Runs = 32;
            }
            SetRuns(ri, ri.Runs);

            if (ri.RepeatRate != 312500)
            {
                ri.RepeatRate = 312500;
            }
            
            SaveSettingsInReceiver(ri);
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Reset wheel position to 0
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        private bool ResetWheelPosition(out string error)
        {
            error = null;
            if (Project.Receivers.MasterReceiverIndex >= 0)
            {
                ushort packetNumber;
                var endPoint = Project.Receivers[Project.Receivers.MasterReceiverIndex].IpEndPoint;
                // Position word 0 is sent to the master only.
                byte[] data = CreatePacketForReceiverCommand((ushort)CommandEnum.ResetWheelPosition, new[] { (uint)0 }, out packetNumber);
                this.SendPacketToReceiver(data, endPoint, packetNumber, CommandEnum.ResetWheelPosition, 0, AnswerWaitModeEnum.DoNotWait, out error);
                if (this.WaitForAnswers(timeoutForAnswer))
                {
                    this.receivedAnswers.Clear();
                }
                else
                {
                    error = "Timeout when reset wheel position for the master receiver!";
                }
            }
            else
            {
                error = "No master receiver exist in the array!";
            }

            return string.IsNullOrEmpty(error);
        }
            
        /// <summary>
        /// Save settings in the receiver
        /// </summary>
        /// <param name="ri">Receiverinfo with settings updated</param>
        /// <returns></returns>
        private ResultStatus SaveSettingsInReceiver(ReceiverInfo ri)
        {
            ResultStatus res = new ResultStatus();
            this.CreateAndSendPacketForReceiver(ri, CommandEnum.SaveSettings, out res.Error);
            // The answer is removed so it does not sit ahead of later reads.
            var answer = receivedAnswers.GetHeadAndAdvanceToNext();
            res.Success = string.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;
            return res;
        }
        /// <summary>
        /// Broadcasts and tries to find all ethernet connected receivers
        /// </summary>
        private void ScanAndDetectReceiversProcess()
        {
            string error = null;
            // Discards a stop that was requested before this task started.
            stopScanPending = false;

            UInt64 errorReceiver; // serial number returned when receivers are issuing commands.
            
            bool communicationSuccessfullForAtLeastOneUnit = false;

            // Quiet period in ms: the answer wait ends when no new receiver answers within it.
            int timeoutMs = 250;

            ResultStatus resStatus;

            Logger.WriteLog(LogLevelEnum.Info, $"Scan started with scan mode {ScanModeForReceivers} and timeout {timeoutMs}ms. Receiver time limit:{ScanReceiversTimeLimit}");
            bool timeOut = true;

            // Random pause of 400 to 599 ms, used before each restart.
            int restartScanWaitMs = GetRandomWaitTimeForRestartScan();
            RetryCountForScanning = 0;
            SendStatusEvent(LogLevelEnum.Info, 0, "Starting scan process...");
            StopScanMode = StopScanModeEnum.StopWhenDetectionComplete;
            // After 50 restarts, scans outside elapsed-time mode park in WaitForUserAction until
            // woken.
            int retryFailCount = 50;
            
            // A receiver list left from before means units may still be measuring, so they are
            // stopped, given a pause, and the list is cleared before discovery.
            if (Project.Receivers.Count > 0)
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Scan process started. Receivers already detected #:{Project.Receivers.Count}.");
                if (Project.Receivers.Status.MeasureOngoing)
                {
                    if ((errorReceiver = SendStopCommandToReceivers(out error)) != 0)
                    {
                        Logger.WriteLog(LogLevelEnum.Error, $"Could not stop receivers. Faulted serial:{errorReceiver}. Error:{error}");
                    }
                }
                Logger.WriteLog(LogLevelEnum.Info, $"Stop command to all receivers sent. Will start waiting until restarting.");
                Thread.Sleep(restartScanWaitMs);
                Project.Receivers.Clear();
            }

            if (ScanModeForReceivers == ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
            {
                // Elapsed-time mode uses the limit as the answer wait and as the scanTimer
                // interval. The timer handler requests a deferred stop.
                if (ScanReceiversTimeLimit > 0)
                {
                    timeoutMs = ScanReceiversTimeLimit;
                    if (scanTimer == null)
                    {
                        scanTimer = new System.Timers.Timer(ScanReceiversTimeLimit);
                        scanTimer.Elapsed += ScanTimeElapsed;
                    }
                    else
                    {
                        scanTimer.Stop();
                        scanTimer.Interval = ScanReceiversTimeLimit;
                        scanTimer.Start();
                    }
                }                
            }

            StateForScanning = StateForScanningEnum.ScanningReceivers;            

            // Each pass broadcasts, collects answers, then either runs the initialization steps or
            // schedules a restart. The loop ends when the state reaches None.
            while (stateForScanning != StateForScanningEnum.None)
            {
                if (stateForScanning == StateForScanningEnum.RestartScanning)
                {
                    if (--retryFailCount == 0)
                    {
                        if (ScanModeForReceivers != ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
                        {
                            // blocks scan
                            StateForScanning = StateForScanningEnum.WaitForUserAction;
                            
                            timeoutMs = 250;

                            // if the scan process is stopped, don't wait for response ( let user stop the process)
                            mreDetectReceivers.WaitOne();
                            mreDetectReceivers.Reset();
                        }
                        
                        retryFailCount = 50;
                    }
                    // Answers from the failed attempt are discarded.
                    receivedAnswers.Clear();
                }

                if (this.stateForScanning == StateForScanningEnum.RestartScanning)
                {
                    timeoutMs = 250;

                    SendStatusEvent(LogLevelEnum.Info, 0, $"Receiver detection retry. Retry count:{RetryCountForScanning}");
                    Logger.WriteLog(LogLevelEnum.Info, $"Scan restart. retry timeout:{restartScanWaitMs}. State:{stateForScanning}");
                    Thread.Sleep(restartScanWaitMs);
                    // The list is kept when a stop arrived during the pause, so the
                    // fetch-on-abortion path can still use it.
                    if (this.stateForScanning != StateForScanningEnum.StopScanningProcess)
                    {
                        this.Project.Receivers.Clear();
                    }
                }
                StateForScanning = StateForScanningEnum.ScanningReceivers;
                
                // Try to detect if some unit is in the network

                if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.Communication) > 0)
                {
                    Logger.WriteLog(LogLevelEnum.Info, $"Shall send broadcast. State:{stateForScanning}");
                }
                // The broadcast blocks until the first unit answers or 500 ms pass. On failure the
                // error is reported and a restart is scheduled.
                if (StateForScanning == StateForScanningEnum.ScanningReceivers && !SendBroadcastToReceivers(out error))
                {
                    // if broadcast fails, it's a deployment failure - don't expect it to recover
                    timeoutMs -= timeoutForAnswer;
                    SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                    StateForScanning = StateForScanningEnum.RestartScanning;
                    if (stopScanPending)
                    {
                        ShallQuit = true;
                    }
                }
                else
                {
                    while (!ShallQuit && stateForScanning == StateForScanningEnum.ScanningReceivers)
                    {

                        // Wait for answers
                        if (ReceiverCountFoundLimit == 0 || (Receivers.Count < ReceiverCountFoundLimit))
                        {
                            var stopWatch = Stopwatch.StartNew();
                            // Each new receiver sets the event, so the wait resumes with what is
                            // left of timeoutMs. Example: with 250 ms, an answer after 100 ms
                            // leaves 150, and then 150 ms of silence counts as a timeout.
                            timeOut = !mreDetectReceivers.WaitOne(timeoutMs);
                            mreDetectReceivers.Reset();
                            stopWatch.Stop();

                            if (stopScanPending)
                            {
                                // With a stop pending, the remaining wait is recomputed from 500
                                // ms.
                                timeoutMs = 500;
                            }
                            timeoutMs -= (int) stopWatch.ElapsedMilliseconds;

                            if (timeoutMs <= 0)
                            {
                                // A remainder that is zero or negative is reset to 250 ms for the
                                // next wait.
                                timeoutMs = 250;
                            }
                        }

                        // Reaching the configured count goes straight to fetching. The inner loop
                        // then ends because the state is no longer ScanningReceivers.
                        if(ReceiverCountFoundLimit > 0 && Receivers.Count == ReceiverCountFoundLimit)
                        {
                            StateForScanning = StateForScanningEnum.FetchInformationFromDetectedReceivers;
                        }
                        if (!this.ShallQuit)
                        {
                            if (timeOut || (this.stateForScanning == StateForScanningEnum.StopScanningProcess))
                            {
                                if (this.stateForScanning != StateForScanningEnum.StopScanningProcess)
                                {
                                    if (this.StateForScanning != StateForScanningEnum.FetchInformationFromDetectedReceivers)
                                    {
                                        Logger.WriteLog(LogLevelEnum.Info,
                                            $"Scan timeout! Receivers detected:{Project.Receivers.Count}. Scan mode:{this.ScanModeForReceivers}");

                                        // if none detected, restart scanning
                                        if (Project.Receivers.Count < 2 &&
                                            this.ScanModeForReceivers != ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
                                        {
                                            // Fewer than two receivers restarts the scan, except
                                            // in elapsed-time mode, which proceeds with what it
                                            // found.
                                            this.StateForScanning = StateForScanningEnum.RestartScanning;
                                        }
                                        else
                                        {
                                            this.StateForScanning =
                                                StateForScanningEnum.FetchInformationFromDetectedReceivers;
                                        }
                                    }
                                }

                                // Discards the pending broadcast entry, so late answers no longer
                                // match it.
                                this.SentPackets.Clear();
                                this.CheckAndReleaseWaitingForAnswer();
                                break;// Out of while - start fetching data from detected receivers
                            }
                        }
                    }
                }

                string arrayOrderError = null;

                // Fetching runs after a normal end of scanning, or after a stop when receivers
                // were found and the mode fetches on abortion or after elapsed time.
                if (this.stateForScanning == StateForScanningEnum.FetchInformationFromDetectedReceivers ||
                    (stateForScanning == StateForScanningEnum.StopScanningProcess && Project.Receivers.Count > 0 &&
                     (ScanModeForReceivers == ScanModeForReceiversEnum.FetchSettingsUponAbortion || ScanModeForReceivers == ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)))
                {

                    Logger.WriteLog(LogLevelEnum.Info, $"Scan complete! Shall fetch data from receivers. Count:{Project.Receivers.Count}.");
                    // Steps run in this array's order, not in the enum's declaration order. Each
                    // step runs only while no error is set and ShallQuit is false.
                    ReceiverInitializationStepsEnum[] initSteps = new ReceiverInitializationStepsEnum[]
                    {
                        ReceiverInitializationStepsEnum.PrepareForAutoDetection,
                        ReceiverInitializationStepsEnum.EraseInit,
                        ReceiverInitializationStepsEnum.ReadParameters,
                        ReceiverInitializationStepsEnum.GetReceiverStatus,
                        ReceiverInitializationStepsEnum.DetectRightMostReceiver,
                        ReceiverInitializationStepsEnum.DetectLeftMostReceiver,
                        ReceiverInitializationStepsEnum.DetectOrderOfCenterReceivers,
                        ReceiverInitializationStepsEnum.PostOrderProcessing,
                        ReceiverInitializationStepsEnum.SetMasterReceiver,                        
                        ReceiverInitializationStepsEnum.EnableShootingForReceivers,
                        ReceiverInitializationStepsEnum.SetTimeWindow,
                        ReceiverInitializationStepsEnum.EndAutoDetection,
                        // verifies correctness of settings
                        ReceiverInitializationStepsEnum.PostVerify
                    };
                    ReceiverInfo rightMostReceiver = null;
                    Answer answer;
                    ReceiverInfo leftMostReceiver = null;
                    // Reset for each attempt and set by the wheel-info step for any receiver that
                    // answers it.
                    communicationSuccessfullForAtLeastOneUnit = false;
                    var startUpTime = new Dictionary<ReceiverInitializationStepsEnum, Int64>();

                    ushort sync_in_state, rtn_signal;
                    foreach (ReceiverInitializationStepsEnum step in initSteps)
                    {
                        if (!ShallQuit && string.IsNullOrEmpty(error))
                        {
                            switch (step)
                            {
                                case ReceiverInitializationStepsEnum.PrepareForAutoDetection:
                                    {
                                        // Elapsed-time mode skips the order-detection preparation
                                        // and the erase step.
                                        if (ScanModeForReceivers !=
                                            ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
                                        {
                                            resStatus = PrepareReceiversForOrderDetection();
                                            if (resStatus.Success != SuccessEnum.Success)
                                            {
                                                error = resStatus.Error;
                                                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, resStatus.Error);
                                            }
                                        }

                                        break;
                                    }
                                case ReceiverInitializationStepsEnum.EraseInit:
                                    {
                                        if (ScanModeForReceivers !=
                                            ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
                                        {
                                            if ((errorReceiver = EraseAndInitReceivers(out error)) != 0)
                                            {
                                                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                            }
                                        }

                                        break;
                                    }
                                case ReceiverInitializationStepsEnum.ReadParameters:
                                    {
                                        // Receivers with a recorded send failure are skipped. For
                                        // the others the fixed sequence 0 to 5 runs until the
                                        // first error, and that shared error also stops the
                                        // remaining receivers.
                                        foreach (var receiver in Project.Receivers)
                                        {
                                            if (receiver.CommunicationFailureCommand == 0)
                                            {
                                                int retryCounter = 0;
                                                while (retryCounter != -1 && string.IsNullOrEmpty(error))
                                                {
                                                    switch (retryCounter)
                                                    {
                                                        case 0:
                                                            {
                                                                // A keep-alive goes out before any reads from the
                                                                // unit.
                                                                if (
                                                                    !CreateAndSendPacketForReceiver(receiver,
                                                                        CommandEnum.PC_WORK, out error, 0, true))
                                                                {
                                                                    SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                                                }
                                                                break;
                                                            }
                                                        // read parameters
                                                        case 1:
                                                            {
                                                                if (!GetReceiverHardwareAndFirmwareInfo(receiver, out error))
                                                                {
                                                                    SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                                                }
                                                                break;
                                                            }
                                                        // Set as slave
                                                        case 2:
                                                            {
                                                                if (!ConnectToCrossOver)
                                                                {
                                                                    // In single-receiver mode the unit is sent type 1.
                                                                    // Otherwise a type that is neither 100 nor 101 is
                                                                    // reported and replaced by 100.
                                                                    if (ReceiverCountFoundLimit == 1)
                                                                    {
                                                                        SetReceiverType(receiver, 1, out error);
                                                                    }
                                                                    else if (receiver.ProductionLine != 100 &&
                                                                        receiver.ProductionLine != 101)
                                                                    {
                                                                        SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber,
                                                                            string.Format(
                                                                                "Receiver {0} is not an array receiver. It is set as a slave!",
                                                                                receiver.SerialNumber));
                                                                        SetReceiverType(receiver, 100, out error);
                                                                    }
                                                                }
                                                                break;
                                                            }
                                                        // read configurations
                                                        case 3:
                                                            {
                                                                if (!(GetReceiverConfiguration(receiver, out error)))
                                                                {
                                                                    SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);

                                                                }
                                                                break;
                                                            }
                                                        // get wheel id
                                                        case 4:
                                                            {
                                                                // With ConnectToCrossOver the wheel query is skipped
                                                                // and the unit counts as reachable.
                                                                if (!ConnectToCrossOver && !GetWheelInfo(receiver, out error))
                                                                {
                                                                    SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                                                    // not possible to proceed with wheel settings
                                                                }
                                                                else
                                                                {
                                                                    communicationSuccessfullForAtLeastOneUnit = true;
                                                                }
                                                                break;
                                                            }
                                                        case 5:
                                                            {
                                                                if (!GetShootingChannel(receiver, out error))
                                                                {
                                                                    SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                                                }
                                                                break;
                                                            }
                                                        default:
                                                            {
                                                                // Ends the sequence for this receiver.
                                                                retryCounter = -1;
                                                                break;
                                                            }
                                                    }

                                                    if (retryCounter != -1)
                                                    {
                                                        retryCounter++;
                                                    }
                                                }
                                            }
                                        }

                                        break;
                                    }
                                case ReceiverInitializationStepsEnum.GetReceiverStatus:
                                    {
                                        // Receivers that reported FPGA version 0 are not checked.
                                        // For the others, no answer or a clear lock bit marks
                                        // Hardware_missing, and a set lock bit clears it.
                                        foreach (ReceiverInfo receiver in Project.Receivers)
                                        {
                                            if (receiver.FPGAversion != 0)
                                            {
                                                var status = GetClockFpgaStatus(receiver);

                                                if (status.ReturnValue == null)
                                                {
                                                    receiver.ClockFpgaStateOk = AntennaErrors.Hardware_missing;
                                                }
                                                else
                                                {
                                                    receiver.ClockFpgaStateOk =
                                                        ((bool) status.ReturnValue == false)
                                                            ? AntennaErrors.Hardware_missing
                                                            : null;
                                                }
                                            }
                                        }

                                        break;
                                    }
                                case ReceiverInitializationStepsEnum.DetectRightMostReceiver:
                                    {
                                        // Needs at least two receivers and a mode that uses the
                                        // sync wiring. Each receiver raises its sync out, and the
                                        // one whose answer word is 1 is the right-most end.
                                        if (ScanModeForReceivers !=
                                            ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync
                                            && Project.Receivers.Count >= 2)
                                        {
                                            foreach (ReceiverInfo receiver in Project.Receivers)
                                            {
                                                if (!SetSyncOutHigh(receiver, out answer, out error))
                                                {
                                                    SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                                }
                                                else if (answer.AnswerParameters[0] == 0x1)
                                                {
                                                    // A second candidate records an order error and
                                                    // stops the loop, and the first candidate is kept.
                                                    if (rightMostReceiver != null)
                                                    {
                                                        arrayOrderError +=
                                                            string.Format(
                                                                "Receiver {0} is detected as the right-most receiver. A previous right-most receiver has already been detected for receiver {1}!\n",
                                                                receiver.Name, rightMostReceiver.Name);
                                                        SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                                        break;
                                                    }

                                                    //sets a non-existant position to know no one else has been designated as rightmost.
                                                    receiver.PositionWithinArray = 0xFF;
                                                    receiver.ReceiverRole = ReceiverInfo.ReceiverRoleEnum.RightmostAndSyncOut;

                                                    //Sends synchronization trigger on this pin.
                                                    if (!CreateAndSendPacketForReceiver(receiver,
                                                        CommandEnum.DO_TEST, out error, 360, true))
                                                    {
                                                        SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                                    }

                                                    receiver.ConnectionToRight = receiver; // point to self - indicates rightmost
                                                    rightMostReceiver = receiver;
                                                }

                                                // for all antenna..  
                                                if (!CreateAndSendPacketForReceiver(receiver, CommandEnum.DO_TEST,
                                                    out error, 342, true))
                                                {
                                                    SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                                    // A failed 342 stops the loop over receivers.
                                                    break;
                                                }
                                            }

                                            if (rightMostReceiver == null)
                                            {
                                                arrayOrderError += "No right-most antenna found!\n";
                                                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                            }
                                            else
                                            {
                                                // The right-most unit gets the highest index, count
                                                // − 1. Example: 4 receivers give index 3.
                                                if (
                                                    string.IsNullOrEmpty(error) &&
                                                    !CreateAndSendPacketForReceiver(rightMostReceiver,
                                                        CommandEnum.SetReceiverIndexInArray, out error, 0, true,
                                                        new uint[] { (uint) (Project.Receivers.Count - 1) }))
                                                {
                                                    SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                                }
                                            }
                                        }
                                        else if (ReceiverCountFoundLimit == 1)
                                        {
                                            // A single receiver gets index count − 1, which is 0
                                            // for one unit.
                                            if (
                                                !CreateAndSendPacketForReceiver(Project.Receivers[0],
                                                    CommandEnum.SetReceiverIndexInArray, out error, 0, true,
                                                    new uint[] { (uint) (Project.Receivers.Count - 1) }))
                                            {
                                                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                            }

                                        }

                                        break;
                                    }
                                case ReceiverInitializationStepsEnum.DetectLeftMostReceiver:
                                    {
                                        if (ScanModeForReceivers !=
                                            ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync
                                            && Project.Receivers.Count >= 2 && rightMostReceiver != null)
                                        {
                                            // Send signal out from last antenna
                                            if (!SetSyncOutHigh(rightMostReceiver, out answer, out error))
                                            {
                                                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                            }

                                            //Try to find the one receiver connected from its sync-out to the right-most receivers Reset_In signal
                                            foreach (ReceiverInfo receiver in Project.Receivers)
                                            {
                                                // Every other receiver reads its sync-in while only
                                                // the right-most drives its output.
                                                if (!ReferenceEquals(receiver, rightMostReceiver))
                                                {
                                                    if (!GetSyncInState(receiver, out sync_in_state, out rtn_signal,
                                                        out error))
                                                    {
                                                        SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                                    }
                                                    else
                                                    {
                                                        //State 1 implies connected to right-most.
                                                        if (sync_in_state == 0x1)
                                                        {
                                                            // A second candidate records an order error and ends
                                                            // the search.
                                                            if (leftMostReceiver != null)
                                                            {
                                                                arrayOrderError +=
                                                                    string.Format(
                                                                        "The receiver {0} is detected as the left-most receiver. The left-most receiver has already been detected for receiver {1}!\n",
                                                                        receiver.Name, leftMostReceiver.Name);
                                                                SendStatusEvent(LogLevelEnum.Error,
                                                                    ErrorCodeStartNumber, error);
                                                                break;
                                                            }

                                                            //Sets itself as leftmost for now
                                                            leftMostReceiver = receiver;

                                                            // The left-most unit gets position 1 here and array
                                                            // index 0 below.
                                                            receiver.PositionWithinArray = 0x01;
                                                            receiver.ReceiverRole = ReceiverInfo.ReceiverRoleEnum.Leftmost;

                                                            //Sets reference to right-most
                                                            receiver.ConnectionToLeft = rightMostReceiver;

                                                            //Sends synchronization trigger on this unit's pin.
                                                            if (!CreateAndSendPacketForReceiver(receiver,
                                                                CommandEnum.DO_TEST, out error, 362, true))
                                                            {
                                                                SendStatusEvent(LogLevelEnum.Error,
                                                                    ErrorCodeStartNumber, error);
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            if (leftMostReceiver == null)
                                            {
                                                arrayOrderError += "No left-most antenna found!\n";
                                                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                            }
                                            else
                                            {
                                                if (string.IsNullOrEmpty(error) &&
                                                    !CreateAndSendPacketForReceiver(leftMostReceiver,
                                                        CommandEnum.SetReceiverIndexInArray, out error, 0, true,
                                                        new uint[] { 0 }))
                                                {
                                                    SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                                }
                                            }

                                            // stop last sync signal
                                            string stopSyncError;
                                            // Subcommand 342 goes to the right-most unit even when
                                            // errors occurred, and its failure is appended to
                                            // error.
                                            if (
                                                !CreateAndSendPacketForReceiver(rightMostReceiver, CommandEnum.DO_TEST,
                                                    out stopSyncError, 342, true))
                                            {
                                                error = error + "\n" + stopSyncError;
                                                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                            }

                                        }

                                        break;
                                    }
                                // if more than two receivers - detect the centre positions
                                case ReceiverInitializationStepsEnum.DetectOrderOfCenterReceivers:
                                    {
                                        if (ScanModeForReceivers !=
                                            ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync
                                            && Project.Receivers.Count >= 2)
                                        {
                                            // The first pass walks the sync chain. The current
                                            // unit, cross, raises sync out, the unit whose sync-in
                                            // reads 1 is linked as its right neighbour, and the
                                            // walk moves there.
                                            List<ReceiverInfo> handledReceivers =
                                                new List<ReceiverInfo>(Project.Receivers.Count);

                                            if (rightMostReceiver != null)
                                            {
                                                handledReceivers.Add(rightMostReceiver);
                                            }

                                            ReceiverInfo cross;
                                            if (Project.Receivers.Count > handledReceivers.Count)
                                            {
                                                // start point, should be the leftMostReceiver, but can be another since its connections might be faulty.
                                                cross = leftMostReceiver ?? Project.Receivers[0];

                                                //Used to set index within array
                                                uint id = 1;
                                                // Loops until every receiver is handled. Each pass
                                                // handles the current unit either by linking it or
                                                // by giving up on it.
                                                while (handledReceivers.Count < Project.Receivers.Count)
                                                {
                                                    // When the walk has reached the right-most end or a
                                                    // dead end, it restarts at any unhandled unit other
                                                    // than the right-most.
                                                    if (cross == rightMostReceiver || cross == null)
                                                    {
                                                        cross = Project.Receivers.FirstOrDefault(o => o != rightMostReceiver && !handledReceivers.Contains(o));
                                                    }

                                                    // Send signal out from current cross
                                                    if (!SetSyncOutHigh(cross, out answer, out error))
                                                    {
                                                        SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                                    }

                                                    sync_in_state = 0;
                                                    bool foundMatch = false;
                                                    //Try to find connection from cross
                                                    foreach (ReceiverInfo receiver in Project.Receivers)
                                                    {
                                                        if (!ReferenceEquals(receiver, cross))
                                                        {
                                                            if (!GetSyncInState(receiver, out sync_in_state, out rtn_signal,
                                                                out error))
                                                            {
                                                                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber,
                                                                    error);
                                                            }
                                                            else
                                                            {
                                                                //reset input detected is 1 for slave
                                                                if (sync_in_state == 0x1)
                                                                {
                                                                    //Add the discovered link between N1 (cross) and N2 (receiver).
                                                                    receiver.ConnectionToLeft = cross;
                                                                    cross.ConnectionToRight = receiver;

                                                                    //Stop sending synchronization trigger on its original pin.
                                                                    if (!CreateAndSendPacketForReceiver(cross, CommandEnum.DO_TEST,
                                                                        out error, 342, true))
                                                                    {
                                                                        SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber,
                                                                            error);
                                                                    }

                                                                    // Interior units get the role In_Out, subcommand
                                                                    // 364, and the current id as their array index.
                                                                    if (!ReferenceEquals(receiver, rightMostReceiver))
                                                                    {
                                                                        // not set for right_most receiver - already has been set at this point
                                                                        receiver.ReceiverRole = ReceiverInfo.ReceiverRoleEnum.In_Out;

                                                                        if (string.IsNullOrEmpty(error) &&
                                                                            !CreateAndSendPacketForReceiver(receiver,
                                                                            CommandEnum.DO_TEST, out error, 364, true))
                                                                        {
                                                                            SendStatusEvent(LogLevelEnum.Error,
                                                                                ErrorCodeStartNumber, error);
                                                                        }

                                                                        // Send index in array for all, but right most receiver
                                                                        if (string.IsNullOrEmpty(error) &&
                                                                            !CreateAndSendPacketForReceiver(receiver,
                                                                            CommandEnum.SetReceiverIndexInArray,
                                                                            out error, 0, true, new uint[] { id }))
                                                                        {
                                                                            SendStatusEvent(LogLevelEnum.Error,
                                                                                ErrorCodeStartNumber, error);
                                                                        }
                                                                    }

                                                                    handledReceivers.Add(cross);
                                                                    cross = receiver;
                                                                    if (!ReferenceEquals(receiver, rightMostReceiver))
                                                                    {
                                                                        // The position is one above the index just sent.
                                                                        // Example: the first interior unit gets index 1 and
                                                                        // position 2, the next index 2 and position 3.
                                                                        receiver.PositionWithinArray = (byte) (++id);
                                                                    }

                                                                    foundMatch = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // When no neighbour is found, the unit is marked
                                                    // handled and the walk restarts elsewhere.
                                                    if (!foundMatch)
                                                    {
                                                        handledReceivers.Add(cross);
                                                        cross = null;
                                                    }
                                                }
                                            }

                                            // The second pass builds the final order, starting
                                            // from the right-most unit and following
                                            // ConnectionToLeft links.
                                            handledReceivers.Clear();
                                            if (rightMostReceiver != null)
                                            {
                                                handledReceivers.Add(rightMostReceiver);
                                            }

                                            cross = rightMostReceiver;
                                            //Find the logical array order of all units
                                            while (handledReceivers.Count < Project.Receivers.Count)
                                            {
                                                // At a gap it picks an unhandled unit with no links
                                                // at all, or failing that, one with no right
                                                // neighbour, and continues from there.
                                                if (cross == null)
                                                {
                                                    cross = Project.Receivers.Where(o =>
                                                        o.ConnectionToRight == null && o.ConnectionToLeft == null &&
                                                        !handledReceivers.Contains(o)).FirstOrDefault();

                                                    // if a unit is connected to the right of another unit, but is not connected to any unit to the left
                                                    // pick that one instead. Would be due to wrongly connected syncs. 
                                                    if (cross == null)
                                                    {
                                                        cross =
                                                            Project.Receivers.Where(o =>
                                                                    o.ConnectionToRight == null &&
                                                                    !handledReceivers.Contains(o))
                                                                .FirstOrDefault();
                                                    }
                                                    if (cross == null)
                                                    {
                                                        continue;
                                                    }
                                                    handledReceivers.Add(cross);
                                                }
                                                else if (cross.ConnectionToLeft != null &&
                                                         !handledReceivers.Contains(cross.ConnectionToLeft))
                                                {
                                                    // Steps left. The left-most unit's ConnectionToLeft
                                                    // points back at the already handled right-most
                                                    // unit, which ends the chain.
                                                    cross = cross.ConnectionToLeft;
                                                    handledReceivers.Add(cross);
                                                }
                                                else
                                                {
                                                    //Reached the leftmost receiver
                                                    cross = null;
                                                }
                                            }

                                            //Order from right to left
                                            handledReceivers.Reverse();
                                            // After the reverse the list ends with the right-most
                                            // receiver. It replaces Project.Receivers, so every
                                            // receiver index changes here, before the master index
                                            // is set.
                                            this.Project.Receivers.Clear();
                                            this.Project.Receivers.AddRange(handledReceivers);
                                        }
                                        break;
                                    }
                                case ReceiverInitializationStepsEnum.PostOrderProcessing:
                                    {
                                        // Bit mode goes to every receiver now that the order is
                                        // final.
                                        resStatus = this.SetBitModeForReceivers(this.Project.BitMode);
                                        if (resStatus.Success != SuccessEnum.Success)
                                        {
                                            error = resStatus.Error;
                                            SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, error);
                                        }
                                        break;
                                    }
                                case ReceiverInitializationStepsEnum.SetMasterReceiver:
                                    {
                                        IEnumerable<ReceiverInfo> masters =
                                            Project.Receivers.Where(o => o.ProductionLine == 101);
                                        // Exactly one unit with ProductionLine 101 becomes master,
                                        // several give -2, and none leaves the index unchanged.
                                        if (masters.Count() == 1)
                                        {
                                            Project.Receivers.MasterReceiverIndex = Project.Receivers.IndexOf((ReceiverInfo)masters.First());
                                            if (Project.PositioningSystem == PositioningSystemEnum.External && Project.GpsConnectionMethod != GpsConnectionMethodEnum.Internal)
                                            {
                                                // With an external positioning system not wired to
                                                // the internal GPS, the master's UART is configured
                                                // with baud word 0.
                                                this.SetExternalGpsCommunicationSettings(0, out error);
                                            }
                                        }
                                        else if (masters.Count() > 1)
                                        {
                                            Project.Receivers.MasterReceiverIndex = -2;
                                        }
                                        // With a master and at least two receivers, slaves with
                                        // ProductionLine 100 get the end-detection command now,
                                        // and every unit gets it again in EndAutoDetection.
                                        if (masters.Count() != 0 && Project.Receivers.Count >= 2)
                                        {
                                            resStatus = EndOrderDetectionForReceivers(true);
                                            if (resStatus.Success != SuccessEnum.Success)
                                            {
                                                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, resStatus.Error);
                                                error += resStatus.Error;
                                            }
                                        }
                                        break;
                                    }
                                case ReceiverInitializationStepsEnum.EnableShootingForReceivers:
                                    {
                                        // for multiple raptor array, this command is sent again...for slaves only
                                        if (Project.Receivers.Count > 1)
                                        {
                                            // With several receivers, subcommand 390 with 1 goes
                                            // to all of them. A single receiver gets shooting
                                            // channel 0.
                                            resStatus = SetShootingModeForReceivers(true);
                                            if (resStatus.Success != SuccessEnum.Success)
                                            {
                                                error = resStatus.Error;
                                                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, resStatus.Error);
                                            }
                                        }
                                        else
                                        {
                                            resStatus = SetShootingChannelForSingleReceiver(Receivers[0], 0);
                                            if (resStatus.Success != SuccessEnum.Success)
                                            {
                                                error = resStatus.Error;
                                                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, resStatus.Error);
                                            }
                                        }
                                        break;
                                    }
                                case ReceiverInitializationStepsEnum.SetTimeWindow:
                                    {
                                        if (ReceiverCountFoundLimit != 1)
                                        {
                                            // Integer 512 / (count + 1), minus 8, minus cable
                                            // length / 1.25, then truncated. Example: 3 receivers
                                            // with cable length 10 give 128 − 8 − 8 = 112.
                                            uint REP_RT = (uint)((512 / (Project.Receivers.Count + 1)) - (8) - ((double)Project.Receivers.SyncCableLength / 1.25));
                                            resStatus = this.SetTimeWindowForReceivers(510, REP_RT);
                                            if (resStatus.Success != SuccessEnum.Success)
                                            {
                                                error = resStatus.Error;
                                                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, resStatus.Error);
                                            }
                                        }
                                        break;
                                    }
                                case ReceiverInitializationStepsEnum.EndAutoDetection:
                                    {
                                        if (Project.Receivers.Count >= 2)
                                        {
                                            resStatus = EndOrderDetectionForReceivers(false);
                                            if (resStatus.Success != SuccessEnum.Success)
                                            {
                                                SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, resStatus.Error);
                                                error += resStatus.Error;
                                            }
                                            if (string.IsNullOrEmpty(error))
                                            {
                                                resStatus = SetAutoStacksForReceivers(true);
                                                if (resStatus.Success != SuccessEnum.Success)
                                                {
                                                    error = resStatus.Error;
                                                    SendStatusEvent(LogLevelEnum.Error, ErrorCodeStartNumber, resStatus.Error);
                                                }
                                            }
                                        }

                                        // An error, or (outside crossover mode) a result of one or
                                        // no receivers that does not match
                                        // ReceiverCountFoundLimit, counts a retry. It also
                                        // restarts the scan unless a stop is under way.
                                        if (!string.IsNullOrEmpty(error) || (!this.ConnectToCrossOver && Project.Receivers.Count <= 1 && ReceiverCountFoundLimit != Project.Receivers.Count))
                                        {
                                            this.RetryCountForScanning++;
                                            if (this.stateForScanning != StateForScanningEnum.StopScanningProcess)
                                            {
                                                this.StateForScanning = StateForScanningEnum.RestartScanning;
                                            }
                                        }
                                        break;
                                    }
                                case ReceiverInitializationStepsEnum.PostVerify:
                                    {
                                        if (string.IsNullOrEmpty(error) && ReceiverCountFoundLimit != 1)
                                        {
                                            // verify if all settings are according to requirements.
                                            foreach (var receiver in Project.Receivers)
                                            {
                                                string localError;
                                                // Receivers that fail the requirements without an
                                                // explanatory message are reset to defaults. Those
                                                // with a message are left as they are.
                                                if (!receiver.IsReceiverSettingsAccordingToRequirements(out localError) && string.IsNullOrEmpty(localError))
                                                {
                                                    ResetToFactoryDefaults(receiver, out localError);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                default:
                                    break;
                            }

                            // Elapsed-time mode stops after GetReceiverStatus, with no ordering or
                            // configuration.
                            if (step == ReceiverInitializationStepsEnum.GetReceiverStatus &&
                                ScanModeForReceivers ==
                                ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
                            {
                                break;
                            }
                        }

                        // In elapsed-time mode step errors are discarded, so the remaining checks
                        // do not fail on them.
                        if(ScanModeForReceivers == ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
                        {
                            error = null;
                        }

                        if (!string.IsNullOrEmpty(error))
                        {
                            break;
                        }
                    }

                    if (this.StateForScanning != StateForScanningEnum.StopScanningProcess)
                    {
                        if (!(communicationSuccessfullForAtLeastOneUnit))
                        {
                            for (int j = 0; j < this.Receivers.Count; j++)
                            {
                                this.Receivers[j].CommunicationSuccessfulDuringDetection = false;
                            }
                        }

                        if (!string.IsNullOrEmpty(arrayOrderError))
                        {
                            error += arrayOrderError;
                        }

                        if (string.IsNullOrEmpty(error) &&
                            ScanModeForReceivers != ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync &&
                            ReceiverCountFoundLimit != 1)
                        {
                            // Every receiver needs both links. The right-most links right to
                            // itself and the left-most links left to the right-most, so a complete
                            // chain passes.
                            if (Project.Receivers.Any(o => o.ConnectionToLeft == null || o.ConnectionToRight == null))
                            {
                                error = "Not all receivers are connected to each other!";
                            }
                        }

                        if (!String.IsNullOrEmpty(error))
                        {
                            if (this.StateForScanning == StateForScanningEnum.FetchInformationFromDetectedReceivers)
                            {
                                restartScanWaitMs = ErrorCodeStartNumber;
                            }
                            else
                            {
                                restartScanWaitMs = GetRandomWaitTimeForRestartScan();
                            }
                            StateForScanning = StateForScanningEnum.RestartScanning;
                        }
                        else if (Project.Receivers.Count > 0)
                        {
                            if (ScanModeForReceivers == ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
                            {

                                // Elapsed-time mode ends only when the count limit is reached, and
                                // otherwise scans again.
                                if (ReceiverCountFoundLimit > 0 && Project.Receivers.Count >= ReceiverCountFoundLimit)
                                {
                                    StateForScanning = StateForScanningEnum.None;
                                }
                                else
                                {
                                    restartScanWaitMs = GetRandomWaitTimeForRestartScan();
                                    StateForScanning = StateForScanningEnum.RestartScanning;
                                }
                            }
                            else
                            {
                                StateForScanning = StateForScanningEnum.None;
                            }
                        }
                    }
                }

                if (StateForScanning == StateForScanningEnum.RestartScanning)
                {
                    // Each restart increments the retry count and draws a new random pause.
                    RetryCountForScanning++;
                    restartScanWaitMs = GetRandomWaitTimeForRestartScan();
                }
                else if (StateForScanning == StateForScanningEnum.StopScanningProcess)
                {
                    foreach (var receiver in Receivers)
                    {
                        if (receiver.CommunicationFailureCommand != 0)
                        {
                            receiver.CommunicationSuccessfulDuringDetection = true;
                        }
                    }
                    if (!string.IsNullOrEmpty(error))
                    {
                        SendStatusEvent(LogLevelEnum.Error, 0, error);
                    }
                    // A stop ends the loop after its error is reported.
                    StateForScanning = StateForScanningEnum.None;
                }
            }

            // Only this stop mode discards the detected list at the end.
            if (StopScanMode == StopScanModeEnum.IfScanWasInterruptedClearReceiverList)
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Scanning stopped with stop mode {StopScanMode}. Receivers cleared!");
                Project.Receivers.Clear();
            }
            StopScanMode = StopScanModeEnum.StopWhenDetectionComplete;

            if (!String.IsNullOrEmpty(error))
            {
                SendStatusEvent(LogLevelEnum.Error, 0, error);
            }

            StateForScanning = StateForScanningEnum.None;

            // Clearing the task reference lets StartDetectionOfReceivers start a new scan and ends
            // CloseAsync's wait check.
            detectReceiverTask = null;
        }

        private bool SendBroadcastToReceivers(out string error)
        {
            error = null;
            if (messageSender == null)
            {
                error = "No ethernet module initialized for the raptor system. Obtain an updated application to resolve this.";
                return false;
            }
            byte[] partOfTotalData1;
            int length;
            ushort packetNumber = 0;
            // Writes only the packet number at 12 and command 65535 at 16 into the shared header.
            // The rest keeps its earlier contents.
            int index = 12;

            DataTypeInPacketEnum[] typesToSend = {DataTypeInPacketEnum.PacketNumber, DataTypeInPacketEnum.Command};

            try
            {
                foreach (DataTypeInPacketEnum type in typesToSend)
                {
                    switch (type)
                    {
                        case DataTypeInPacketEnum.PacketNumber:
                            {
                                index = 12; // start of packet number
                                packetNumber = messageSender.GetNextPacketNumber();
                                partOfTotalData1 = BitConverter.GetBytes(ByteOrderManager.Swap(packetNumber));
                                break;
                            }
                        case DataTypeInPacketEnum.Command:
                            {
                                index = 16; // start of command
                                partOfTotalData1 = BitConverter.GetBytes(ByteOrderManager.Swap((ushort)65535));
                                break;
                            }
                        case DataTypeInPacketEnum.Data:
                            {
                                index = 22;
                                partOfTotalData1 =
                                    Encoding.UTF8.GetBytes(
                                        "Detta är lite data som skickas. Lyssnar någon på detta? Eller är det bara jag som pratar? Hallå!!! Svara då!!! Vem finns där??????????????????");
                                break;
                            }
                        default:
                            partOfTotalData1 = null;
                            break;
                    }

                    if (partOfTotalData1 != null)
                    {
                        length = partOfTotalData1.Length;
                        System.Buffer.BlockCopy(partOfTotalData1, 0, this.packetHeaderForDataToReceivers, index, length);
                        index += length;
                    }
                }

                var generalNumberOfAnswersExpected = this.NumberOfAnswersExpectedPerCommand;
                this.NumberOfAnswersExpectedPerCommand = 1; // we want one ansver back, since all units will send (by design - this is the initialization that no other unit have)
                // A null endpoint makes the sender broadcast. Wait mode blocks until the first
                // unit answers or timeoutForAnswer expires.
                this.SendPacketToReceiver(this.packetHeaderForDataToReceivers, null, packetNumber, CommandEnum.Broadcast,0,AnswerWaitModeEnum.Wait, out error);
                // Restored so later commands expect the configured number of answers again.
                this.NumberOfAnswersExpectedPerCommand = generalNumberOfAnswersExpected;
            }
            catch (Exception ex)
            {
                error = "Could not detect antennas. Error:" + ex.Message;
            }

            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Send packet to receiver and, depending on the wait mode, awaits answer. Method is blocking until answer is received, or the timeout has passed.
        /// </summary>
        /// <param name="data">Packet to send</param>
        /// <param name="endPoint">Receiver to send to, null for broadcast</param>
        /// <param name="packetNumber">Packet number assigned to the packet</param>
        /// <param name="command">Command in the packet</param>
        /// <param name="subCommand">Subcommand in the sent package</param>
        /// <param name="answerWaitMode">How to handle the answer</param>
        /// <param name="error">Error if any</param>
        /// <returns>True if sent (and answered, if awaited)</returns>
        private bool SendPacketToReceiver(byte[] data, IPEndPoint endPoint, ushort packetNumber, CommandEnum command, uint subCommand, AnswerWaitModeEnum answerWaitMode, out string error)
        {
            error = null;
            // The lock key combines the command with the last byte of the first and second data
            // words, at offsets 25 and 29. Repeats of the same command and subcommand pass the
            // lock while other commands queue. Example: subcommand 342 sent to four receivers in a
            // row shares one key.
            int command_specifier = (int)command | (data[25] << 24) | (data[29] << 16);

            int id = 0;

            // Stop commands to stray units skip the lock and the answer bookkeeping entirely.
            if (answerWaitMode != AnswerWaitModeEnum.SentToNonConnectedUnit)
            {
                id = Interlocked.CompareExchange(ref sendAndReceiveCommandLocked, command_specifier, 0);

                // Blocked senders sleep on waitForSend and retry when ReleaseWaitToSend frees the
                // lock.
                while (id != 0 && id != command_specifier)
                {
                    lock (sendInitializeLock)
                    {
                        ++this.waitForSendCounter;
                        if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.Communication) > 0)
                        {
                            Logger.WriteLog(LogLevelEnum.Info, $"Wait for send to end point {endPoint}, command {command};{data[25]},{data[29]}. Counter:{this.waitForSendCounter}");
                        }
                    }

                    if (command == CommandEnum.PC_WORK && DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.KeepAlive) > 0)
                    {
                        Logger.WriteLog(LogLevelEnum.Info,
                            $"Keep alive is waiting for command {id} to complete");

                    }
                    waitForSend.WaitOne();
                    if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.Communication) > 0)
                    {
                        Logger.WriteLog(LogLevelEnum.Info, $"Released from Wait for send to end point {endPoint}, command {command};{data[25]},{data[29]}. Counter:{this.waitForSendCounter}");
                    }
                    id = Interlocked.CompareExchange(ref sendAndReceiveCommandLocked, command_specifier, 0);
                }
            }

            if ((id == 0) || (id == command_specifier))
            {
                // Every packet expects NumberOfAnswersExpectedPerCommand answers before it counts
                // as complete.
                var commandInfo = new CommandInfo(command, subCommand, answerWaitMode, NumberOfAnswersExpectedPerCommand);

                if (answerWaitMode != AnswerWaitModeEnum.SentToNonConnectedUnit)
                {
                    mutexAnswers.WaitOne();
                    if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.Communication) > 0)
                    {
                        Logger.WriteLog(LogLevelEnum.Info, String.Format("Send command {1};{2},{3} to {0} with packet# {4}!",
                       endPoint == null ? "Broadcast" : endPoint.Address.ToString(),
                       command, data[25], data[29], packetNumber));
                    }

                    if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.VerboseDebugPackets) > 0)
                    {
                        Logger.WriteLog(LogLevelEnum.Info, String.Format("Before ADD count for command {0};{1},{2}- cde Answer state: Current: {3}! (should be 1 or above)", command, data[25], data[29], cdeWaitAnswer.CurrentCount));
                    }
                    // One count per pending packet, on top of the base of 1 that WaitForAnswers
                    // removes. Dictionary.Add throws if this packet number is still pending.
                    cdeWaitAnswer.AddCount();
                    this.outgoing.Add(packetNumber);
                    SentPackets.Add(packetNumber, commandInfo);

                    mutexAnswers.ReleaseMutex();
                }
                else
                {
                    ReleaseWaitToSend(-1);
                }

                // On a send failure the entry is undone, the lock is freed if nothing else is
                // pending, and the receiver records the failed command so ReadParameters skips it.
                if (!messageSender.SendCommand(data, endPoint))
                {
                    error = "Could not send data!";
                    if (answerWaitMode != AnswerWaitModeEnum.SentToNonConnectedUnit)
                    {
                        mutexAnswers.WaitOne();
                        if (SentPackets.Remove(packetNumber) && cdeWaitAnswer.CurrentCount > 0)
                        {
                            cdeWaitAnswer.Signal();
                        }
                        if (SentPackets.Count == 0)
                        {
                            ReleaseWaitToSend(-1);
                        }
                        mutexAnswers.ReleaseMutex();
                    }
                    // == on IPEndPoint compares references, so only the receiver's own endpoint
                    // object matches.
                    var failedReceiver = Receivers
                        .SingleOrDefault(o => o.IpEndPoint == endPoint);
                    if (failedReceiver != null)
                    {
                        failedReceiver.CommunicationFailureCommand = (int) command;
                    }
                    return false;
                }

                // DoNotWait keeps the send lock, so a caller can send the same command to more
                // receivers and then call WaitForAnswers once. Wait and WaitAndIgnoreAnswer block
                // here instead.
                switch (answerWaitMode)
                {
                    case AnswerWaitModeEnum.DoNotWait:
                    case AnswerWaitModeEnum.SentToNonConnectedUnit:
                        {
                            break;
                        }
                    case AnswerWaitModeEnum.DoNotWaitAndIgnoreAnswer:
                        break;
                    default:
                        {
                            // Returns whether all answers arrived. On a timeout, WaitForAnswers
                            // has already marked and cleared the pending entries.
                            bool isFound = WaitForAnswers(timeoutForAnswer);
                            if (!isFound)
                            {
                                error = $"Timeout when waiting for command {command}";
                            }
                            return isFound;
                        }
                }
            }
            return true;
        }
        
        /// <summary>
        /// For test purposes method that deliveres packets to the application
        /// </summary>
        /// <param name="data"></param>
        /// <param name="endPoint"></param>
        /// <param name="command"></param>
        /// <returns></returns>
        private ResultStatus SendPacketToRecipientForTestPurposes(byte[] data, IPEndPoint endPoint, CommandEnum command)
        {
            ResultStatus res = new ResultStatus();            

            // Sends without any lock, packet registration or answer wait.
            if (!messageSender.SendCommand(data, endPoint))
            {
               res.Error = "Could not send data!";
            }            

            res.Success = string.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;

            return res;
        }


        private ResultStatus SendStartCommandToReceivers()
        {
            ResultStatus res = new ResultStatus();
            // -1 means no master and -2 means several. Either case fails before anything is sent.
            if (Project.Receivers.MasterReceiverIndex < 0)
            {
                if (Project.Receivers.MasterReceiverIndex == -1)
                {
                    res.SetErrorMessage("No master antenna is detected in the array!");
                }
                else if (Project.Receivers.MasterReceiverIndex == -2)
                {
                    res.SetErrorMessage("Several master receivers are detected in the array!");
                }
                return res;
            }

            ushort packetNumber;
            // slaves first, master last
            for (int i = 0; i < Project.Receivers.Count; i++)
            {
                if (i != Project.Receivers.MasterReceiverIndex)
                {
                    // Code 12 with no data. A failure records the serial number, but the other
                    // slaves are still started.
                    byte[] data = CreatePacketForReceiverCommand(12, null, out packetNumber);
                    string sendError;
                    if (!SendPacketToReceiver(data, Project.Receivers[i].IpEndPoint, packetNumber,
                        CommandEnum.StartMeasure, 0, AnswerWaitModeEnum.DoNotWait, out sendError))
                    {
                        res.Error = sendError;
                        res.SerialNumberOfReceiver = Project.Receivers[i].SerialNumberAsNumber;
                    }
                }
            }

            // The master starts only when every slave start was sent.
            if (Project.Receivers.MasterReceiverIndex >= 0 && string.IsNullOrEmpty(res.Error))
            {
                var data = CreatePacketForReceiverCommand(12, null, out packetNumber);
                if (!SendPacketToReceiver(data, Project.Receivers[Project.Receivers.MasterReceiverIndex].IpEndPoint,
                    packetNumber, CommandEnum.StartMeasure, 0, AnswerWaitModeEnum.DoNotWait, out res.Error))
                {
                    res.SerialNumberOfReceiver = Project.Receivers[Project.Receivers.MasterReceiverIndex].SerialNumberAsNumber;
                }
            }

            // The wait releases the send lock that has been held since the DoNotWait sends.
            if (res.Success == SuccessEnum.Success)
            {
                // make sure the wait is released
                if (this.WaitForAnswers(timeoutForAnswer))
                {
                    this.receivedAnswers.Clear();
                }
                else
                {
                    res.Error = "Timeout when starting measure!";
                }
            }
            res.Success = string.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;
            return res;
        }
        /// <summary>
        /// Sends stop measurement command to receiver
        /// </summary>
        /// <param name="endPoint">Receiver to send stop measurement</param>
        /// <param name="error">Optional error if error occurred</param>
        /// <returns>True if success, else false</returns>
        private bool SendStopCommand(IPEndPoint endPoint, out string error)
        {
            error = null;
            

            // Each endpoint gets at most one stop until StartMeasure clears the set.
            if (!this.SentStopCommandsToNonConnectedUnits.Contains(endPoint))
            {
                this.SentStopCommandsToNonConnectedUnits.Add(endPoint);
                ushort packetNumber;

                byte[] data = CreatePacketForReceiverCommand(13, null, out packetNumber);
                // Code 13 is sent without registering an answer.
                if (!SendPacketToReceiver(data, endPoint, packetNumber, CommandEnum.StopMeasure, 0, AnswerWaitModeEnum.SentToNonConnectedUnit, out error))
                {
                    return false;
                }
            }

            return String.IsNullOrEmpty(error);
        }
        /// <summary>
        /// Send command to all receivers in the array to stop measurement
        /// </summary>
        /// <param name="error">Optional error if error occurred</param>
        /// <returns>0 if successful, else serial number of the failing receiver</returns>
        private UInt64 SendStopCommandToReceivers(out string error)
        {
            error = null;
            Answer answer;

            UInt64 serialNumberOfMissingUnit = 0;

            if (Project.Receivers.MasterReceiverIndex == -1)
            {
                error = "No master antenna is detected in the array!";
            }
            // The master stops first. Its answer words 1 and 2 are the stop-pending values for
            // channels 0 and 1.
            if (Project.Receivers.MasterReceiverIndex >= 0)
            {
                // Recorded so that sample data arriving after the stop does not produce another
                // stop.
                SentStopCommandsToNonConnectedUnits.Add(Project.Receivers[Project.Receivers.MasterReceiverIndex].IpEndPoint);
                if (!this.CreateAndSendPacketForReceiver(Project.Receivers[Project.Receivers.MasterReceiverIndex], CommandEnum.StopMeasure, out error))
                {
                    serialNumberOfMissingUnit = Project.Receivers[Project.Receivers.MasterReceiverIndex].SerialNumberAsNumber;                    
                }
                else
                {
                    answer = receivedAnswers.GetHeadAndAdvanceToNext();
                    Project.Receivers[Project.Receivers.MasterReceiverIndex].Status.StopMeasurePending = true;
                    Project.Receivers[Project.Receivers.MasterReceiverIndex].Status.SetStopPending(0,
                        answer.AnswerParameters[1]);
                    Project.Receivers[Project.Receivers.MasterReceiverIndex].Status.SetStopPending(1,
                        answer.AnswerParameters[2]);
                }
            }

            for (int i = 0; i < Project.Receivers.Count; i++)
            {
                if (i != Project.Receivers.MasterReceiverIndex)
                {
                   SentStopCommandsToNonConnectedUnits.Add(Project.Receivers[i].IpEndPoint);
                   if (!this.CreateAndSendPacketForReceiver(Project.Receivers[i], CommandEnum.StopMeasure, out error))
                    {
                        serialNumberOfMissingUnit = this.Project.Receivers[i].SerialNumberAsNumber;                        
                    }
                    else
                    {
                        answer = receivedAnswers.GetHeadAndAdvanceToNext();
                        Project.Receivers[i].Status.StopMeasurePending = true;
                        Project.Receivers[i].Status.SetStopPending(0, answer.AnswerParameters[1]);
                        // Slaves set channel 1 only when InternalChannelSetting is 255.
                        if (Project.Receivers[i].InternalChannelSetting == 255)
                        {
                            Project.Receivers[i].Status.SetStopPending(1, answer.AnswerParameters[2]);
                        }
                    }
                }
            }
           
            if(serialNumberOfMissingUnit != 0)
            {
                error = $"Error when stop command sent to receiver {serialNumberOfMissingUnit}!";
            }

            // Returns the serial number of the last failing receiver, or 0 when error is empty.
            return (String.IsNullOrEmpty(error)) ? (UInt64)0 : serialNumberOfMissingUnit;
        }

        /// <summary>
        /// Send status event to all listeners
        /// </summary>
        /// <param name="level">Level of the status message</param>
        /// <param name="statusCode">Staus code, 0 if not given</param>
        /// <param name="message">Message to send</param>
        private void SendStatusEvent(LogLevelEnum level, int statusCode, string message)
        {
            if (StatusEvent != null)
            {
                StatusEvent(level, statusCode, message);
            }
        }

        /// <summary>
        /// Set automatic stacks for all receivers not using automatic stacks
        /// </summary>
        /// <returns>True, if all receivers accepts the value, else false</returns>
        private ResultStatus SetAutoStacksForReceivers(bool autoStack)
        {
            ResultStatus res = new ResultStatus();
            ushort packetNumber;
            for (int i = 0; i < Project.Receivers.Count; i++)
            {
                // Only receivers without auto stacks get code 40. When none need it, the wait
                // returns true immediately.
                if (!Project.Receivers[i].AutoStacks)
                {
                    byte[] data = CreatePacketForReceiverCommand(40, null, out packetNumber);
                    if (!SendPacketToReceiver(data, Project.Receivers[i].IpEndPoint, packetNumber,
                        CommandEnum.SetAutoStack, 0, AnswerWaitModeEnum.DoNotWait, out res.Error))
                    {
                        res.SerialNumberOfReceiver = Project.Receivers[i].SerialNumberAsNumber;
                    }
                }
            }

            if (this.WaitForAnswers(timeoutForAnswer))
            {
                this.receivedAnswers.Clear();
            }
            else
            {
                res.Error = "Timeout when assigning autostack!";
            }

            res.Success = string.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;
            return res;
        }
        /// <summary>
        /// Set bit mode for all receivers
        /// </summary>
        /// <returns>True, if all receivers accepts the value, else false</returns>
        private ResultStatus SetBitModeForReceivers(byte mode)
        {
            ResultStatus res = new ResultStatus();
            ushort packetNumber;
            for (int i = 0; i < Project.Receivers.Count; i++)
            {
                // Code 100 with the words 0 and the mode.
                byte[] data = CreatePacketForReceiverCommand(100, new[] { (uint)0, (uint)mode }, out packetNumber);
                if (!SendPacketToReceiver(data, Project.Receivers[i].IpEndPoint, packetNumber,
                    CommandEnum.SetBitMode, 0, AnswerWaitModeEnum.DoNotWait, out res.Error))
                {
                    res.SerialNumberOfReceiver = Project.Receivers[i].SerialNumberAsNumber;
                }
            }

            if (this.WaitForAnswers(timeoutForAnswer))
            {
                this.receivedAnswers.Clear();
            }
            else
            {
                res.Error = "Timeout when setting bit mode!";
            }

            res.Success = string.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;
            return res;
        }
        /// <summary>
        /// Set clock chip phase setting
        /// </summary>
        /// <param name="ri">Receiver to set command in</param>
        /// <param name="increase">If true, shifts phase by 1 step, else sets default</param>
        /// <returns>Result of the command</returns>
        private ResultStatus SetClockChipPhase(RaptorData.ReceiverInfo ri, bool increase)
        {
            ResultStatus res = new ResultStatus();
            if (CreateAndSendPacketForReceiver(ri, CommandEnum.SetClockChipPhase, out res.Error, 0, false, 
                new[] { (uint)(increase ? 1 : 0) }))
            {
                // The answer is taken off the buffer so it does not sit ahead of later reads.
                var answer = receivedAnswers.GetHeadAndAdvanceToNext();
            }
            res.Success = String.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;
            return res;
        }
        /// <summary>
        /// Set led state for receiver
        /// </summary>
        /// <param name="ri">Receiver to set</param>
        /// <param name="ledState">On or off</param>
        /// <returns></returns>
        private ResultStatus SetLedState(RaptorData.ReceiverInfo ri, LedStateEnum ledState)
        {
            ResultStatus res = new ResultStatus();
            ushort packetNumber;

            uint data1 = ledState == LedStateEnum.Off ? 0u : 1u;
            byte[] data = CreatePacketForReceiverCommand(83, new[] { data1 }, out packetNumber);
            // Sent with DoNotWait, and no wait follows in this method.
            if (!SendPacketToReceiver(data, ri.IpEndPoint, packetNumber,
                CommandEnum.SetLedState, 0, AnswerWaitModeEnum.DoNotWait, out res.Error))
            {
                res.SerialNumberOfReceiver = ri.SerialNumberAsNumber;
            }

            res.Success = string.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;
            return res;
        }
        /// <summary>
        /// Set runs for one receiver
        /// </summary>
        /// <param name="receiver">Receiver to set runs in</param>
        /// <returns>True if the call is successful</returns>
        private ResultStatus SetRuns(ReceiverInfo receiver, uint runs)
        {
            ResultStatus res = new ResultStatus();
            // Waits for the answer but discards it. Only send or timeout failures set error.
            CreateAndSendPacketForReceiver(receiver, CommandEnum.SetRuns, out res.Error, 0, true, new[] { runs });

            res.Success = String.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;
            return res;
        }
        /// <summary>
        /// Set samples for one receiver
        /// </summary>
        /// <param name="ri">Receiver to set samples in</param>
        /// <param name="saveInReceiver">If true, command saves the variable also to isset memory</param>
        /// <returns>True if the call is successful</returns>
        private ResultStatus SetSamples(ReceiverInfo ri, uint samples, bool saveInReceiver)
        {
            ResultStatus res = new ResultStatus();

            if (CreateAndSendPacketForReceiver(ri, CommandEnum.SetSamples, out res.Error, 0, false, new[] { samples }))
            {
                Answer answer = receivedAnswers.GetHeadAndAdvanceToNext();
                // The unit echoes the value in word 0, and any other value is an error.
                if (answer.AnswerParameters[0] != samples)
                {
                    res.Error = "Unsuccessful call to set samples. It returned code " + answer.AnswerParameters[0];
                }

                // Saving only follows an accepted value.
                if (saveInReceiver && string.IsNullOrEmpty(res.Error))
                {
                    CreateAndSendPacketForReceiver(ri, CommandEnum.SaveSettings, out res.Error);
                    answer = receivedAnswers.GetHeadAndAdvanceToNext();
                }

                ri.SamplesToUse = (ushort)samples;
            }

            res.Success = String.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;
            return res;
        }
        /// <summary>
        /// Set signal position command
        /// </summary>
        /// <param name="ri">Receiver to set start as</param>
        /// <returns>True, if the call is successful</returns>
        private ResultStatus SetSignalPosition(ReceiverInfo ri, uint signalPosition, bool saveInReceiver)
        {
            ResultStatus res = new ResultStatus();

            var savedSignalPosition = ri.SignalPosition;            
            // The value is written to the property and read back. A difference, for example from
            // the short cast (70000 becomes 4464), rejects it before anything is sent.
            ri.SignalPosition = (short)signalPosition;
            if (ri.SignalPosition == signalPosition)
            {
                Logger.WriteLog(LogLevelEnum.Info, string.Format("Set signal pos for receiver", ri.Name));
                // The old value is restored until the receiver confirms the new one.
                ri.SignalPosition = savedSignalPosition;

                if (CreateAndSendPacketForReceiver(ri, CommandEnum.SetSignalPosition, out res.Error, 0, false,
                    new[] { signalPosition }))
                {
                    Answer answer = receivedAnswers.GetHeadAndAdvanceToNext();
                    if (answer.AnswerParameters[0] != signalPosition)
                    {
                        res.Error = "Unsuccessful call to set signal position. It returned code " + answer.AnswerParameters[0];
                    }

                    if (saveInReceiver)
                    {
                        CreateAndSendPacketForReceiver(ri, CommandEnum.SaveSettings, out res.Error);
                        answer = receivedAnswers.GetHeadAndAdvanceToNext();
                    }

                    ri.SignalPosition = (short)signalPosition;
                }
            }
            else
            {
                res.Error = string.Format("The value {0} for signal position is not allowed. Valid values are 3 to 1000!",
                    signalPosition);
            }
            res.Success = String.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;
            return res;
        }
        /// <summary>
        /// Set stacks for one receiver
        /// </summary>
        /// <param name="receiver">Receiver to set stacks in</param>
        /// <returns>True if stacks are accepted</returns>
        private ResultStatus SetStacks(ReceiverInfo receiver, uint stacks)
        {
            ResultStatus res = new ResultStatus();
            CreateAndSendPacketForReceiver(receiver, CommandEnum.SetStacks, out res.Error, 0, true, new[] { stacks });

            res.Success = String.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;
            return res;
        }
        /// <summary>
        /// Sets the sync output of a receiver high
        /// </summary>
        /// <param name="ri">Receiver to set</param>
        /// <param name="answer">Answer from the receiver</param>
        /// <param name="error">Error if any</param>
        /// <returns>True if the call succeeds, otherwise false</returns>
        private bool SetSyncOutHigh(ReceiverInfo ri, out Answer answer, out string error)
        {
            answer = null;
            error = null;
            ushort packetNumber;
            uint subCommand = 340;
            // Subcommand 340 in Wait mode. Word 0 of the answer is 1 for the right-most end in the
            // order scan.
            byte[] data = CreatePacketForReceiverCommand(65, new[] { subCommand }, out packetNumber);
            if (!SendPacketToReceiver(data, ri.IpEndPoint, packetNumber,
                CommandEnum.DO_TEST, subCommand, AnswerWaitModeEnum.Wait, out error))
            {
                return false;
            }
            answer = receivedAnswers.GetHeadAndAdvanceToNext();
            return string.IsNullOrEmpty(error);
        }
        /// <summary>
        /// Prepares receivers for enable shooting
        /// </summary>
        /// <returns>True if commands are sent correctly, else false.</returns>
        private ResultStatus SetShootingModeForReceivers(bool enableShooting)
        {
            ResultStatus res = new ResultStatus();
            ushort packetNumber;
            uint subCommand = 390;

            for (int i = 0; i < Project.Receivers.Count; i++)
            {
                // Subcommand 390 with 1 to enable or 0 to disable, sent to every receiver.
                byte[] data = CreatePacketForReceiverCommand(65, new[] { subCommand, (uint)(enableShooting ? 1 : 0) },
                    out packetNumber);
                if (!SendPacketToReceiver(data, Project.Receivers[i].IpEndPoint, packetNumber,
                    CommandEnum.DO_TEST, subCommand, AnswerWaitModeEnum.DoNotWait, out res.Error))
                {
                    res.SerialNumberOfReceiver = Project.Receivers[i].SerialNumberAsNumber;
                }
            }

            // answers are expected
            if (this.WaitForAnswers(timeoutForAnswer))
            {
                this.receivedAnswers.Clear();
            }
            else
            {
                res.Error = "Timeout when preparing receivers for autodetection!";
            }

            res.Success = string.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;
            return res;
        }
        /// <summary>
        /// Set shooting channel in single receiver
        /// </summary>
        /// <param name="receiver">Receiver</param>
        /// <param name="channel">Channel, manual 0-NumberOfChannels</param>
        /// <returns>Result (i.e success or failed)</returns>
        private ResultStatus SetShootingChannelForSingleReceiver(ReceiverInfo receiver, byte channel)
        {
            ResultStatus res = new ResultStatus();
            // Sent in Wait mode, so the following wait finds nothing pending and the queued answer
            // is cleared.
            this.CreateAndSendPacketForReceiver(receiver, CommandEnum.SetShootingChannel,out res.Error, 0, false, new uint[] { channel });
            
            // answers are expected
            if (this.WaitForAnswers(timeoutForAnswer))
            {
                this.receivedAnswers.Clear();
            }
            else
            {
                res.Error = "Timeout when preparing receivers for autodetection!";
            }

            res.Success = string.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;
            return res;
        }
        /// <summary>
        /// Set time window for receivers
        /// </summary>
        /// <returns>Result of set command</returns>
        private ResultStatus SetTimeWindowForReceivers(uint repeatRoundTime, uint repeatDelay)
        {
            ResultStatus res = new ResultStatus();
            ushort packetNumber;
            for (int i = 0; i < Project.Receivers.Count; i++)
            {
                // Code 142 with the round time, the delay and 1, sent to every receiver, then one
                // wait.
                byte[] data = CreatePacketForReceiverCommand(142, new[] { repeatRoundTime, repeatDelay, (uint)1 },
                    out packetNumber);
                if (!SendPacketToReceiver(data, Project.Receivers[i].IpEndPoint, packetNumber,
                    CommandEnum.SetTimeWindow, 0, AnswerWaitModeEnum.DoNotWait, out res.Error))
                {
                    res.SerialNumberOfReceiver = Project.Receivers[i].SerialNumberAsNumber;
                }
            }

            if (this.WaitForAnswers(timeoutForAnswer))
            {
                this.receivedAnswers.Clear();
            }
            else
            {
                res.Error = "Timeout when setting time window!";
            }

            res.Success = string.IsNullOrEmpty(res.Error) ? SuccessEnum.Success : SuccessEnum.SendCommandFailed;
            return res;
        }

        /// <summary>
        /// Wait for answers for last command sent. Only release when answer is completely received, or timeout has expired
        /// </summary>
        /// <param name="timeoutInMilliSeconds">Timeout after which it will not be considered possible to receive an answer and method returns with failure</param>
        private bool WaitForAnswers(int timeoutInMilliSeconds)
        {
            int command = 0;

            mutexAnswers.WaitOne();
            // With nothing pending there is nothing to wait for, so it returns true without
            // touching the counts.
            if (SentPackets.Count == 0)
            {
                if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.VerboseDebugPackets) > 0)
                {
                    Logger.WriteLog(LogLevelEnum.Info, String.Format("In WAIT for answer: No answers to wait for"));
                }
                mutexAnswers.ReleaseMutex();
                return true;
            }

            bool success;
            var packet = SentPackets.First();
            command = packet.Value.CommandId;

            // Removes the base count so the event can reach zero once the pending answers have
            // signalled.
            cdeWaitAnswer.Signal();

            if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.VerboseDebugPackets) > 0)
            {
                Logger.WriteLog(LogLevelEnum.Info,
                    String.Format("In WAIT for answer: Current answers awaited: {0}. Command:{1}",
                        cdeWaitAnswer.CurrentCount, command));
            }

            // might have already completed
            mutexAnswers.ReleaseMutex();

            success = true;

            if (timeoutInMilliSeconds == 0)
            {
                // A timeout of 0 becomes 1000 ms.
                timeoutInMilliSeconds = ErrorCodeStartNumber;
            }

            // The count is already zero when all answers arrived between the send and this point.
            if (cdeWaitAnswer.CurrentCount > 0)
            {
                success = cdeWaitAnswer.Wait(timeoutInMilliSeconds);
                if (command == 0)
                {
                    // random number (larger than commands avaiable codes) to show all
                    command = 0x00FFFFFF;
                }

                // The negated command is only used in the log text.
                command = -command;
                // After an abort it returns true at once, because AbortWaitForAnswer resets the
                // counts and clears the packets itself.
                if (this.AbortCommandPending)
                {
                    this.AbortCommandPending = false;
                    return true;
                }
            }

            mutexAnswers.WaitOne();
            if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.VerboseDebugPackets) > 0)
            {
                Logger.WriteLog(LogLevelEnum.Info, String.Format("Wait for answers Done! RESET counter: {0}! Timeout:{1}. Awaited command:{2}", cdeWaitAnswer.CurrentCount, !success, command));
            }
            // Back to the base count of 1 for the next send.
            cdeWaitAnswer.Reset();
            if (DebugLogLevel != DebugLoggingLevelsEnum.Disabled && (DebugLogLevel & DebugLoggingLevelsEnum.VerboseDebugPackets) > 0)
            {
                Logger.WriteLog(LogLevelEnum.Info, String.Format("RESET done - Current: {0}!. Awaited command:{1}", cdeWaitAnswer.CurrentCount, command));
            }

            // Pending commands are marked as timed out and dropped, so late answers no longer
            // match a pending packet.
            if (!success)
            {
                foreach (var pair in SentPackets)
                {
                    pair.Value.Timeout = true;
                }

                if (SentPackets.Count > 0)
                {
                    packet = SentPackets.First(); // some 'syncronism' set a timeout and removed the object. Just in case
                    command = packet.Value.CommandId;
                    SentPackets.Clear();
                }
            }
            
            // Releases the send lock whether or not the answers arrived.
            ReleaseWaitToSend(-1);
            mutexAnswers.ReleaseMutex();
            return success;
        }
        /// <summary>
        /// Called when at least time span, specified at scan start, has expired.
        /// Will stop the process if StopScanModeEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync
        /// </summary>
        private void ScanTimeElapsed(object sender, ElapsedEventArgs e)
        {
            // Requests a deferred stop, which the setter applies at the scan's next state change.
            this.StopDetection(StopScanModeEnum.StopWhenDetectionComplete);
        }

        /// <summary>
        /// Checks periodically during measurement that all channels receive traces, and sets the channel state if not
        /// </summary>
        private void TimerDataReceiveCheck_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Disabled while running so ticks do not overlap.
            timerDataReceiveCheck.Enabled = false;
            int[] tracesReceived = new int[Project.ChannelCountForCurrentSwath];
            for (int i = 0; i < Project.ChannelCountForCurrentSwath; i++)
            {
                tracesReceived[i] = Project.GetChannelData(i).TracesReceived;
            }

            // Max throws on an empty array, so at least one channel must be configured.
            int maxTracesReceived = tracesReceived.Max();
            // If even the best channel lags the current trace position by more than the warning
            // threshold, every channel gets Warning.
            if (Project.ProjectStatus.CurrentTracePosition - maxTracesReceived > Constants.MissedTracesInaRowBeforeWarning)
            {
                for (int i = 0; i < tracesReceived.Length; i++)
                {
                    Project.SetChannelState(i, ChannelStatusEnum.Warning);
                }
            }
            else
            {
                for (int i = 0; i < tracesReceived.Length; i++)
                {
                    ChannelData channelData = Project.GetChannelData(i);
                    // Otherwise each channel is compared with the best one. A channel that is Ok
                    // and behind by more than the warning threshold becomes Warning. A channel
                    // already in Warning, or Ok and behind by more than the error threshold,
                    // becomes Error on this tick.
                    if (maxTracesReceived - tracesReceived[i] > Constants.MissedTracesInaRowBeforeWarning && channelData.ChannelState == ChannelStatusEnum.Ok)
                    {
                        Project.SetChannelState(i, ChannelStatusEnum.Warning);
                    }
                    else if ((maxTracesReceived - tracesReceived[i] > Constants.MissedTracesInaRowBeforeError && channelData.ChannelState == ChannelStatusEnum.Ok) || channelData.ChannelState == ChannelStatusEnum.Warning)
                    {
                        Project.SetChannelState(i, ChannelStatusEnum.Error);
                    }
                }
            }

            if (Project.MeasureOngoing)
            {
                // Restarted only while the project is still measuring.
                timerDataReceiveCheck.Enabled = true;
            }
        }
        #endregion
        #region internalclasses
        /// <summary>
        /// Holds command and subcommand sent
        /// </summary>
        private class CommandInfo
        {
            /// <summary>
            /// Decremented per answer in InterpretMessage. The command is processed when it reaches
            /// 0.
            /// </summary>
            public int NumberOfExpectedAnswers = 1;
            
            public CommandInfo(CommandEnum command, uint subCommand, AnswerWaitModeEnum answerMode = AnswerWaitModeEnum.Wait, int numberOfExpectedAnswers = 1)
            {
                this.CommandId = (ushort)command;
                this.SubCommand = subCommand;
                this.AnswerMode = answerMode;
                this.NumberOfExpectedAnswers = numberOfExpectedAnswers;
                this.Answers = 0;
            }
            public ushort CommandId;
            public AnswerWaitModeEnum AnswerMode;
            /// <summary>
            /// Counts broadcast answers, and only the first one signals the waiter.
            /// </summary>
            public int Answers;
            public uint SubCommand;
            /// <summary>
            /// Set by WaitForAnswers on a timeout.
            /// </summary>
            public bool Timeout;
        }

        /// <summary>
        /// Scratch fields for ProcessMeasurementPacket. During processing, frameNumberFromPacket is
        /// overwritten from the raw frame word with the zero-based index.
        /// </summary>
        private class ProcessTraceDataVariables
        {
            public uint traceNumber;
            public int destIndex;
            public int startIndexForTraceData;
            public ushort frameNumberFromPacket;
            public int dataLength;
            public ushort stacks;
            public int bytePerSample;
        }
        #endregion
        /// <summary>
        /// SendPacketToReceiver blocks for Wait and WaitAndIgnoreAnswer and returns at once for the
        /// other modes. ProcessAnswer queues answers only for Wait and DoNotWait.
        /// </summary>
        enum AnswerWaitModeEnum
        {
            /// <summary>
            /// Returns after an answer has been received
            /// </summary>
            Wait,
            /// <summary>
            /// Returns directly after command has been sent
            /// </summary>
            DoNotWait,
            /// <summary>
            /// Returns directly, but the ConnectionState.waitForSend is not released until an answer is received
            /// </summary>
            DoNotWaitAndIgnoreAnswer,
            /// <summary>
            /// Command was sent, but answers shall be ignored
            /// </summary>
            WaitAndIgnoreAnswer,
            /// <summary>
            /// Command send is complete, but directed towards a receiver that is not connected.
            /// </summary>
            SentToNonConnectedUnit,

        }
        /// <summary>
        /// Declaration order is the field order. The packet builders iterate Enum.GetValues, and
        /// CreateDefaultPacketForDataSent places each field right after the previous one.
        /// </summary>
        private enum DataTypeInPacketEnum
        {
            ProtocolId,
            PacketType,
            PCSoftwareID,
            ReceiverId,
            PacketNumber,
            FrameNumber,
            Command,
            CommandModifier,
            Unused,
            Data
        }
        enum PacketCreationTypeEnum
        {
            CommandPacket,
            TestModePacket
        }

        /// <summary>
        /// Only the names matter here. The execution order comes from the array in
        /// ScanAndDetectReceiversProcess.
        /// </summary>
        enum ReceiverInitializationStepsEnum
        {
            GetReceiverStatus,
            PrepareForAutoDetection,
            EraseInit,
            ReadParameters,
            DetectRightMostReceiver,
            DetectLeftMostReceiver,
            DetectOrderOfCenterReceivers,
            EnableShootingForReceivers,
            EndAutoDetection,
            SetMasterReceiver,
            SetTimeWindow,
            PostOrderProcessing,
            PostVerify
        }
        /// <summary>
        /// StartMeasure runs these steps in the order of its own array.
        /// </summary>
        enum StartMeasureStepsEnum
        {
            SetTriggerParameters,
            InitializePositioning,
            SetShootingChannel,
            StartMeasure
        }
        struct SendItemInfo
        {
            public int SendQueueLength;
            public CommandInfo Command;
            public SendItemInfo(int count, CommandInfo c)
            {
                this.SendQueueLength = count;
                this.Command = c;
            }
        }
    }
}
