/*
 * Declares the part of Word's COM object model needed to create or open documents, walk the
 * stories of a document, search and replace text, and reach text inside shapes. Control passes
 * from a Range to its Find. Find's Text, Replacement.Text and Wrap are set, then Execute runs.
 * Shape text is reached through Range.ShapeRange, then each Shape's TextFrame and its TextRange,
 * which is again a Range. The members have no managed bodies: the runtime forwards each call to
 * the Word object behind the interface, and the enums carry Word's own integer constants.
 */
namespace Microsoft.Office.Interop.Word {
	/// <summary>
	/// ComImport with this Guid binds the interface to Word's Documents interface. TypeIdentifier
	/// lets the runtime treat it as the same type as any other declaration with the same Guid, so
	/// Word objects can be cast to it without a separate interop assembly.
	/// </summary>
	[global::System.Runtime.InteropServices.ComImport, global::System.Runtime.InteropServices.Guid("0002096C-0000-0000-C000-000000000046"), global::System.Runtime.InteropServices.TypeIdentifier]
	[global::System.Reflection.DefaultMember("Item")]
	public interface Documents : global::System.Collections.IEnumerable {
		/// <summary>
		/// Creates a new document. Every argument is an optional VARIANT passed by reference. C#
		/// fills an omitted argument with System.Reflection.Missing.Value, and Word then applies
		/// its own default for it.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(14)]
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		Document Add([global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object Template, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object NewTemplate, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object DocumentType, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object Visible);

		/// <summary>
		/// Opens a file and returns its Document; only FileName is required. Each argument crosses
		/// as a VARIANT, so a value Word cannot use for that argument is rejected at run time by an
		/// exception from the COM call, not at compile time.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(19)]
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		Document Open([global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object FileName, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object ConfirmConversions, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object ReadOnly, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object AddToRecentFiles, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object PasswordDocument, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object PasswordTemplate, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object Revert, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object WritePasswordDocument, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object WritePasswordTemplate, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object Format, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object Encoding, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object Visible, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object OpenAndRepair, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object DocumentDirection, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object NoEncodingDialog, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object XMLTransform);
	}
	/// <summary>
	/// Word reads the properties set here for any Execute argument left missing, so one Find can be
	/// configured once and then executed.
	/// </summary>
	[global::System.Runtime.InteropServices.ComImport, global::System.Runtime.InteropServices.Guid("000209B0-0000-0000-C000-000000000046"), global::System.Runtime.InteropServices.TypeIdentifier]
	public interface Find {
		/// <summary>
		/// Text to search for, the same as passing FindText to Execute. Get and set share DispId 22
		/// because COM dispatches a property's get and put under one id with different invoke
		/// flags.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(22)]
		string Text {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(22)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			get;
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(22)]
			[param: global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			set;
		}

		/// <summary>
		/// Gives the Replacement whose Text is written over each match when Execute runs with a
		/// Replace value other than wdReplaceNone.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(25)]
		Replacement Replacement {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(25)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Takes a WdFindWrap value. On a Range, wdFindStop keeps the search inside the range,
		/// while wdFindContinue lets it run on past the range's end.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(27)]
		WdFindWrap Wrap {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(27)]
			get;
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(27)]
			[param: global::System.Runtime.InteropServices.In]
			set;
		}

		/// <summary>
		/// Drops formatting criteria so Execute matches on text alone; otherwise formatting set by
		/// an earlier search on this Find would still restrict matches. Call it before Execute,
		/// along with Replacement.ClearFormatting, when only text is replaced.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(31)]
		void ClearFormatting();
		/// <summary>
		/// Runs the search and, if Replace asks for it, the replacement; returns true when a match
		/// was found. Arguments passed as Missing.Value fall back to the Find's own properties.
		/// Replace takes a WdReplace value and Wrap a WdFindWrap value, each boxed into the
		/// VARIANT. Example: FindText "{date}", ReplaceWith "today", Replace wdReplaceAll (2)
		/// rewrites every occurrence in one call. Without a replacement, a successful search
		/// narrows the Range to the found text.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(444)]
		bool Execute([global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object FindText, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object MatchCase, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object MatchWholeWord, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object MatchWildcards, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object MatchSoundsLike, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object MatchAllWordForms, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object Forward, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object Wrap, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object Format, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object ReplaceWith, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object Replace, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object MatchKashida, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object MatchDiacritics, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object MatchAlefHamza, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.Optional, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] ref object MatchControl);
	}
	/// <summary>
	/// A span of document text and the hub the other interfaces lead back to: Find searches it,
	/// ShapeRange lists its shapes, and NextStoryRange walks the linked parts of its story.
	/// DefaultMember Text makes a late-bound read of the object yield its text.
	/// </summary>
	[global::System.Runtime.InteropServices.ComImport, global::System.Runtime.InteropServices.Guid("0002095E-0000-0000-C000-000000000046"), global::System.Reflection.DefaultMember("Text"), global::System.Runtime.InteropServices.TypeIdentifier]
	public interface Range {
		/// <summary>
		/// DispId 0 marks Text as the COM default value. Setting it replaces the whole range's
		/// contents with the string.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(0)]
		string Text {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(0)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			get;
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(0)]
			[param: global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			set;
		}

