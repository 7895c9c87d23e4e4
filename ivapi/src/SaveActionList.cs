/*
 * Keeps one on/off SaveAction per ESaveActionID, stored in an array indexed by the enum's integer
 * value, and converts the set to an int bit mask, back from one, and to readable text. The entry
 * with ordinal i maps to bit 1 << i.
 */
using System;

namespace ivapi
{
	public class SaveActionList
	{
		/// <summary>
		/// Must match the number of ESaveActionID members (10), because each id is cast straight to
		/// an array index.
		/// </summary>
		public const int	OPTIONS_COUNT				= 10;

		private SaveAction []	m_SaveActions;

		public SaveActionList()
		{
			m_SaveActions = new SaveAction[OPTIONS_COUNT];
			clear();
		}
		/// <summary>
		/// Returns a copy of the struct, so assigning to Value on the result is rejected by the
		/// compiler; use EnableAction to change an entry.
		/// </summary>
		public SaveAction this[ESaveActionID index]
		{
			get
			{
				return m_SaveActions[(int)index];
			}
		}
		public void EnableAction(ESaveActionID id, bool Value)
		{
			// Setting Value on the array element itself changes the stored entry, unlike going
			// through the indexer.
			m_SaveActions[(int)id].Value = Value;
		}
		/// <summary>
		/// Example: SAVE_PRESENTATION_STATE (ordinal 0) and SAVE_KEY_IMAGES (ordinal 4) enabled
		/// give 1 | 16 = 17.
		/// </summary>
		public int ToFlags()
		{
			int ret		= 0;
			int i		= 0;
			int mask	= 1;
			while(i < TotalLength)
			{
				ret |= m_SaveActions[i].Value ? mask : 0;
				++i;
				mask *= 2;
			}
			return ret;
		}
		/// <summary>
		/// Reverses ToFlags: 17 turns on ordinals 0 and 4 and turns all others off; bits at 10 and
		/// above are ignored.
		/// </summary>
		public void FromFlags(int flags)
		{
			clear();
			for(int i=0; i < SaveActionList.OPTIONS_COUNT; ++i)
			{
				m_SaveActions[i].Value = (flags & (1 << i)) != 0;
			}
		}
		public static int TotalLength
		{
			get
			{
				return SaveActionList.OPTIONS_COUNT;
			}
		}
		/// <summary>
		/// Gives one newline-terminated line per enabled action in enum order, or an empty string
		/// when none are enabled.
		/// </summary>
		public String ToText()
		{
			String strRet = "";
			if(m_SaveActions[(int)ESaveActionID.ID_CLOSE_OPTION_SAVE_PRESENTATION_STATE].Value)
				strRet += "Save presentation state\n";
			if(m_SaveActions[(int)ESaveActionID.ID_CLOSE_OPTION_SAVE_WINDOWS_POSITION].Value)
				strRet += "Save windows positions\n";
			if(m_SaveActions[(int)ESaveActionID.ID_CLOSE_OPTION_MARK_STUDY_AS_DICTATED].Value)
				strRet += "Mark as dictated\n";
			if(m_SaveActions[(int)ESaveActionID.ID_CLOSE_OPTION_MARK_STUDY_AS_REVIEWED].Value)
				strRet += "Mark as reviewed\n";
			if(m_SaveActions[(int)ESaveActionID.ID_CLOSE_OPTION_SAVE_KEY_IMAGES].Value)
				strRet += "Save key images\n";
			if(m_SaveActions[(int)ESaveActionID.ID_CLOSE_OPTION_SAVE_CREATED_SERIES].Value)
				strRet += "Save created series\n";
			if(m_SaveActions[(int)ESaveActionID.ID_CLOSE_OPTION_PRINT_KEY_IMAGES].Value)
				strRet += "Print key images\n";
			if(m_SaveActions[(int)ESaveActionID.ID_CLOSE_OPTION_CLOSE_STUDY_AND_EXIT].Value)
				strRet += "Close and exit\n";
			if(m_SaveActions[(int)ESaveActionID.ID_CLOSE_OPTION_FINISH_UP_IN_THE_BACKGROUND].Value)
				strRet += "Finish in the background\n";
			if(m_SaveActions[(int)ESaveActionID.ID_CLOSE_OPTION_LOAD_PRESENTATION_STATE_IN_STARTUP].Value)
				strRet += "Load presentation state at startup\n";
			return strRet;
		}
		private void clear()
		{
			for(int i=0; i < SaveActionList.OPTIONS_COUNT; ++i)
			{
				m_SaveActions[i].Value = false;
			}
		}
	}
	/// <summary>
	/// A new or default SaveAction holds false.
	/// </summary>
	public struct SaveAction
	{
		private bool Val;
		public bool Value
		{
			get
			{
				return Val;
			}
			set
			{
				Val = value;
			}
		}
	}
}
