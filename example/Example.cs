using System;
using System.Windows.Forms;
using ivapi;

/// <summary>
/// A client program's part, and no more: example.exe SERVER creates the API (version.ini picks
/// the viewer), logs in, reads a prior list, opens a study, and inside a WinForms message loop
/// focuses, swaps panes, displays studies, marks the study, closes it and starts the imports.
/// </summary>
class Example
{
	[STAThread]
	static void Main(string[] args)
	{
		ISelvatiaViewerAPI api = new Factory().CreateSelvatiaViewerAPI(args[0], "");
		api.OnStarted += c => Console.WriteLine("event: started");
		api.OnRegistered += c => Console.WriteLine("event: registered");
		api.OnFocus += (c, p) => Console.WriteLine("event: focus " + p);
		api.OnClose += (c, p) => Console.WriteLine("event: close " + p);
		api.OnMessage += (c, w) => Console.WriteLine("event: message " + w);

		ISessionID session = api.Login("drsmith", "secret", "NORTH");
		Console.WriteLine("session: " + session.ID + " exid " + session.ExID);
		StudyID study = new StudyID { ID = "1001", Type = EStudyType.StudyID };
		IStudyList priors = api.GetPriorList(session, study);
		for (int i = 0; i < priors.Count; i++)
			Console.WriteLine("prior: " + priors[i]["StudyID"].val + " " + priors[i]["StudyDate"].val + " " + priors[i]["Description"].val);

		StudyIDPresentation[] comparison = { new StudyIDPresentation { id = new StudyID { ID = "AN1002", Type = EStudyType.AccessionNumber } } };
		IContextID context = api.OpenStudyContext(session, study, comparison, true, false);
		Console.WriteLine("opened: " + (context != null));

		SaveActionList list = new SaveActionList();
		list.EnableAction(ESaveActionID.ID_CLOSE_OPTION_MARK_STUDY_AS_DICTATED, true);
		StudyIDPresentation[] display = { comparison[0], new StudyIDPresentation { id = new StudyID { ID = "1003", Type = EStudyType.StudyID } } };
		// One step a timer tick, so that the idle registration and the events come between them.
		Action[] steps = {
			() => api.StudyContextInFocus(context, session),
			() => api.SwapPanes(context),
			() => api.DisplayStudy(session, context, display, true),
			() => api.MarkStudy(session, study, EMarkStudyID.ID_MARK_STUDY_AS_DICTATED),
			() => api.CloseStudyContext(session, context, list, false),
			() => api.CDImport(),
			() => api.DicomImport(),
			() => Application.ExitThread() };
		string[] names = { "focus", "swap panes", "display", "mark dictated", "close: " + list.ToText().Trim(), "CD import", "DICOM import", "exit" };
		int next = 0;
		Timer timer = new Timer { Interval = 300 };
		timer.Tick += (s, e) => { Console.WriteLine("step: " + names[next]); steps[next++](); };
		timer.Start();
		Application.Run();
	}
}
