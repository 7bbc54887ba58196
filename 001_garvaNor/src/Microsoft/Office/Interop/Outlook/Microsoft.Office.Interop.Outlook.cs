#pragma warning disable 1591

namespace Microsoft.Office.Interop.Outlook
{

    #region OlDefaultFolders
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlDefaultFolders")]
    public enum OlDefaultFolders
    {

        // OlDefaultFolders
        olFolderDeletedItems = 3,

        // OlDefaultFolders
        olFolderOutbox = 4,

        // OlDefaultFolders
        olFolderSentMail = 5,

        // OlDefaultFolders
        olFolderInbox = 6,

        // OlDefaultFolders
        olFolderCalendar = 9,

        // OlDefaultFolders
        olFolderContacts = 10,

        // OlDefaultFolders
        olFolderJournal = 11,

        // OlDefaultFolders
        olFolderNotes = 12,

        // OlDefaultFolders
        olFolderTasks = 13,

        // OlDefaultFolders
        olFolderDrafts = 16,

        // OlDefaultFolders
        olPublicFoldersAllPublicFolders = 18,

        // OlDefaultFolders
        olFolderConflicts = 19,

        // OlDefaultFolders
        olFolderSyncIssues = 20,

        // OlDefaultFolders
        olFolderLocalFailures = 21,

        // OlDefaultFolders
        olFolderServerFailures = 22,

        // OlDefaultFolders
        olFolderJunk = 23,

        // OlDefaultFolders
        olFolderRssFeeds = 25,

        // OlDefaultFolders
        olFolderToDo = 28,

        // OlDefaultFolders
        olFolderManagedEmail = 29,

        // OlDefaultFolders
        olFolderSuggestedContacts = 30,
    }
    #endregion

    #region OlInspectorClose
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlInspectorClose")]
    public enum OlInspectorClose
    {

        // OlInspectorClose
        olSave = 0,

        // OlInspectorClose
        olDiscard = 1,

        // OlInspectorClose
        olPromptForSave = 2,
    }
    #endregion

    #region  OlItemType
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlItemType")]
    public enum OlItemType
    {

        // OlItemType
        olMailItem = 0,

        // OlItemType
        olAppointmentItem = 1,

        // OlItemType
        olContactItem = 2,

        // OlItemType
        olTaskItem = 3,

        // OlItemType
        olJournalItem = 4,

        // OlItemType
        olNoteItem = 5,

        // OlItemType
        olPostItem = 6,

        // OlItemType
        olDistributionListItem = 7,

        // OlItemType
        olMobileItemSMS = 11,

        // OlItemType
        olMobileItemMMS = 12,
    }
    #endregion

    #region _Application
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("00063001-0000-0000-C000-000000000046")]
    public interface _Application
    {

        // _Application
        [System.Runtime.InteropServices.DispIdAttribute(266)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        object CreateItem([System.Runtime.InteropServices.In()] OlItemType ItemType);

        // _Application
        [System.Runtime.InteropServices.DispIdAttribute(267)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        object CreateItemFromTemplate([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string TemplatePath, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct), System.Runtime.InteropServices.Optional()] object InFolder);

        // _Application
        [System.Runtime.InteropServices.DispIdAttribute(272)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        NameSpace GetNamespace([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Type);
    }
    #endregion

    #region _Folders
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("00063040-0000-0000-C000-000000000046")]
    public interface _Folders : System.Collections.IEnumerable
    {

        // _Folders
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        MAPIFolder this[[System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Index]
        {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }

        // _Folders
        [System.Runtime.InteropServices.DispIdAttribute(95)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        MAPIFolder Add([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct), System.Runtime.InteropServices.Optional()] object Type);
    }
    #endregion

    // ---------------------------------------------------------------------------------------
    // Stand-in for the rest of the Outlook interop assembly (Microsoft.Office.Interop.Outlook,
    // the Office primary interop assembly for Outlook's COM object model). There is no COM and
    // no Outlook under Mono, so these are plain interfaces that only let the callers compile:
    // ssMail.SendMailViaOutlook, ssDigitMail and ssFunctions.GetOutlook. They carry only the
    // members those callers use. At run time the COM activation of Outlook in those callers
    // fails as on a machine without Outlook (no class is registered for the CLSID: a COMException
    // that they catch), and ssMail reports that as a send error.
    // ---------------------------------------------------------------------------------------

    #region OutlookNotInstalled
    /// <summary>
    /// Outlook's class id as Type.GetTypeFromCLSID gives it where Outlook is missing: creating it fails with
    /// REGDB_E_CLASSNOTREG. Mono makes a COM type for any class id and aborts the whole process when its
    /// activation fails, so this module's start hands Mono this type for Outlook's class id instead (on
    /// .NET Framework the field is missing and real COM runs).
    /// </summary>
    sealed class OutlookNotInstalled : System.Reflection.TypeDelegator
    {
        const string Clsid = "0006F03A-0000-0000-C000-000000000046";

        OutlookNotInstalled() : base(typeof(Application)) { }

        public override System.Type UnderlyingSystemType => throw new System.Runtime.InteropServices.COMException(
            "Retrieving the COM class factory for component with CLSID {" + Clsid + "} failed due to the following error: 80040154 Class not registered (Microsoft Outlook is not installed on this machine).",
            unchecked((int)0x80040154));

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            var field = System.Type.GetType("System.RuntimeType").GetField("clsid_types", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            if (field == null) return;
            var types = (System.Collections.Generic.Dictionary<System.Guid, System.Type>)field.GetValue(null) ?? new System.Collections.Generic.Dictionary<System.Guid, System.Type>();
            types[new System.Guid(Clsid)] = new OutlookNotInstalled();
            field.SetValue(null, types);
        }
    }
    #endregion

    #region OlAttachmentType
    /// <summary>How an attachment is added to an item (olByValue embeds a copy of the file).</summary>
    public enum OlAttachmentType
    {
        olByValue = 1,
        olByReference = 4,
        olEmbeddeditem = 5,
        olOLE = 6,
    }
    #endregion

    #region Application
    /// <summary>The Outlook application object (a running Outlook, reached through COM).</summary>
    public interface Application : _Application
    {
    }
    #endregion

    #region NameSpace
    /// <summary>A message store root ("MAPI").</summary>
    public interface _NameSpace
    {
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
    }

    public interface NameSpace : _NameSpace
    {
    }
    #endregion

    #region MAPIFolder
    /// <summary>A folder of a message store.</summary>
    public interface MAPIFolder
    {
    }
    #endregion

    #region MailItem
    /// <summary>An e-mail message.</summary>
    public interface _MailItem
    {
        string To { get; set; }
        string CC { get; set; }
        string Subject { get; set; }
        string HTMLBody { get; set; }
        Attachments Attachments { get; }
        void Close(OlInspectorClose SaveMode);
        void Send();
    }

    public interface MailItem : _MailItem
    {
    }
    #endregion

    #region Attachments
    /// <summary>One file attached to an item.</summary>
    public interface Attachment
    {
    }

    /// <summary>The attachments of an item.</summary>
    public interface Attachments : System.Collections.IEnumerable
    {
        Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null);
    }
    #endregion
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Marks a method that runs when the module is loaded (C# 9; .NET Framework 4.8 lacks the attribute).</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
#pragma warning restore 1591
