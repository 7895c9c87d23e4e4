/*
 * Implements the viewer API against an HTTP server and a separate viewer executable. Login sends
 * the credentials over HTTP and returns a SessionID built from the server's session headers; later
 * calls pass that session, and its SessionEx text is appended to every server URL.
 * OpenStudyContextEx builds the viewer command line from the server, the session, the user name
 * stored by Login and the options stored by SetParameter, then starts the process. Each started
 * context is kept in m_Viewers until it reports closing, and its events are relayed to this
 * object's subscribers. Study lookups, prior lists and study marks go through WebResponse, which
 * turns error headers into IVAPIException.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;
using System.Collections;

namespace ivapiimpl
{
	/// <summary>
	/// Keeps per-instance state: the server address, the viewer options, the list of open viewer
	/// contexts and the relayed event handlers. Setting options with SetParameter and calling Login
	/// before OpenStudyContextEx both change the command line the viewer receives.
	/// </summary>
	internal class SelvatiaViewerAPI : ivapi.ISelvatiaViewerAPI
	{
		public SelvatiaViewerAPI ( string server , string viewer_executable )
		{
			string _msg_ = "SelvatiaViewerAPI - c'tor: " + server + " " + viewer_executable + "\n";
			Trace.WriteLine(_msg_);
			m_Viewers = new ArrayList();
			m_Server = server;
			m_ViewerExecutable = viewer_executable;
			m_bRTI = false;
			m_UserName = "";
		}

		public event ivapi.OnWindowCommand OnRegistered
		{
			// Synchronized accessors lock on this instance, so subscribing and unsubscribing from
			// several threads do not lose handlers.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				m_OnRegistered += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				m_OnRegistered -= value;
			}
		}
	
		public event ivapi.OnWindowCommand OnStarted
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				m_OnStarted += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				m_OnStarted -= value;
			}
		}
	
		public event ivapi.OnWindowMessage OnFocus
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				m_OnFocus += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				m_OnFocus -= value;
			}
		}
	
		public event ivapi.OnWindowMessage OnClose
		{
			// Public OnClose is backed by m_OnContextClose, which Context_OnClose raises after the
			// context has been dropped from m_Viewers.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				m_OnContextClose += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				m_OnContextClose -= value;
			}
		}
	
		public event ivapi.OnWindowMessage OnMessage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				m_OnMessage += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				m_OnMessage -= value;
			}
		}
	
		/// <summary>
		/// Sends one GET to getoncall and reads only response headers: an error header raises an
		/// IVAPIException, otherwise sessionId and exid become the returned session.
		/// </summary>
		public ivapi.ISessionID Login( string Name , string Password , string Institution )
		{
			string _msg_ = "SelvatiaViewerAPI - Login:  name=" + Name + " pswd=***" + " institution=" + Institution   + "\n";
			Trace.WriteLine(_msg_);

			string _cgi_ = "GET";
			// Each value is percent-escaped, so characters such as '&' or '=' in a password do not
			// split the query; time is always sent as 0.
			string _url_ =
				"http://" +
				m_Server +
				"/getoncall?login=" + Uri.EscapeDataString(Name) + "&password=" + Uri.EscapeDataString(Password) + "&institution=" + Uri.EscapeDataString(Institution) + "&time=0";

			// Stored before the request, so the name remains set even when the login then throws;
			// OpenStudyContextEx sends it as /login.
			m_UserName = Name;

			NameValueCollection _headers_ = new NameValueCollection();

			HttpBaseClass _client_ = new HttpBaseClass("", "", "" , 443, "");
			HttpWebRequest _webRequest_ = null;
			HttpWebResponse _webResponse_ = null;
			try
			{
				_webRequest_ = _client_.CreateWebRequest(_url_, _headers_,
					_cgi_, true);

				_webResponse_ = (HttpWebResponse)_webRequest_.GetResponse();
				// Only headers are read afterwards, so the body stream is closed at once.
				_webResponse_.Close();
			}
			catch (WebException _e_)
			{
				// A connection failure or an HTTP error status reaches here as WebException and is
				// reported as no server available.
				throw new IVAPIException(ivapi.ErrorType.ET_NOSERVERAVAILABLE , "Web Exception" , _e_);
			}

			// An error is detected only when the first header's key contains "error_code"; its
			// value (index 0) is the code and the next header (index 1) the message.
			if (_webResponse_.Headers.GetKey(0).IndexOf("error_code") != -1)
			{
				_client_ = null;
				int _a_ = 0;
				try
				{
					_a_ = int.Parse(_webResponse_.Headers.Get(0));
				}
				catch (Exception _e_)
				{
					// A code that is not an integer still fails the login, with the parse error
					// kept as the inner exception.
					throw new IVAPIException(ivapi.ErrorType.ET_USERNOTFOUND , "#" + _webResponse_.Headers.Get(0) + " " + _webResponse_.Headers.Get(1) , _e_);
				}

				switch (_a_)
				{
					// Code 14 maps to ET_RESPONSEERROR; every other numeric code, for example 3,
					// maps to ET_USERNOTFOUND.
					case 14:
						throw new IVAPIException(ivapi.ErrorType.ET_RESPONSEERROR , "#" + _webResponse_.Headers.Get(0) + " " + _webResponse_.Headers.Get(1));

					default:
						throw new IVAPIException(ivapi.ErrorType.ET_USERNOTFOUND , "#" + _webResponse_.Headers.Get(0) + " " + _webResponse_.Headers.Get(1));
				}
			}

			SessionID _sessionID_ = new SessionID();
			// A missing header gives null here, which replaces the empty strings set by the
			// SessionID constructor and is rejected just below.
			_sessionID_.ID = _webResponse_.Headers["sessionId"];
			_sessionID_.ExID = _webResponse_.Headers["exid"];

			if (_sessionID_.ID == null)
			{
				throw new IVAPIException(ivapi.ErrorType.ET_USERNOTFOUND , "# null session ID");
			}

			if (_sessionID_.ExID == null)
			{
				throw new IVAPIException(ivapi.ErrorType.ET_USERNOTFOUND, "# null session ExID");
			}

			_client_ = null;

			return _sessionID_;
		}

		/// <summary>
		/// Language 0 means no /language switch is added, so the viewer picks its own.
		/// </summary>
		public ivapi.IContextID OpenStudyContext( ivapi.ISessionID session , ivapi.StudyID study , ivapi.StudyIDPresentation [ ] comparison_list, bool in_focus, bool on_right )
		{
			return this.OpenStudyContextEx ( session, study, comparison_list, in_focus, on_right, 0 );
		}

		/// <summary>
		/// Builds the viewer command line, starts the viewer process, tracks and wires the new
		/// context, then waits for the viewer's first command before returning.
		/// </summary>
		public ivapi.IContextID OpenStudyContextEx( ivapi.ISessionID session , ivapi.StudyID study , ivapi.StudyIDPresentation [ ] comparison_list, bool in_focus, bool on_right, int languageID )
		{
			string _focus_	 = (in_focus)	? "true"	: "false";
			string _on_right_= (on_right)	? "true"	: "false";
			{
				string _msg_ = "SelvatiaViewerAPI - OpenStudyContext: session=" + session.ID + " study=" + study.ID + " in_focus=" + _focus_ + " on_right=" + _on_right_ + "\n";
				Trace.WriteLine(_msg_);
			}


			// Rejects a session whose ID or ExID is empty before any study lookup or server call.
			if (! session.Valid())
			{
				throw new IVAPIException(ivapi.ErrorType.ET_SESSIONNOTVALID , "Session not valid");
			}

			// Resolving the main study here throws ET_STUDY_NOT_FOUND before the process is built;
			// the comparison text is then reset to a single space before the priors are appended.
			String comparison = " " + this.StudyId2Id ( session, study );
			comparison = " ";
			
			// comparison_list must not be null; entries with an empty ID are skipped, and each
			// other entry is resolved, which may cost one server call for an accession number.
			for ( int i=0; i<comparison_list.Length; i++ )
			{
				if ( comparison_list[i].id.ID.Length > 0 )
				{
					String cmp_id = this.StudyId2Id ( session, comparison_list[i].id );
					comparison += " " + cmp_id;
				}
			}

			// Switch text is empty when not needed, so absent options add nothing to the command
			// line.
			String nofocus  = (in_focus)? "" : " /unfocused"; 
			String on_right_cmd = (on_right)? " /on_right" : "";
			String exid = session.SessionEx();
			String current_study = this.StudyId2Id ( session, study );
			String lang = ( languageID == 0 )? "" : " /language=" + languageID.ToString();

			// Created before the command line because its thread id is passed to the viewer as
			// /viewer_api.
			ContextID context = new ContextID();
			// With session ID "A" and ExID "B", exid is ";jsessionid=A?exid=B&", so the viewer
			// gets /getres=getresource;jsessionid=A?exid=B& and the same suffix on getimage and
			// requestbase.
			String command_line =
			" /server="    + m_Server + 
			" /site=" +
			" /getres=getresource" + exid +
			" /getimg=getimage"    + exid +
			" /requestbase=" + exid +
			" /security=" + m_securityLevel +
			" /login=" + m_UserName +
			" /WinTheme=" + m_winTheme;
			
			// m_bRTI picks /rti over /pipe; compression and version are fixed values, and the
			// resolved main study and comparison IDs end the line.
			command_line +=
			" /PatientsFolder=" + m_PatientsFolder +  
			(m_bRTI ? " /rti" : " /pipe") +
			" /quality=" + m_Quality + 
			(m_bLoadDialog ? " /load_dialog" : "") +
			" /compression=8 /version=3.1" + 
			nofocus + 
			on_right_cmd +
			" /request_priors /viewer_api=" + context.GetThreadId().ToString() +
			" /current_std=" + current_study + 
			comparison +
			lang;

			context.ContextProcess.StartInfo = new System.Diagnostics.ProcessStartInfo( m_ViewerExecutable, command_line );

			Trace.WriteLine( command_line );

			// Saved before the start attempt, so GetParameter("VIEWER_PARAMS") shows this line
			// even if the process fails to start.
			m_ViewerCmdParameters = command_line;

			try
			{
				if ( context.ContextProcess.Start() )
				{
					// Added before the handlers are attached, because Context_OnFocus relays focus
					// only for contexts already in m_Viewers.
					this.m_Viewers.Add ( context );

					context.OnClose += new ivapi.OnWindowMessage ( this.Context_OnClose );
					context.OnFocus += new ivapi.OnWindowMessage ( this.Context_OnFocus );
					context.OnStarted += new ivapi.OnWindowCommand ( this.Context_OnStarted );
					context.OnRegistered += new ivapi.OnWindowCommand ( this.Context_OnRegistered );
					context.OnMessage += new ivapi.OnWindowMessage ( this.Context_OnMessage );
			
					context.WaitForViewerCommand();

					// A viewer that closed without ever reporting a start yields null instead of
					// an exception, so callers must check for null.
					if(( context.IsClosed()) && (!context.IsStarted()))
					{
						Trace.WriteLine("SelvatiaViewerAPI - OpenStudyContext() returning null\n");
						return null;
					}

					return context;
				}

				// Reached only when Start returns false.
				throw new IVAPIException(ivapi.ErrorType.ET_CANNOTOPENPROCESS , "Cannot Open process");

			}
			catch (System.ComponentModel.Win32Exception _e_)
			{
				throw new IVAPIException(ivapi.ErrorType.ET_CANNOTOPENPROCESS , "Cannot Open process" , _e_);
			}
			catch (System.InvalidOperationException _e_)
			{
				throw new IVAPIException(ivapi.ErrorType.ET_CANNOTOPENPROCESS , "Cannot Open process" , _e_);
			}
		}

		/// <summary>
		/// Checks that the context has a process and then leaves the swap to the context itself.
		/// </summary>
		public void SwapPanes( ivapi.IContextID context )
		{
			string _msg_ = "SelvatiaViewerAPI - SwapPanes\n";
			Trace.WriteLine(_msg_);
			
			// context
			if (context.ContextProcess == null)
			{
				throw new IVAPIException(ivapi.ErrorType.ET_PROCESSISNULL , "Process is null");
			}

			context.SwapPanes();
		}

		/// <summary>
		/// The session is used only for the trace line; saving and closing are done by
		/// context.Close with the given list and done flag.
		/// </summary>
		public void CloseStudyContext( ivapi.ISessionID session , ivapi.IContextID context , ivapi.SaveActionList list , bool asDone )
		{
			string _asDone_ = (asDone) ? "true" : "false";
	
			{
				string _msg_ = "SelvatiaViewerAPI - CloseStudyContext: session=" + session.ID + " asDone=" + _asDone_ + "\n";
				Trace.WriteLine(_msg_);
			}


			// context
			if (context.ContextProcess == null)
			{
				throw new IVAPIException (ivapi.ErrorType.ET_PROCESSISNULL , "Process is null");
			}

			context.Close(list, asDone);
		}

		/// <summary>
		/// Only writes a trace line; no request is sent to the server and the session object is not
		/// changed.
		/// </summary>
		public void Logout(ivapi.ISessionID session)
		{
			string _msg_ = "SelvatiaViewerAPI - Logout: session=" + session.ID + "\n";
			Trace.WriteLine(_msg_);
		}

		/// <summary>
		/// A null context is ignored without error; otherwise the context must still hold a
		/// process.
		/// </summary>
		public void StudyContextInFocus(ivapi.IContextID context, ivapi.ISessionID session)
		{
			if (context != null)
			{
				string _msg_ = "SelvatiaViewerAPI - StudyContextInFocus: session=" + session.ID + "\n";
				Trace.WriteLine(_msg_);
				
				// context
				if (context.ContextProcess == null)
				{
					throw new IVAPIException(ivapi.ErrorType.ET_PROCESSISNULL , "Process is null");
				}
				context.Focus();
			}
		}

		/// <summary>
		/// Reads the whole body as UTF-8 in chunks of up to 256 characters, appending each chunk to
		/// the result and echoing it to the console; the caller still owns and closes the response.
		/// </summary>
		private string Webresponse2String( HttpWebResponse webresponse)
		{
			Stream _receiveStream_	= webresponse.GetResponseStream();
			Encoding _encode_		= System.Text.Encoding.GetEncoding("utf-8");
			StreamReader _reader_	= new StreamReader( _receiveStream_, _encode_ );
			Console.WriteLine("\r\nResponse stream received.");

			string _result_ = string.Empty;

			Char[] _cread_ = new Char[256];

			// Read 256 charcters at a time..    
			int _count_	= _reader_.Read( _cread_, 0, 256 );
			Console.WriteLine("HTML...\r\n");
			while (_count_ > 0)
			{
				// Dump the 256 characters on a string and display the string onto the console.
				String _str_ = new String(_cread_, 0, _count_);
				// Inserting at the current length appends, so chunks stay in arrival order.
				_result_ = _result_.Insert( _result_.Length,_str_);
				Console.Write(_str_);
				_count_ = _reader_.Read(_cread_, 0, 256);
			}

			// Release the resources of stream object.
			Console.WriteLine("");
			_reader_.Close();

			return _result_;
		}

		/// <summary>
		/// Later URLs and command lines use the new address; a viewer folder already found by
		/// FindViewerFolder stays cached.
		/// </summary>
		public void change_server_ip ( string new_ip )
		{
			this.m_Server = new_ip;
		}

		/// <summary>
		/// Resolves the study, POSTs GetPriorsList to the studylist servlet and parses the text
		/// body into a StudyList.
		/// </summary>
		public ivapi.IStudyList GetPriorList( ivapi.ISessionID session , ivapi.StudyID study )
		{
			{
				string _msg_ = "SelvatiaViewerAPI - GetPriorList: session=" + session.ID + "study= " + study.ID + "\n";
				Trace.WriteLine(_msg_);
			}

			String _study_ = StudyId2Id ( session, study );

			HttpWebResponse _webResponse_ = WebResponse(session, "studylist", "Command=GetPriorsList&ncdstudy=" + _study_, "POST");

			String _result_ = Webresponse2String(_webResponse_);

			_webResponse_.Close();
			return ParseStudyList( _result_ );
		}
	
		/// <summary>
		/// Resolves every non-empty study ID and sends them to the running viewer as one
		/// comma-terminated list, for example "101,205,".
		/// </summary>
		public void DisplayStudy( ivapi.ISessionID session , ivapi.IContextID context , ivapi.StudyIDPresentation [ ] sl, bool on_right)
		{
			if ( context != null )
			{
				string _on_right_ = (on_right)	? "true" : "false";
				{
					string _msg_ = "SelvatiaViewerAPI - DisplayStudy: session=" + session.ID + "on_right= " + _on_right_ + "\n";
					Trace.WriteLine(_msg_);
				}

				String _study_ = string.Empty;
				for (int i=0; i<sl.Length; ++i)
				{
					String _tmp_ = string.Empty;
					if (sl[i].id.ID.Length > 0)
					{
						_tmp_ = this.StudyId2Id( session, sl[i].id);

						_study_ += _tmp_;
						_study_ += ",";
					}
				}
				
				// on_right chooses the right-pane command; otherwise the studies are shown in the
				// focused pane.
				ESelvatiaViewerAPI cmdcode = ( on_right == true ) ? ESelvatiaViewerAPI.DISPLAY_ON_RIGHT : ESelvatiaViewerAPI.DISPLAY_IN_FOCUS; 
				// The cast needs the context to be the ContextID created by OpenStudyContextEx.
				ContextID _context_ = (ContextID)context;
				_context_.SendMappedFile ( _study_, cmdcode );
			}
		}

		/// <summary>
		/// Asks the server to map an accession number and returns the raw body as the study ID; an
		/// empty body makes StudyId2Id throw.
		/// </summary>
		private string AccessionNumber2StudyId( ivapi.ISessionID session , string accession_number )
		{
			HttpWebResponse webResponse = WebResponse ( session, "process_command", "action=An2Id&an=" + Uri.EscapeDataString(accession_number), "POST");
			String study_id = Webresponse2String( webResponse );
			webResponse.Close();
			return study_id;
		}

	    /// <summary>
	    /// Plain study IDs pass through, accession numbers are looked up on the server, and any
	    /// other type or an empty result throws ET_STUDY_NOT_FOUND.
	    /// </summary>
	    private string StudyId2Id( ivapi.ISessionID session , ivapi.StudyID study_id )
		{
			string _id_	= string.Empty;
			switch( study_id.Type )
			{
				case ivapi.EStudyType.StudyID:
					_id_ = study_id.ID;
					break;
				case ivapi.EStudyType.AccessionNumber:
					_id_ = AccessionNumber2StudyId ( session, study_id.ID);
					break;
			}

			if (_id_.Length == 0)
			{
				throw new IVAPIException(ivapi.ErrorType.ET_STUDY_NOT_FOUND  , "StudyID not found");
			}

			return _id_;
		}

		/// <summary>
		/// Maps the mark to a server action and sends it as GET to modifystudy; the body is
		/// ignored, and only error headers, checked in WebResponse, can fail the call.
		/// </summary>
		public void MarkStudy( ivapi.ISessionID session , ivapi.StudyID study , ivapi.EMarkStudyID mark )
		{
			{
				string _msg_ = "SelvatiaViewerAPI - MarkStudy: session=" + session.ID + "study= " + study.ID + mark  + "\n";
				Trace.WriteLine(_msg_);
			}

			string _cmd_ = string.Empty;

			switch ( mark )
			{
				case  ivapi.EMarkStudyID.ID_MARK_STUDY_AS_DICTATED			: _cmd_ = "markDictated"	; break;
				case  ivapi.EMarkStudyID.ID_MARK_STUDY_AS_REVIEWED			: _cmd_ = "markReviewed"	; break;
				case  ivapi.EMarkStudyID.ID_UNMARK_STUDY_AS_DICTATED			: _cmd_ = "unMarkDictated"	; break;
				case  ivapi.EMarkStudyID.ID_UNMARK_STUDY_AS_REVIEWED			: _cmd_ = "unMarkReviewed"	; break;
			}

			// An unmapped mark throws before the study is resolved, so no server call is made.
			if ( _cmd_.Length == 0 )
			{
				throw new IVAPIException(ivapi.ErrorType.ET_ERROR_IN_PARAMETERS  , "Illegal study mark");
			}

			string _study_ = this.StudyId2Id( session, study );

			HttpWebResponse _webResponse_ = WebResponse(session, "modifystudy", "action=" + _cmd_ + "&id=" + _study_, "GET");

			_webResponse_.Close();
		}

#region -- Server responses

		/// <summary>
		/// Expects text such as "Number of Studies=2\r\n" followed by that many blocks, each a
		/// "[STUDY...]" line and then name=value lines ending in "\r\n".
		/// </summary>
		private StudyList ParseStudyList(string sFile)
		{
			// An empty body is reported as an empty prior list rather than as a parse error.
			if (sFile.Length == 0) 
				throw new IVAPIException(ivapi.ErrorType.ET_PRIORLISTEMPTY  , "'Number of Studies=' not found");

			StudyList _list_ = new StudyList();

			// Move to Number of Studies
			int nChop;
			string sKeyName ="Number of Studies=";
			nChop = sFile.IndexOf(sKeyName);
			if (nChop == -1) 
				throw new IVAPIException(ivapi.ErrorType.ET_PRIORLISTPARSE  , "'Number of Studies=' not found");

			sFile = sFile.Remove(0,nChop + sKeyName.Length);		// Get rid of the leader
			nChop = sFile.IndexOf("\r\n");						// Expect number on the same line
			// The count must be on the same line and parse as an integer, otherwise Int32.Parse
			// throws.
			string sDigitStr = sFile.Substring(0,nChop);
			int nDigit = Int32.Parse(sDigitStr);
			
			for ( int j = 0; j < nDigit ; j++)	// Read each STUDY block
			{
				StudyInfo _info_ = new StudyInfo();

				_list_.Add( _info_ );

				// Drops everything up to and including the next "]\r\n" (three characters),
				// leaving the first parameter line of the block.
				nChop = sFile.IndexOf("]\r\n");				// Beyond section marker on next line
				sFile = sFile.Remove(0, nChop+3);

				// Reads parameters until the next study header or until only whitespace is left,
				// so trailing blank lines end the last block.
				while (sFile.Trim().Length != 0 && !sFile.StartsWith("[STUDY"))	// Next section ? or end of input (blanks left over end it too)
				{
					ivapi.Param _param_ = ReadParam( ref sFile );
					_info_.Add( _param_ );
				}
			}
			return _list_;
		}

		/// <summary>
		/// Splits one "name=value\r\n" line off the front of Input and shortens Input past it; the
		/// value must be followed by "\r\n".
		/// </summary>
		private ivapi.Param ReadParam( ref string Input )
		{
			ivapi.Param _param_ = new ivapi.Param();
	
			// Read until "=" - this is the parameter NAME
			int _i_ = Input.IndexOf("=");
			_param_.name = Input.Substring( 0 , _i_ );

			// Get rid of name (and the "=")
			Input = Input.Remove( 0 , _i_ + 1 );

			// Look for the VALUE
			_i_ = Input.IndexOf("\r\n");

			// Date ?
			try
			{
				// Date parsing is tried first, so a value that parses as a date is stored as
				// DateTime even if it could also be read another way.
				DateTime _dateTime_ = DateTime.Parse( Input.Substring( 0, _i_ ) );
				_param_.val = _dateTime_;

				// Get rid of the value and carriage return ( 2 charecters )
				Input = Input.Remove( 0 , _i_ + 2);
				
				// Return that dude
				return _param_;

			}catch{}
			
			// Integer 
			try
			{
				// For "Age=42\r\n" the date parse fails, this succeeds, and the parameter becomes
				// name "Age" with the int 42.
				int _int_ = Int32.Parse( Input.Substring( 0 , _i_  ) );
				_param_.val = _int_;

				// Get rid of the value and carriage return ( 2 charecters )
				Input = Input.Remove( 0 , _i_ + 2 );
				
				// Return that integer 
				return _param_;
			}
			catch{}

			//- The value is a string
			_param_.val = Input.Substring( 0, _i_ );
			// The text "null" and an empty value are both stored as a null value.
			if ( ((string)_param_.val == "null") || ((string)_param_.val == string.Empty))
			{
				_param_.val = null;
			}

			// Get rid of the value and carriage 
			Input = Input.Remove(0 , _i_ + 2 );

			return _param_;
		}

		/// <summary>
		/// Drops the context from tracking before raising OnClose, so later focus events from it
		/// are no longer relayed.
		/// </summary>
		private void Context_OnClose ( ivapi.IContextID context, IntPtr cmd )
		{
			m_Viewers.Remove ( context );
			if ( this.m_OnContextClose != null )
			{
				this.m_OnContextClose?.Invoke ( context, cmd );
			}
		}

		/// <summary>
		/// Focus events are relayed only for contexts still tracked in m_Viewers.
		/// </summary>
		private void Context_OnFocus ( ivapi.IContextID context, IntPtr cmd )
		{
			if ( ( this.m_Viewers.Contains ( context) ) && ( this.m_OnFocus != null ) )
			{
				this.m_OnFocus?.Invoke ( context, cmd );
			}
		}

		private void Context_OnRegistered ( ivapi.IContextID context )
		{
			if ( this.m_OnRegistered != null )
			{
				this.m_OnRegistered?.Invoke ( context );
			}	
		}
	
		private void Context_OnStarted ( ivapi.IContextID context )
		{
			if ( this.m_OnStarted != null )
			{
				this.m_OnStarted?.Invoke ( context );
			}
		}

		private void Context_OnMessage ( ivapi.IContextID context, IntPtr WParam )
		{
			if ( this.m_OnMessage != null )
			{
				this.m_OnMessage?.Invoke ( context, WParam );
			}
		}

		/// <summary>
		/// Linear search of the open viewers by main-thread id taken from the handle value; returns
		/// null when no viewer matches.
		/// </summary>
		private ContextID GetContextByThreadId ( IntPtr handler )
		{
			int thread_id = handler.ToInt32 ();

			foreach ( ContextID context in m_Viewers )
			{
				if ( context.m_ViewerMainThreadId == thread_id )
				{
					return context;
				}
			}
			return null;
		}

#endregion

#region -- Private Methods

		private HttpWebResponse WebResponse( ivapi.ISessionID session , string servlet , string cmd  , string method)
		{
			if (! session.Valid())
			{
				throw new IVAPIException(ivapi.ErrorType.ET_SESSIONNOTVALID , "Session not valid");
			}
			string _req_ = session.SessionEx();

			string _url_ =
				"http://" +
				m_Server +
				"/" +
				servlet +
				_req_ +
				cmd;

			try
			{
				HttpWebRequest _webRequest_ = (HttpWebRequest)WebRequest.Create(_url_);
				_webRequest_.Method = method;
				// Timeout is in milliseconds, so each request waits at most five seconds for a
				// response.
				_webRequest_.Timeout = 5000; // 5 sec.

				if (method == "POST")
				{
					// POST requests carry a single space as their form body; the command itself
					// travels in the URL.
					string param = " ";
					ASCIIEncoding encoding = new ASCIIEncoding();
					byte[] data = encoding.GetBytes(param);

					_webRequest_.ContentType = "application/x-www-form-urlencoded";
					_webRequest_.ContentLength = param.Length;

					Stream stream = _webRequest_.GetRequestStream();
					stream.Write( data, 0, data.Length );

					stream.Close();
				}

				HttpWebResponse _webResponse_ = (HttpWebResponse)_webRequest_.GetResponse();
				// check the header
				string _error_code_	  = _webResponse_.Headers.Get("error_code");
				string _error_message_= _webResponse_.Headers.Get("error_message");

				if (_error_code_!=null)
				{
					_webResponse_.Close();
					int _a_ = 0;
					try
					{
						_a_ = int.Parse(_error_code_);
					}
					catch (Exception _e_)
					{
						throw new IVAPIException(ivapi.ErrorType.ET_USERNOTFOUND , "#" + _error_code_ + " " + _error_message_, _e_);
					}

					switch (_a_)
					{
						// Code 12 maps to ET_SESSIONNOTVALID, 14 to ET_RESPONSEERROR and every
						// other code to ET_USERNOTFOUND; the response is closed before throwing.
						case 12:
							throw new IVAPIException(ivapi.ErrorType.ET_SESSIONNOTVALID , "#" + _error_code_ + " " + _error_message_);
						case 14:
							throw new IVAPIException(ivapi.ErrorType.ET_RESPONSEERROR , "#" + _error_code_ + " " + _error_message_);
						default:
							throw new IVAPIException(ivapi.ErrorType.ET_USERNOTFOUND , "#" + _error_code_ + " " + _error_message_);
					}
				}

				return _webResponse_;
				
			}
			catch (WebException _e_)
			{
				// Only WebException is rewrapped here; IVAPIExceptions raised for error headers
				// pass through unchanged.
				throw new IVAPIException(ivapi.ErrorType.ET_NOSERVERAVAILABLE , "Web Exception" , _e_);
			}
		}

		/// <summary>
		/// Names and values are matched case-insensitively; unknown names and unlisted values leave
		/// settings unchanged, except LOAD_DIALOG, which any value other than "1" turns off.
		/// Changes apply to the next OpenStudyContextEx.
		/// </summary>
		public void SetParameter ( string ParameterName , string ParamaterValue )
		{
			switch ( ParameterName.ToUpper() )
			{
				case "WEBDX":
					switch ( ParamaterValue.ToUpper() )
					{
						case "0": m_bRTI = false; break;
						case "1": m_bRTI = true; break;
					}
					break;

				case "PATIENTSFOLDER":
					switch ( ParamaterValue.ToUpper() )
					{
						case "ALWAYS"	: m_PatientsFolder = "Always"	; break;
						case "NEVER"	: m_PatientsFolder = "Never"	; break;
						case "SEPARATE"	: m_PatientsFolder = "Separate"	; break;
					}
					break;

				case "QUALITY":
					switch ( ParamaterValue.ToUpper() )
					{
						case "1":	m_Quality = "1";	break;
						case "2":	m_Quality = "2";	break;
					}
					break;

				case "LOAD_DIALOG":
					switch ( ParamaterValue.ToUpper() )
					{
						case "0":	m_bLoadDialog = false; break;
						case "1":	m_bLoadDialog = true; break;
						default:	m_bLoadDialog = false; break;
					}
					break;

				case "SECURITY":
					switch ( ParamaterValue.ToUpper() )
					{
						case "0":	m_securityLevel = "0"; break;
						case "1":	m_securityLevel = "1"; break;
						case "2":	m_securityLevel = "2"; break;
					}
					break;

				case "WINTHEME":
					switch ( ParamaterValue.ToUpper() )
					{
						case "0":	m_winTheme = "0"; break;
						case "1":	m_winTheme = "1"; break;
					}
					break;

			}
		}

		/// <summary>
		/// Returns the stored option as text, or an empty string for an unknown name; VIEWER_PARAMS
		/// gives the last command line built.
		/// </summary>
		public string GetParameter ( string ParameterName )
		{
			switch ( ParameterName.ToUpper() )
			{
				case "WEBDX"			: return ( m_bRTI == true ) ? "1" : "0" ;
				case "PATIENTSFOLDER"	: return m_PatientsFolder;
				case "QUALITY"			: return m_Quality;
				case "LOAD_DIALOG"		: return ( m_bLoadDialog == true ) ? "1" : "0";
				case "SECURITY"			: return m_securityLevel;
				case "VIEWER_PARAMS"	: return m_ViewerCmdParameters;
				case "WINTHEME"			: return m_winTheme;
			}
			return "";
		}

		/// <summary>
		/// Looks for the viewer folder only while the cached value is empty, then starts
		/// ImpDcmCD.exe from it with the current server and port 104, or throws if the file is
		/// missing.
		/// </summary>
		public void CDImport()
		{
			if ( m_viewerFolder == "" )
			{
				// If the lookup finds nothing, the folder stays empty, the path becomes
				// "\ImpDcmCD.exe", and the next call tries the lookup again.
				FindViewerFolder ( ref m_viewerFolder );

				string _exec_ = m_viewerFolder + "\\ImpDcmCD.exe";			

				if( File.Exists ( _exec_ ) )
				{
					string command_line =
						" /server=" + m_Server +
						" /port=104";
						
					System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo( _exec_, command_line );

					System.Diagnostics.Process.Start( info );

					return;
				}
				else
				{
					throw new IVAPIException(ivapi.ErrorType.ET_CDIMPORT_NOT_FOUND , _exec_ + " not found!");				
				}
			}
			else
			{
				string _exec_ = m_viewerFolder + "\\ImpDcmCD.exe";			

				if( File.Exists ( _exec_ ) )
				{
					string command_line =
						" /server=" + m_Server +
						" /port=104";
						
					System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo( _exec_, command_line );

					System.Diagnostics.Process.Start( info );

					return;
				}
				else
				{
					throw new IVAPIException(ivapi.ErrorType.ET_CDIMPORT_NOT_FOUND , _exec_ + " not found!");				
				}
			}

		}

        /// <summary>
        /// Same flow as CDImport, but launches ImpDicom.exe and reports a missing file as
        /// ET_DICOM_IMPORT_NOT_FOUND.
        /// </summary>
        public void DicomImport()
        {
            if (m_viewerFolder == "")
            {
                FindViewerFolder(ref m_viewerFolder);

                string _exec_ = m_viewerFolder + "\\ImpDicom.exe";

                if (File.Exists(_exec_))
                {
                    string command_line =
                        " /server=" + m_Server +
                        " /port=104";

                    System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(_exec_, command_line);

                    System.Diagnostics.Process.Start(info);

                    return;
                }
                else
                {
                    throw new IVAPIException(ivapi.ErrorType.ET_DICOM_IMPORT_NOT_FOUND, _exec_ + " not found!");
                }
            }
            else
            {
                string _exec_ = m_viewerFolder + "\\ImpDicom.exe";

                if (File.Exists(_exec_))
                {
                    string command_line =
                        " /server=" + m_Server +
                        " /port=104";

                    System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(_exec_, command_line);

                    System.Diagnostics.Process.Start(info);

                    return;
                }
                else
                {
                    throw new IVAPIException(ivapi.ErrorType.ET_DICOM_IMPORT_NOT_FOUND, _exec_ + " not found!");
                }
            }

        }

        /// <summary>
        /// Get base directory path for current program's files
        /// </summary>
        /// <returns></returns>
        public static string ProgramFilesDir()
        {
            // The ProgramFiles(x86) variable is preferred when it exists; otherwise the
            // ProgramFiles special folder is used.
            string result = System.Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            if (result == null)
                result = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);

            return result;
        }

        /// <summary>
        /// Get the path to version.ini file for MIV program
        /// </summary>
        /// <returns></returns>
        public static string GetVersionIniPath()
        {
            string baseFolder;
            // Major version 6 or higher uses the local application data folder; older systems use
            // the program files folder.
            if (System.Environment.OSVersion.Version.Major >= 6)
            {
                //Windows Vista or higher
                baseFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            }
            else
                baseFolder = ProgramFilesDir();

            var ivdir = baseFolder + "\\Selvatia.3\\Miv";

            return ivdir + "\\version.ini";
        }

        /// <summary>
        /// Finds the "[SERVER &lt;current server&gt;]" section in version.ini and reads the first
        /// line in it starting with MIV; the text after its first '=' names the version subfolder.
        /// For a line "MIV=3.1.2" the folder becomes the program files base plus the viewer
        /// subfolder plus "\3.1.2".
        /// </summary>
        protected void FindViewerFolder ( ref string viewerFolder )
		{
            var path = GetVersionIniPath();

            try
            {
                using (var sr = new StreamReader(path))
                {
                    string ln;
                    string target = "[SERVER " + m_Server + "]";
                    bool foundServerIp = false;
                    while ((ln = sr.ReadLine()) != null)
                    {
                        if (ln.Trim().StartsWith(target))
                        {
                            foundServerIp = true;
                            break;
                        }
                    }

                    if (foundServerIp)
                    {
                        string version = "";
                        while ((ln = sr.ReadLine()) != null)
                        {
                            // A line starting with '[' opens the next section, so the search stops
                            // there without a version.
                            if (ln.Trim().StartsWith("["))
                                break;
                            if (ln.Trim().StartsWith("MIV"))
                            {
                                var eqLoc = ln.IndexOf('=');
                                // A line with no '=', or one that starts with it, ends the search
                                // without a version.
                                if (eqLoc <= 0)
                                    break;
                                version = ln.Substring(eqLoc + 1);
                                break;
                            }

                        }
                        if (version.Length > 0)
                        {
                            var parent = ProgramFilesDir() + "\\Selvatia.3\\MIV";
                            viewerFolder = parent + "\\" + version;
                            File.Exists(viewerFolder);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Trace.Write ( "Find Viewer Folder: " );
                Trace.WriteLine ( viewerFolder );
            }
		}		

#endregion

#region -- Data members
		private string m_Server;
		private string m_ViewerExecutable;

		/// <summary>
		/// Holds the ContextID of each viewer started by OpenStudyContextEx until that viewer
		/// reports closing.
		/// </summary>
		private ArrayList m_Viewers;

		private bool m_bRTI;
		private string m_UserName;

		// Params
		private string m_PatientsFolder = "Never";
		private string m_Quality = "2";
		private bool   m_bLoadDialog = false;
		/// <summary>
		/// Cache for FindViewerFolder; an empty string means the lookup has not succeeded yet.
		/// </summary>
		private string m_viewerFolder = "";
		private string m_ViewerCmdParameters = "";
		private string m_securityLevel = "0";
		private string m_winTheme = "1";

		private ivapi.OnWindowCommand m_OnRegistered;
		private ivapi.OnWindowCommand m_OnStarted;
		private ivapi.OnWindowMessage m_OnFocus;
		private ivapi.OnWindowMessage m_OnContextClose;
		private ivapi.OnWindowMessage m_OnMessage;

#endregion

	}

	/// <summary>
	/// Carries an ErrorType next to the message so callers can act on the kind of failure; the
	/// parameterless form uses ET_UNKNOWN.
	/// </summary>
	internal class IVAPIException : ivapi.IIVAPIException
	{
		private ivapi.ErrorType	m_eType;
		public override ivapi.ErrorType Type { get { return m_eType; } }

		public override string Message { get { return base.Message; } }



	public IVAPIException()
    {
		m_eType = ivapi.ErrorType.ET_UNKNOWN;
    }
	
   public IVAPIException(ivapi.ErrorType errorType, string message)
      : base(message)
    {
		m_eType = errorType;
    }
		
	public IVAPIException(ivapi.ErrorType errorType, string message, Exception innerException)
      : base(message, innerException)
    {
		m_eType = errorType;
    }


	}

	/// <summary>
	/// Holds the two server session values; both start empty, so a new SessionID is invalid until
	/// Login fills them.
	/// </summary>
	internal class SessionID : ivapi.ISessionID
	{
		public SessionID()
		{
			ID	= string.Empty;
			ExID= string.Empty;
		}

		public string ID
		{
			get
			{
				return sID;
			}
			set
			{
				sID = value;
			}
		}

		public string ExID
		{
			get
			{
				return sExID;
			}
			set
			{
				sExID = value;
			}
		}

		/// <summary>
		/// Only an empty string counts as missing, which is why Login rejects null values itself.
		/// </summary>
		public bool Valid()
		{
			return (ID != string.Empty && ExID != string.Empty);
		}

		public string SessionEx()
		{
			// With ID "A" and ExID "B" this gives ";jsessionid=A?exid=B&", ready for a following
			// query parameter.
			return ";jsessionid=" + ID + "?exid=" + ExID + "&";
		}

		private string sID;
		private string sExID;
	}
}
