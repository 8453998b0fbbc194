using System;
using System.Security;

namespace AlnoZa.TaldeBex
{
	/// <summary>
	/// Represents estimation item 
	/// </summary>
	public struct TEstimationItem
	{
		/// <summary>
		/// A default item holds zero for both bitrates and the duration.
		/// </summary>
		public Int32 nAudioBitrate;
		public Int32 nVideoBitrate;
		public Double dDuration;
	}
	
}
