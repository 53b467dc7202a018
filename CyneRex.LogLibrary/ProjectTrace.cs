/*
 * Writes trace lines for one task to a text file under the user's Documents folder, at
 * CyneRex\Traces\<project>\<thread id>.txt. The static AddTaskId and DeleteTaskId switch tracing
 * per task Guid: they update a shared list and raise a static event. Every live instance receives
 * that event and filters it by its own task Guid. While tracing is off, PutTraceInfo keeps only
 * the latest line in memory, and TraceStart later writes a start marker followed by that line.
 * Dispose detaches the instance from the static event, which otherwise keeps it referenced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NLog;

namespace CyneRex.LogLibrary
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ProjectTrace : IDisposable
    {
        /// <summary>
        /// Guids currently being traced; an instance created after AddTaskId reads this list and
        /// starts with tracing already on.
        /// </summary>
        private static readonly List<Guid> TasksList = new List<Guid>();

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private string _path;
        private string _dir;
        /// <summary>
        /// Holds only the most recent line produced while tracing was off; each such call
        /// overwrites it.
        /// </summary>
        private string _notLogingMessage;
        private readonly Guid _taskId;

        private bool _isTrace;      

        public enum Direction { In, Good, Bad, Info }

        //=============================================
        #region Статика

        private class TraceStateEvent : EventArgs
        {
            public TraceStateEvent(bool isStarted, Guid id) 
            {
                IsStarted = isStarted;
                TaskId = id;
            }

            public bool IsStarted { get; private set; }
            public Guid TaskId { get; private set; }
        }

        private static event EventHandler<TraceStateEvent> TraceStateChanged;

        #endregion
        //==================================================


        private readonly object _syncFileWrite = new object();

        public ProjectTrace(Guid taskId, int threadId, string projectName)
        {
            _taskId = taskId;
            CreateRule(taskId, threadId, projectName);


            TraceStateChanged += OnTraceStateChanged;
            // The starting state comes from the shared list; later changes arrive through the
            // event.
            _isTrace = TasksList.Contains(taskId);

        }


        private void OnTraceStateChanged(object sender, TraceStateEvent traceStateEvent)
        {
            if (_taskId != traceStateEvent.TaskId)
                return;

            // Only a change from off to on writes the start marker. Turning off just clears the
            // flag, and a repeated start writes nothing.
            if (_isTrace != traceStateEvent.IsStarted)
            {
                if (traceStateEvent.IsStarted)
                {
                    TraceStart();               
                }    
            }

            _isTrace = traceStateEvent.IsStarted;          

        }

        public void Dispose()
        {
            TraceStateChanged -= OnTraceStateChanged;
        }

        public void PutTraceInfo(Direction direction, string actionId, string timeElapsed = null)
        {

            try
            {
                // The line layout is time|direction|action|elapsed. Direction is padded to four
                // characters, such as "Bad " and "Good", so the columns line up.
                string message = string.Format("{0}|{1}|{2}|{3}{4}", _dateTimeNowFormated(), direction.ToString().PadRight(4), actionId, string.IsNullOrEmpty(timeElapsed) ? "" : timeElapsed, Environment.NewLine);

                if (!_isTrace) //Не было трейса, складываем в буфер
                {
                    _notLogingMessage = message;
                    return;
                }

                // The lock belongs to this instance and covers creating the directory and
                // appending. File errors are caught below and logged at debug level, not thrown.
                lock (_syncFileWrite)
                {
                    _createDir();
                    File.AppendAllText(_path, message, System.Text.Encoding.UTF8);
                }

            }
            catch (Exception e)
            {
                Log.DebugException("ProjectTrace.PutTraceInfo", e);
                
            }
        }

        public void TraceStart()
        {
            // Argument 4, the time, comes first; the buffered line, if any, follows on the next
            // line after the marker.
            string message = string.Format("{4}|{0}|{1}|{2}{3}", Direction.Info.ToString().PadRight(4), "---Trace Start---", Environment.NewLine, _notLogingMessage ?? "", _dateTimeNowFormated());

            lock (_syncFileWrite)
            {
                _createDir();
                File.AppendAllText(_path, message , System.Text.Encoding.UTF8);
            }

            _isTrace = true;
        }

        public void PutTraceInfoStart()
        {
            PutTraceInfo(Direction.Info, "---Project Start Execute---", null);
        }

        public void PutTraceInfoInProject(bool start)
        {
            PutTraceInfo(Direction.Info, start ? "---Project In Project Execute---" : "---Project In Project Executed---", null);
        }

        public void PutTraceInfoEnd(bool isFail = false)
        {
            PutTraceInfo(Direction.Info, isFail ? "---Project Failed---" : "---Project Executed---", null);
        }

        

        /// <summary>
        /// Создаем путь сохранение лога
        /// </summary>
        private void _createDir()
        {
            if (!Directory.Exists(_dir))
            {
                Directory.CreateDirectory(_dir);
            }
        }

        private void CreateRule(Guid taskId, int thread, string projectName) 
        {
            // Personal is the user's Documents folder, and the thread id names the file, so each
            // thread gets its own file inside the project's folder.
            _dir = string.Format("{0}\\CyneRex\\Traces\\{1}", Environment.GetFolderPath(Environment.SpecialFolder.Personal), projectName);
            _path = string.Format("{0}\\{1}.txt", _dir, thread);
        }

        /// <summary>
        /// Время сейчас
        /// </summary>
        private string _dateTimeNowFormated()
        {
            // hh is the 12-hour clock, and ffff gives four fractional digits of the second.
            return DateTime.Now.ToString("dd-MM-yyyy hh:mm:ss.ffff");
        }

        //============================================
        #region Работа в потоках
        public static void AddTaskId(Guid id)
        {
            try
            {
                // Instances are notified before the Guid joins the list. A Guid added twice stays
                // listed until DeleteTaskId removes every copy.
                OnTraceStateChanged(new TraceStateEvent(true, id));
                TasksList.Add(id);
            }
            catch (Exception e)
            {
                Log.DebugException("Trace AddTaskId", e);
            }
        }

        public static void DeleteTaskId(Guid id)
        {
            try
            {
                OnTraceStateChanged(new TraceStateEvent(false, id));
                TasksList.RemoveAll(p => p.Equals(id));
            }
            catch (Exception e)
            {
                Log.DebugException("Trace DeleteTaskId", e);
            }
        }

        private static void OnTraceStateChanged(TraceStateEvent e)
        {
            var handler = TraceStateChanged;
            if (handler != null) handler(null, e);
        }
        #endregion
        //==============================================
    }
}
