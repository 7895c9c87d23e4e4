namespace ivapiimpl
{
	/// <summary>
	/// Command and notification ids exchanged with the viewer in the low 16 bits of an
	/// IM_EDCONTROL message's WParam (the high 16 bits carry a parameter), so each stays below 65536.
	/// </summary>
	public enum ESelvatiaViewerAPI
	{
		IVM_NOTIFYCLOSE = 1,
		IVM_NOTIFYFOCUS,
		IVM_REGISTERCLIENT,
		IVM_FOCUS,
		IVM_DONE,
		IVM_CLOSEVIEWER,
		IVM_SWAPPANES,
		DISPLAY_ON_RIGHT,
		DISPLAY_IN_FOCUS
	}

	/// <summary>
	/// Window message numbers of the viewer protocol.
	/// </summary>
	public enum IVMessage
	{
		IM_EDCONTROL = 0x8001 // WM_APP + 1
	}
}
