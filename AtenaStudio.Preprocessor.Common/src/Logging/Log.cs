/*
 * Collects typed messages for one operation in an observable list, summarizes them into counts, an
 * overall result and a one-line result text, and can write them to a text file. Every message goes
 * through Record, whether it comes directly, through the per-type helpers or through the event
 * methods. StartEvent and EndEvent share two stopwatches, so each EndEvent must follow a
 * StartEvent and closes the most recently opened timing level. Result and ResultMessageType rank
 * severity the same way, so Information and Event records never change either of them.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace AtenaStudio.Preprocessor.Logging
{
    public sealed class Log
    {
        public static readonly string LogExtension = "log";

        private LogType _logType;
        /// <summary>
        /// Outer timer, started by the first StartEvent and read by an EndEvent that finds the
        /// inner timer stopped.
        /// </summary>
        private Stopwatch _stopWatch;
        /// <summary>
        /// Second timing level, started only when StartEvent is called while the outer timer
        /// already runs.
        /// </summary>
        private Stopwatch _innerStopWatch;

        public Log(int id, LogType logType)
            : this (id, logType, null)
        {
        }

        /// <summary>
        /// Records are kept in insertion order, and Records hands out this same instance, so
        /// changes made through it also change the counts and Result.
        /// </summary>
        private ObservableCollection<ExtendedMessage> _records = new ObservableCollection<ExtendedMessage>();
        /// <summary>
        /// Both stopwatches start stopped; Header may be null, in which case ExportToFile writes no
        /// header block.
        /// </summary>
        public Log(int id, LogType logType, string logHeader)
        {
            Id = id;
            _logType = logType;
            Header = logHeader;
            _stopWatch = new Stopwatch();
            _innerStopWatch = new Stopwatch();
        }

        public int Id { get; private set; }

        public LogType LogType
        {
            get
            {
                return _logType;
            }
        }

        public string Header { get; set; }

        public ObservableCollection<ExtendedMessage> Records
        {
            get
            {
                return _records;
            }
        }

        public int RecordsCount
        {
            get
            {
                return _records.Count;
            }
        }

        /// <summary>
        /// Fatals, Errors and Warnings build a new list on every read, and each count property
        /// scans all records again, so every read costs a full pass.
        /// </summary>
        public List<ExtendedMessage> Fatals
        {
            get
            {
                return _records.Where(r => r.MessageType == MessageType.FatalError).ToList();
            }
        }

        public int FatalsCount
        {
            get
            {
                return _records.Where(r => r.MessageType == MessageType.FatalError).Count();
            }
        }

        public List<ExtendedMessage> Errors
        {
            get
            {
                return _records.Where(r => r.MessageType == MessageType.Error).ToList();
            }
        }

        public int ErrorsCount
        {
            get
            {
                return _records.Where(r => r.MessageType == MessageType.Error).Count();
            }
        }

        public List<ExtendedMessage> Warnings
        {
            get
            {
                return _records.Where(r => r.MessageType == MessageType.Warning).ToList();
            }
        }

        public int WarningsCount
        {
            get
            {
                return _records.Where(r => r.MessageType == MessageType.Warning).Count();
            }
        }

        /// <summary>
        /// The most severe record wins: a single FatalError outranks any number of errors, then
        /// Error outranks Warning. Records of type Error, Warning and Information give Error; only
        /// Information or Event records, or an empty log, give Success.
        /// </summary>
        public ActionResult Result
        {
            get
            {
                if (FatalsCount > 0)
                {
                    return ActionResult.FatalError;
                }
                else if (ErrorsCount > 0)
                {
                    return ActionResult.Error;
                }
                else if (WarningsCount > 0)
                {
                    return ActionResult.Warning;
                }
                return ActionResult.Success;
            }
        }

        /// <summary>
        /// Uses the same ranking as Result, but expressed as a MessageType so it can serve as a
        /// message's type.
        /// </summary>
        public MessageType ResultMessageType
        {
            get
            {
                if (FatalsCount > 0)
                {
                    return MessageType.FatalError;
                }
                else if (ErrorsCount > 0)
                {
                    return MessageType.Error;
                }
                else if (WarningsCount > 0)
                {
                    return MessageType.Warning;
                }
                return MessageType.Success;
            }
        }

        public void Clear()
        {
            _records.Clear();
        }

        /// <summary>
        /// Every reporting method below passes through this, so each record is an ExtendedMessage
        /// built from the same three values.
        /// </summary>
        public void Record(MessageType recordType, string shortMessage, string detailedMessage = null)
        {
            ExtendedMessage extendedMessage = new ExtendedMessage(recordType, shortMessage, detailedMessage);
            _records.Add(extendedMessage);
        }

        /// <summary>
        /// This method is for reporting a informations. A string can be given to describe in detail what happened.
        /// </summary>
        /// <param name="shortMessage">Message introducing the occured situation</param>
        /// <param name="detailedMessage">Optional - Text for reporting details of the situation</param>
        public void Information(string shortMessage, string detailedMessage = null)
        {
            Record(MessageType.Information, shortMessage, detailedMessage);
        }

        public void Warning(string shortMessage, string detailedMessage = null)
        {
            Record(MessageType.Warning, shortMessage, detailedMessage);
        }

        public void Error(string shortMessage, string detailedMessage = null)
        {
            Record(MessageType.Error, shortMessage, detailedMessage);
        }

        public void FatalError(string shortMessage, string detailedMessage = null)
        {
            Record(MessageType.FatalError, shortMessage, detailedMessage);
        }

        public void Succes(string shortMessage, string detailedMessage = null)
        {
            Record(MessageType.Success, shortMessage, detailedMessage);
        }

        #region Events handling
        /// <summary>
        /// Registers start of an event. The difference from normal Information method is that this method 
        /// starts a stopwatch (or an inner one if the first is already running) measuring the elapsed time
        /// until the next call of this.EndEvent().
        /// </summary>
        public void StartEvent(string shortMessage, string detailedMessage = null)
        {
            // At most two levels are timed: if both timers already run, the event is still
            // recorded but no new timing starts.
            if (!_stopWatch.IsRunning)
            {
                _stopWatch.Start();
            }
            else if(!_innerStopWatch.IsRunning)
            {
                _innerStopWatch.Start();
            }

            Record(MessageType.Event, shortMessage, detailedMessage);
        }

        /// <summary>
        /// Registers end of an event. The difference from normal Information method is that this method 
        /// stops the running stopwatch and shows the elapsed time measured since
        /// the corresponding call of this.StartEvent() method.
        /// </summary>
        public void EndEvent(string shortMessage, string detailedMessage = null, int decimals = 1, MessageType messageType = MessageType.Event)
        {
            TimeSpan elapsedTimeSpan;
            // The inner stopwatch is stopped first whenever it runs, so with nested events the
            // first EndEvent reports the inner time and the second the outer one.
            if (_innerStopWatch.IsRunning)
            {
                _innerStopWatch.Stop();
                elapsedTimeSpan = _innerStopWatch.Elapsed;
                // Reset sets the elapsed time back to zero, so the next StartEvent at this level
                // measures from scratch instead of adding to the old total.
                _innerStopWatch.Reset();
            }
            else if (_stopWatch.IsRunning)
            {
                _stopWatch.Stop();
                elapsedTimeSpan = _stopWatch.Elapsed;
                _stopWatch.Reset();
            }
            else
            {
                // An EndEvent with no running timer throws ArgumentException, and nothing is
                // recorded.
                throw new ArgumentException();
            }

            // MessageLoggingCenter appends the elapsed time to the short message; messageType lets
            // the end record carry another type, such as Error, which then counts toward Result.
            string finalShortMessage = MessageLoggingCenter.AppendElapsedTimeToMessage(shortMessage, elapsedTimeSpan);
            Record(messageType, finalShortMessage, detailedMessage);
        }

        #endregion

        public string GetResultMessage(string action)
        {
            // Success also covers logs that hold only Information, Event or Success records.
            if(Result == ActionResult.Success)
            {
                return $"{action} finished successfully";
            }

            // Each part is empty when its count is zero, and the commas below join only the
            // non-empty parts. Example: 0 fatals, 2 errors and 1 warning with action Import give
            // Import finished with 2 error(s), 1 warning(s).
            string fatalsString = FatalsCount > 0 ? FatalsCount.ToString() + " fatal error(s)" : string.Empty;
            string errorsString = ErrorsCount > 0 ? ErrorsCount.ToString() + " error(s)" : string.Empty;
            string warningsString = WarningsCount > 0 ? WarningsCount.ToString() + " warning(s)" : string.Empty;

            // A comma follows the fatal part only when an error or warning part comes after it.
            if(fatalsString != string.Empty)
            {
                if(errorsString != string.Empty || warningsString != string.Empty)
                {
                    fatalsString += ", ";
                }
            }
            if (errorsString != string.Empty && warningsString != string.Empty)
            {
                errorsString += ", ";
            }

            return $"{action} finished with {fatalsString}{errorsString}{warningsString}";
        }

        public void ExportToFile(string filePath)
        {
            // OpenOrCreate keeps the existing bytes, so SetLength(0) truncates an older file
            // first; without it, a shorter export would leave the tail of the previous one in
            // place.
            using (FileStream stream = File.Open(filePath, FileMode.OpenOrCreate))
            {
                stream.SetLength(0);
                stream.Flush();

                using (StreamWriter writer = new StreamWriter(stream))
                {
                    // A null, empty or whitespace header is skipped together with its separator
                    // line.
                    if (!string.IsNullOrWhiteSpace(Header))
                    {
                        writer.WriteLine(Header);
                        writer.WriteLine("--------------------------------------------------------------------" + 
                            "------------------------------------------------");
                    }

                    foreach (ExtendedMessage message in Records)
                    {
                        // Writes one line per record in insertion order, taking the text from
                        // ExtendedMessage.ToString.
                        writer.WriteLine(message.ToString());
                    }
                }
            }
        }
    }
}
