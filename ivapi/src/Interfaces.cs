/*
 * Declares the contract for driving an image viewer from another program, with enums, structs,
 * delegates and interfaces but no behaviour. An IFactory builds the API object for a server and
 * executable; Login returns an ISessionID that is passed to later calls. With a session, a caller
 * opens a study context, gets an IContextID with its Process and window events, and later closes
 * it under a SaveActionList. GetPriorList returns an IStudyList of IStudyInfo records, each
 * holding Param entries.
 */
using System;
using System.Diagnostics;
using System.Collections;

namespace ivapi
{
	#region Comparison enumerations and structures
	public enum EStudyType
	{
		AccessionNumber,
		StudyID
	};
	public enum EStudyPresentation
	{
		ID_PRESENT_WHOLE,
		ID_PRESENT_PRINT_PAGE_ONLY,
		ID_PRESENT_IMAGES_ONLY
	};
	/// <summary>
	/// Pairs an identifier string with an EStudyType that says whether it is an accession number or
	/// a study ID.
	/// </summary>
	public struct StudyID
	{
		public String		ID;
		public EStudyType	Type;
	};
	/// <summary>
	/// Entries of this type form the comparison_list and sl arrays, giving each extra study with
	/// the EStudyPresentation to show it under.
	/// </summary>
	public struct StudyIDPresentation
	{
		public StudyID					id;
		public EStudyPresentation		Presentation;
	};
	#endregion

	public enum ESaveActionID
	{
		ID_CLOSE_OPTION_SAVE_PRESENTATION_STATE,
		ID_CLOSE_OPTION_SAVE_WINDOWS_POSITION,
		ID_CLOSE_OPTION_MARK_STUDY_AS_DICTATED,
		ID_CLOSE_OPTION_MARK_STUDY_AS_REVIEWED,
		ID_CLOSE_OPTION_SAVE_KEY_IMAGES,
		ID_CLOSE_OPTION_SAVE_CREATED_SERIES,
		ID_CLOSE_OPTION_PRINT_KEY_IMAGES,
		ID_CLOSE_OPTION_CLOSE_STUDY_AND_EXIT,
		ID_CLOSE_OPTION_FINISH_UP_IN_THE_BACKGROUND,
		ID_CLOSE_OPTION_LOAD_PRESENTATION_STATE_IN_STARTUP
	}
	public enum EMarkStudyID
	{
		ID_MARK_STUDY_AS_DICTATED,
		ID_MARK_STUDY_AS_REVIEWED,
		ID_UNMARK_STUDY_AS_DICTATED,
		ID_UNMARK_STUDY_AS_REVIEWED
	}

	#region Warnings and Errors

	public enum ErrorType
	{
		ET_UNKNOWN,
		ET_USERNOTFOUND,
		ET_NOSERVERAVAILABLE,
		ET_RESPONSEERROR,
		ET_SESSIONNOTVALID,
		ET_CANNOTOPENPROCESS,
		ET_PROCESSREADONLY,
		ET_PROCESSISNULL,
		ET_PRIORLISTPARSE,
		ET_PRIORLISTEMPTY,
		ET_FILEMAPINGERROR,
		ET_ERROR_IN_PARAMETERS,
		ET_STUDY_NOT_FOUND,
		ET_CDIMPORT_NOT_FOUND,
		ET_DICOM_IMPORT_NOT_FOUND
	}
	#endregion

	#region Delegate declarations
	public delegate void OnWindowMessage(IContextID context, System.IntPtr WParam);
	public delegate void OnWindowCommand(IContextID context);
	#endregion

	#region Main Interfaces
	public interface IFactory
	{
		ISelvatiaViewerAPI CreateSelvatiaViewerAPI(String server, String executable);
	}

	public interface ISelvatiaViewerAPI
	{
		ISessionID Login(String userName, String password, String intitution);
		void Logout(ISessionID session);

		/// <summary>
		/// Its signature matches OpenStudyContext except for the extra languageID argument.
		/// </summary>
		IContextID OpenStudyContext(ISessionID session, ivapi.StudyID study, ivapi.StudyIDPresentation[] comparison_list, bool in_focus, bool on_right);
		IContextID OpenStudyContextEx(ISessionID session, ivapi.StudyID study, ivapi.StudyIDPresentation[] comparison_list, bool in_focus, bool on_right, int languageID);
		/// <summary>
		/// The SaveActionList's enabled entries choose the steps for the close; the same pair of
		/// arguments appears on IContextID.Close.
		/// </summary>
		void CloseStudyContext(ISessionID session, IContextID context, SaveActionList list, bool asDone);
		void StudyContextInFocus(IContextID context, ISessionID session);
		void SwapPanes(IContextID context);
		IStudyList GetPriorList(ISessionID session, ivapi.StudyID study);

		void DisplayStudy(ISessionID session, IContextID context, StudyIDPresentation[] sl, bool on_right);
		void MarkStudy(ISessionID session, ivapi.StudyID study, EMarkStudyID mark);
		void change_server_ip(System.String new_ip);

		void SetParameter(String ParameterName, String ParamaterValue);
		String GetParameter(String ParameterName);
		void CDImport();
		void DicomImport();

		/// <summary>
		/// The events use the two delegates: OnWindowMessage passes the context plus a WParam
		/// pointer, OnWindowCommand only the context; IContextID declares the same five events.
		/// </summary>
		event OnWindowMessage OnFocus;
		event OnWindowCommand OnStarted;
		event OnWindowMessage OnClose;
		event OnWindowCommand OnRegistered;
		event OnWindowMessage OnMessage;
	};

	public interface ISessionID
	{
		String ID {get;}
		String ExID	{get;}
		bool Valid();
		String SessionEx();
	};

	public interface IStudyInfo
	{
		/// <summary>
		/// Params can be reached by position or by a string key.
		/// </summary>
		Param this[int index] {get;}
		Param this[String key] {get;}
		void AddParam(Param p);
		void RemoveParam(Param p);
	};

	public interface IStudyList : IList
	{
		/// <summary>
		/// This typed indexer hides the object-typed one from IList, so code holding the list as a
		/// plain IList gets object back and must cast.
		/// </summary>
		IStudyInfo this[int index] {get;}
		IStudyInfo AddStudy();
		void RemoveStudy(IStudyInfo si);
	};

	public interface IContextID
	{
		Process ContextProcess {get;}
		void Focus();
		void Close(SaveActionList list, bool asDone);
		void SwapPanes();
		event OnWindowMessage OnFocus;
		event OnWindowCommand OnStarted;
		event OnWindowMessage OnClose;
		event OnWindowCommand OnRegistered;
		event OnWindowMessage OnMessage;
	};
	#endregion

	/// <summary>
	/// val is typed Object, so readers must cast it to the type they expect.
	/// </summary>
	public class Param
	{
		public Object	val;
		public String	name;
	};
}
