/*
 * Declares the contract for a task driven by a URL. It has the same connection, date-window,
 * parameter and retry properties as the interop task contract, and adds cBaseUrl, cUrlTaskId and
 * cUrl. It offers TestTask next to Setup and RunTask.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace garvaNor
{
    public interface IssUrlTask
    {
        String cTaskId { get; set; }
        Boolean IsSuccess { get; }
        String cErrorMsg { get; }

        String cAdminDatabase { get; set; }
        String cServerName { get; set; }
        SqlConnection oConnection { get; set; }
        Object MainWindow { get; set; }

        String cBaseUrl { get; set; }
        String cFromDateTime { get; set; }
        String cToDateTime { get; set; }
        String cUrlTaskId { get; set; }
        String cUrlParams { get; set; }
        String cSysParams { get; set; }
        String cUrl { get; set; }

        /// <summary>
        /// This contract gives no units or defaults for IsAsync or the retry fields; each
        /// implementation decides how they are applied.
        /// </summary>
        Boolean IsAsync { get; set; }
        Boolean lKeepTrying { get; set; }
        Int32 nTryGap { get; set; }
        Int32 nTryTimes { get; set; }

        void Setup();
        void RunTask();
        void TestTask();
        void Notify(ssUrlTaskEventArgs e);
    }
}
