/*
 * Declares two plain value types that hold audio and video stream parameters as public mutable
 * fields, with no methods or validation, so copies made by assignment change independently.
 */
using System;
using AlnoZa.TaldeBex;

namespace AlnoZa.TaldeBex
{
    /// <summary>
    /// Audio stream parameters
    /// </summary>
    public struct TDVSAudioStreamOptions
    {
        public Int32 nId;
        public Int32 nIndex;
        public Int32 nBitRate;
        public Int32 nSampleRate;
        public Int32 nChannels;
		public Int32 nSampleFormat;
		public Int32 nNativeFormatType;
		public Int32 nFormatType;
    }

    /// <summary>
    /// Video stream parameters
    /// </summary>
    public struct TDVSVideoStreamOptions
    {
        public Int32 nId;
        public Int32 nIndex;
        public Int32 nWidth;
        public Int32 nHeight;
        public Int32 nBitRate;
        /// <summary>
        /// This is the only non-integer field, so a fractional frame rate such as 29.97 is kept
        /// without being rounded to a whole number.
        /// </summary>
        public Double dFrameRate;
		public Int32 nPixelFormat;
		public Int32 nNativeFormatType;
		public Int32 nFormatType;
		public Int32 nContainerType;
		public Int32 nVideoCodecType;
    }
}
