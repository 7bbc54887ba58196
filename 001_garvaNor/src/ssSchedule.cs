/*
 * Event argument types that pass a schedule's id and progress, or the result of a URL task or an
 * interop task, to event handlers.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace garvaNor
{
    public class ssScheduleStatusEventArgs : EventArgs
    {
        public string cScheduleId = "";
        public string cStatus = "";
        /// <summary>
        /// Both lists start empty and grow through AddTaskStatus or through direct access to these
        /// public fields.
        /// </summary>
        public List<ssTaskStatus> lstTaskCurentStatus = new List<ssTaskStatus>();
        public List<ssTaskStatus> lstTaskOverallStatus = new List<ssTaskStatus>();
        public int nThreadIndex;

        /// <summary>
        /// Adds a description/value pair to the current-status list, or to the overall-status list
        /// when lCurrent is false.
        /// </summary>
        public void AddTaskStatus(string cDespription, string cValue, bool lCurrent = true)
        {
            ssTaskStatus oTaskStatus = new ssTaskStatus() { cDespription = cDespription, cValue = cValue };

            if (lCurrent)
            {
                lstTaskCurentStatus.Add(oTaskStatus);
            }
            else
            {
                lstTaskOverallStatus.Add(oTaskStatus);
            }
        }
    }
    public class ssTaskStatus
    {
        public string cDespription = "";
        public string cValue = "";
    }
    public class ssUrlTaskEventArgs : EventArgs
    {
        public string cScheduleId = "";
        public Status eStatus = Status.Success;

        public string ResponseMsg = "";

        public enum Status { Failure, Success }
    }
    public class ssInteropTaskEventArgs:EventArgs
    {
        public string cScheduleId = "";
        public Status eStatus = Status.Success;
        public string ResponseMsg = "";

        public int nFoxComId = 0;

        public enum Status { Failure, Success }
    }
}
