using System;
using System.Collections;

namespace ivapiimpl
{
	/// <summary>
	/// The studies of a prior list, each a StudyInfo.
	/// </summary>
	internal class StudyList : ArrayList, ivapi.IStudyList
	{
		ivapi.IStudyInfo ivapi.IStudyList.this[int index] { get { return (ivapi.IStudyInfo)base[index]; } }

		public ivapi.IStudyInfo AddStudy()
		{
			StudyInfo info = new StudyInfo();
			Add(info);
			return info;
		}

		public void RemoveStudy(ivapi.IStudyInfo si)
		{
			Remove(si);
		}
	}

	/// <summary>
	/// One study's fields, as name and value Params.
	/// </summary>
	internal class StudyInfo : ArrayList, ivapi.IStudyInfo
	{
		ivapi.Param ivapi.IStudyInfo.this[int index] { get { return (ivapi.Param)base[index]; } }

		public ivapi.Param this[String key]
		{
			get
			{
				foreach (ivapi.Param p in this)
					if (p.name == key)
						return p;
				return null;
			}
		}

		public void AddParam(ivapi.Param p)
		{
			Add(p);
		}

		public void RemoveParam(ivapi.Param p)
		{
			Remove(p);
		}
	}
}
