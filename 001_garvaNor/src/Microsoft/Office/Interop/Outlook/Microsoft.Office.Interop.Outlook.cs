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
}
#pragma warning restore 1591
