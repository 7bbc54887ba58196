/*
 * Declares the contract for an interop task, which is configured entirely through properties: a
 * task id, server, database and connection, a main window, a from/to date-time window, parameter
 * strings and retry settings. It exposes Setup, RunTask and Notify, and callers read the outcome
 * through IsSuccess and cErrorMsg.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace garvaNor
{
    public interface IssInteropTask
    {
        String cTaskId { get; set; }
        /// <summary>
        /// Read-only through this interface, so only the implementing task can record success or an
        /// error.
        /// </summary>
        Boolean IsSuccess { get; }
        String cErrorMsg { get; }

        String cAdminDatabase { get; set; }
        String cServerName { get; set; }
        SqlConnection oConnection { get; set; }
        Object MainWindow { get; set; }

        String cFromDateTime { get; set; }
        String cToDateTime { get; set; }
        String cInteropTaskId { get; set; }
        String cUrlParams { get; set; }
        String cSysParams { get; set; }

        Boolean IsAsync { get; set; }
        Boolean lKeepTrying { get; set; }
        Int32 nTryGap { get; set; }
        Int32 nTryTimes { get; set; }

        void Setup();
        void RunTask();
        void Notify(ssInteropTaskEventArgs e);
    }
}
