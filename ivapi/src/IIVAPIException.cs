using System;

namespace ivapi
{
	/// <summary>
	/// The exception the API throws; Type tells which ErrorType it reports.
	/// </summary>
	public abstract class IIVAPIException : Exception
	{
		public IIVAPIException()
		{
		}
		public IIVAPIException(String message)
			: base(message)
		{
		}
		public IIVAPIException(String message, Exception innerException)
			: base(message, innerException)
		{
		}
		public abstract ErrorType Type { get; }
	}
}