		/// <summary>
		/// Searching through this Find confines the search to this range, subject to Wrap; this is
		/// how one story is searched at a time.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(262)]
		Find Find {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(262)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Shapes anchored in this range. Their text is not part of this range's Text, so it is
		/// reached through each Shape's TextFrame.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(311)]
		ShapeRange ShapeRange {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(311)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Next linked range of the same story type, such as the same header in the next section.
		/// Word returns null when there is none, so a loop follows this property until null to
		/// reach every part of a story.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(320)]
		Range NextStoryRange {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(320)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Puts the contents on the system clipboard, which every program shares. Copy followed by
		/// Paste therefore depends on nothing else writing to the clipboard between the two calls.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(120)]
		void Copy();
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(121)]
		void Paste();
	}
	/// <summary>
	/// Describes what Execute writes in place of each match. Here it is reached only through
	/// Find.Replacement, and its settings stay on that Find for later Execute calls.
	/// </summary>
	[global::System.Runtime.InteropServices.ComImport, global::System.Runtime.InteropServices.Guid("000209B1-0000-0000-C000-000000000046"), global::System.Runtime.InteropServices.TypeIdentifier]
	public interface Replacement {
		/// <summary>
		/// Replacement text, used when Execute runs with ReplaceWith missing; get and set share
		/// DispId 15.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(15)]
		string Text {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(15)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			get;
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(15)]
			[param: global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
			set;
		}

		/// <summary>
		/// Clears replacement formatting so only the text changes; otherwise formatting left from
		/// an earlier replace is applied to each new replacement.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(20)]
		void ClearFormatting();
	}
	[global::System.Runtime.InteropServices.ComImport, global::System.Runtime.InteropServices.Guid("000209A0-0000-0000-C000-000000000046"), global::System.Runtime.InteropServices.TypeIdentifier]
	public interface Shape {
		/// <summary>
		/// Check HasText on the returned frame before using TextRange, to skip shapes that hold no
		/// text.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(121)]
		TextFrame TextFrame {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(121)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
			get;
		}

	}
	/// <summary>
	/// Reached from Range.ShapeRange. foreach over it yields each shape as object, to be cast to
	/// Shape.
	/// </summary>
	[global::System.Runtime.InteropServices.ComImport, global::System.Runtime.InteropServices.Guid("000209B5-0000-0000-C000-000000000046"), global::System.Runtime.InteropServices.TypeIdentifier]
	[global::System.Reflection.DefaultMember("Item")]
	public interface ShapeRange : global::System.Collections.IEnumerable {
		[global::System.Runtime.InteropServices.DispId(2)]
		int Count {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(2)]
			get;
		}

		/// <summary>
		/// DispId -4 is COM's standard enumerator id. The custom marshaler wraps Word's
		/// IEnumVARIANT as an IEnumerator, which is what makes foreach work here.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(-4)]
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		global::System.Collections.IEnumerator GetEnumerator();
	}
	/// <summary>
	/// Enumerating yields the first range of each story the document has, and the indexer picks one
	/// story by type. Together with Range.NextStoryRange this reaches every part of every story.
	/// </summary>
	[global::System.Runtime.InteropServices.ComImport, global::System.Runtime.InteropServices.Guid("0002098C-0000-0000-C000-000000000046"), global::System.Runtime.InteropServices.TypeIdentifier]
	public interface StoryRanges : global::System.Collections.IEnumerable {
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(-4)]
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		global::System.Collections.IEnumerator GetEnumerator();
		/// <summary>
		/// Default indexer that sends the WdStoryType as its integer, e.g. wdPrimaryHeaderStory as
		/// 7. Asking for a story the document lacks fails in Word with a COM error.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(0)]
		Range this[[global::System.Runtime.InteropServices.In] WdStoryType Index] {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(0)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
			get;
		}

	}
	[global::System.Runtime.InteropServices.ComImport, global::System.Runtime.InteropServices.Guid("000209B2-0000-0000-C000-000000000046"), global::System.Runtime.InteropServices.TypeIdentifier]
	public interface TextFrame {
		/// <summary>
		/// Text inside the frame as a Range, so Find, Text, Copy and Paste work on it as on any
		/// other range.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(1001)]
		Range TextRange {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(1001)]
			[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// An int rather than a bool because Office returns a tri-state value: true arrives as -1
		/// and false as 0. Test for nonzero, not for 1.
		/// </summary>
		[global::System.Runtime.InteropServices.DispId(5008)]
		int HasText {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall), global::System.Runtime.InteropServices.DispId(5008)]
			get;
		}

	}
	/// <summary>
	/// Each enum's TypeIdentifier names Word's type library id and the enum's full name, so the
	/// runtime treats it as Word's own enum. Member values must equal Word's constants because they
	/// cross as plain integers. This one picks the bookmarks an export creates: none, from
	/// headings, or from Word bookmarks.
	/// </summary>
	[global::System.Runtime.InteropServices.Guid("42A64EC8-BC68-3DBC-8BF0-58A8CBA4AB3E"), global::System.Runtime.InteropServices.TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdExportCreateBookmarks")]
	public enum WdExportCreateBookmarks : int {
        wdExportCreateNoBookmarks = 0,
        wdExportCreateHeadingBookmarks = 1,
		wdExportCreateWordBookmarks = 2
    }
	/// <summary>
	/// Both values are explicit because these constants don't start at zero; keep them as written
	/// when editing.
	/// </summary>
	[global::System.Runtime.InteropServices.Guid("5D7E6F43-3E57-353C-95E1-52E9783BE2BE"), global::System.Runtime.InteropServices.TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdExportFormat")]
	public enum WdExportFormat : int {
		wdExportFormatPDF = 17,
        wdExportFormatXPS = 18
    }
	/// <summary>
	/// The gap between 0 and 7 means both members need explicit values.
	/// </summary>
	[global::System.Runtime.InteropServices.Guid("D67854FC-9A45-33F6-A4D3-DC0002A53CE9"), global::System.Runtime.InteropServices.TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdExportItem")]
	public enum WdExportItem : int {
		wdExportDocumentContent = 0,
		wdExportDocumentWithMarkup = 7
	}
	[global::System.Runtime.InteropServices.Guid("147553BC-4DC5-3681-A445-D1C4BEA414AD"), global::System.Runtime.InteropServices.TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdExportOptimizeFor")]
	public enum WdExportOptimizeFor : int {
		wdExportOptimizeForPrint,
		wdExportOptimizeForOnScreen
	}
	/// <summary>
	/// Implicit values 0 to 3 in declaration order, so wdExportFromTo is 3; reordering members
	/// changes what Word receives.
	/// </summary>
	[global::System.Runtime.InteropServices.Guid("20D65698-7CDC-3A68-A83D-D52A76FEA1A4"), global::System.Runtime.InteropServices.TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdExportRange")]
	public enum WdExportRange : int {
		wdExportAllDocument,
		wdExportSelection,
		wdExportCurrentPage,
		wdExportFromTo
	}
	/// <summary>
	/// wdFindStop is 0, wdFindContinue 1 and wdFindAsk 2; set through Find.Wrap or Execute's Wrap
	/// argument.
	/// </summary>
	[global::System.Runtime.InteropServices.Guid("AF00A39F-BCAC-333A-9A95-32724B7057C3"), global::System.Runtime.InteropServices.TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdFindWrap")]
	public enum WdFindWrap : int {
		wdFindStop,
		wdFindContinue,
		wdFindAsk
    }
	/// <summary>
	/// Execute's Replace argument: wdReplaceNone (0) only searches, wdReplaceOne (1) replaces the
	/// first match, and wdReplaceAll (2) replaces every match.
	/// </summary>
	[global::System.Runtime.InteropServices.Guid("739A8B0A-D71D-3C99-84FF-1E3440263312"), global::System.Runtime.InteropServices.TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdReplace")]
	public enum WdReplace : int {
		wdReplaceNone,
		wdReplaceOne,
		wdReplaceAll
	}
	/// <summary>
	/// Only the first member has an explicit value, and the rest count up by one: wdFootnotesStory
	/// is 2, wdPrimaryHeaderStory 7 and wdEndnoteContinuationNoticeStory 17. Adding or removing a
	/// member in the middle would shift every later value away from Word's.
	/// </summary>
	[global::System.Runtime.InteropServices.Guid("28594D1A-A83A-3372-A275-C1700CFB7D42"), global::System.Runtime.InteropServices.TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdStoryType")]
	public enum WdStoryType : int {
		wdMainTextStory = 1,
		wdFootnotesStory,
		wdEndnotesStory,
		wdCommentsStory,
		wdTextFrameStory,
		wdEvenPagesHeaderStory,
		wdPrimaryHeaderStory,
		wdEvenPagesFooterStory,
		wdPrimaryFooterStory,
		wdFirstPageHeaderStory,
		wdFirstPageFooterStory,
		wdFootnoteSeparatorStory,
		wdFootnoteContinuationSeparatorStory,
		wdFootnoteContinuationNoticeStory,
		wdEndnoteSeparatorStory,
		wdEndnoteContinuationSeparatorStory,
		wdEndnoteContinuationNoticeStory
	}
}
