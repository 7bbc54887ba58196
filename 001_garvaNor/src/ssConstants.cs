/*
 * Gathers shared constants: date text and format patterns, a 1900-01-01 empty-date value, button
 * captions, database-kind codes, result and mode codes, and work-item and message status strings.
 * Public const values are copied into calling code at compile time, so changing one means
 * rebuilding every assembly that reads it.
 */
using System;

namespace garvaNor {
  public class ssConstants {
    public const string SH_LOGIN = "sh_users";
    public const string SH_PASSWD = "sh_pass";

    /// <summary>
    /// Day comes first in every pattern except the two Sql ones; under a culture whose date
    /// separator is '/', SqlNullDateTime formatted with ssDateTime24HFormat gives exactly this
    /// text.
    /// </summary>
    public const string ssEmptyDateTime      = "01/01/1900 00:00:00";
    public const string ssDateTime24HFormat  = "dd/MM/yyyy HH:mm:ss";
    public const string ssDateTime12HFormat  = "dd/MM/yyyy hh:mm:ss tt";
    public const string ssEmptyDate          = "01/01/1900";
    public const string ssDateFormat         = "dd/MM/yyyy";
    public const string ssSqlDateFormat      = "yyyy-MM-dd";
    public const string ssSqlDateTimeFormat  = "yyyy-MM-dd HH:mm:ss";

    /// <summary>
    /// DateTime cannot be const, hence static readonly; this is the date value behind the 1900
    /// empty markers above.
    /// </summary>
    public static readonly DateTime SqlNullDateTime = new DateTime(1900, 1, 1, 0, 0, 0);

    /// <summary>
    /// In Windows Forms captions the ampersand marks the next letter as the access key, so
    /// &amp;Save shows Save with S underlined.
    /// </summary>
    internal const string SaveButtonText = "&Save";
    internal const string OkButtonText = "&Ok";
    internal const string CancelButtonText = "&Cancel";
    internal const string DeleteButtonText = "&Delete";
    internal const string NewButtonText = "&New";
    internal const string ExitButtonText = "&Exit";

    /// <summary>
    /// Comma-separated without dots or spaces; splitting on ',' yields Dll and Exe.
    /// </summary>
    internal const string AssemblyExtensions = "Dll,Exe";
    internal const string TorrirelPropertiesCategoryName = "Torrirel";

    public const short MSSQL    = 1;
    public const short MYSQL    = 2;
    public const short ORACLE   = 3;

    /// <summary>
    /// ExecuteNonQueryError, TableCreate and SMTP all equal 0, and other groups overlap too, so a
    /// value alone does not tell its group, and one switch cannot use two as case labels.
    /// </summary>
    public const short ExecuteNonQueryError     = 0;
    public const short TableDrop                = -1;
    public const short TableCreate              = 0;
    public const short TableNothing             = 1;
    public const short TableAlter               = 2;
    public const short SMTP                     = 0;
    public const short MSOUTLOOK                = 1;
    public const short CHILKATBOUNCE            = 2;
    public const short OpenPopBounce            = 3;
    public const short Html2PdfDll              = 1;
    public const short Html2PdfExe              = 2;
    public const short XmlFile                  = 1;
    public const short XmlString                = 2;
    public const string Open                     = "Open";
    public const string NotAlloted               = "Not Alloted";
    public const string Alloted                  = "Alloted";
    public const string WorkInProgress           = "Work In Progress";    
    public const string InHold                   = "In Hold";
    public const string TestingInHold            = "Testing In Hold";
    public const string DevelopmentInHold        = "Development In Hold";
    public const string DevelopmentInProgress    = "Development In Progress";
    public const string Complete                 = "Complete";
    public const string Released                 = "Released";
    public const string Closed                   = "Closed";
    public const string Testing                  = "Testing";
    public const string UnderTesting             = "Under Testing";
    public const string AllotedForTesting        = "Alloted For Testing";
    public const string All                      = "All";
    public const string Default                  = "Default";
    public const string Developed                = "Developed";
    /// <summary>
    /// Email and SMS statuses share the same string values, so only context separates them.
    /// </summary>
    public const string EmailStatusSent          = "05";
    public const string EmailStatusError         = "06";
    public const string SmsStatusSent            = "05";
    public const string SmsStatusError           = "06";
  }
}
