/*
 * Declares the contract for a scheduled task: callers set its identity, the admin and mail
 * database names, the server and connection, and can call Setup, RunTask or TestTask, then read
 * IsSuccess and cErrorMsg.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace garvaNor
{
    public interface IssTask
    {
        String cTaskId { get; set; }
        Boolean IsSuccess { get; }
        String cErrorMsg { get; }
        String cAdminDatabase { get; set; }
        String cMailDatabase { get; set; }
        String cServerName { get; set; }
        SqlConnection oConnection { get; set; }
        Object MainWindow { get; set; }

        void Setup();
        void RunTask();
        void TestTask();
        void Notify(ssScheduleStatusEventArgs e);
    }
}
