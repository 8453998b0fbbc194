using System;

namespace AlnoZa.TaldeBex
{
    /// <summary>
    /// Progress callback type
    /// </summary>
    public delegate Int32 OnProgressCallback( Double dProgress );

    /// <summary>
    /// Status callback type
    /// </summary>
    public delegate Int32 OnStatusCallback( Int32 nStatus, Int32 nError );
}
