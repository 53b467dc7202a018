/*
 * Carries the outcome data of one executed action, set once through the constructor, along with an
 * optional stopwatch for timing it. Every property has a private setter, so values change only
 * through construction. StartStopwatch must run before StopStopwatch to get a real duration;
 * otherwise StopStopwatch returns 0.
 */
using System.Collections.Generic;

namespace Global.ProjectExecutor
{
    using System.Diagnostics;

    public class ActionInfo
    {
        /// <summary>
        /// Null until StartStopwatch runs; StopStopwatch treats null as zero elapsed time.
        /// </summary>
        private System.Diagnostics.Stopwatch _stopwatch;

        public string ActionId { get; private set; }
        public string ActionGroupId { get; private set; }
        public bool IsProducedWarning { get; private set; }
        public bool IsNotNecessarily { get; private set; }
        public bool IsProducedError { get; private set; }
        public string Comment { get; private set; }
        public string UserText { get; private set; }
        public string Output1 { get; private set; }
        public string Output2 { get; private set; }
        /// <summary>
        /// Путь до элемента в IE переводчика
        /// </summary>
        public string[] ElementFinder { get; private set; }

        /// <summary>
        /// Путь до элемента в Intellisearch переводчика
        /// </summary>
        public string[] IntelliSearchElementFinder { get; private set; }

        /// <summary>
        /// Результаты действий 
        /// </summary>
        public SortedList<string,string> Results { get; private set; }

        /// <summary>
        /// Only the first seven arguments are required; the finder paths, outputs and results stay
        /// null when omitted, so readers must check for null.
        /// </summary>
        public ActionInfo(string actionId, string actionGroupId, bool isProducedWarning, bool isNotNecessarily, bool isProducedError, string comment, string userText, 
            string output1 = null, string output2 = null, string[] elementFinder = null, string[] intelliSearchElementFinder = null,
            SortedList<string, string> results = null)
        {
            ActionId = actionId;
            ActionGroupId = actionGroupId;
            IsProducedWarning = isProducedWarning;
            IsNotNecessarily = isNotNecessarily;
            IsProducedError = isProducedError;
            Comment = comment;
            UserText = userText;
            Output1 = output1;
            Output2 = output2;
            ElementFinder = elementFinder;
            IntelliSearchElementFinder = intelliSearchElementFinder;
            Results = results;
        }

        public void StartStopwatch()
        {
            try
            {
                // A new Stopwatch is made on each call, so calling again restarts timing from zero
                // and drops any earlier measurement.
                this._stopwatch = new Stopwatch();

                this._stopwatch.Start();
            }
            catch
            {
                // ignored
            }
        }

        public long StopStopwatch()
        {
            if (this._stopwatch == null)
            {
                return 0;
            }

            try
            {
                // Stopping only while running lets this be called repeatedly; a second call
                // returns the same elapsed milliseconds as the first.
                if (this._stopwatch.IsRunning)
                {
                    this._stopwatch.Stop();
                }

                return this._stopwatch.ElapsedMilliseconds;
            }
            catch
            {
                return 0;
            }
        }
    }
}
