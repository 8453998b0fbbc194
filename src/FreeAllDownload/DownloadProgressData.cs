/*
 * Carries one download progress snapshot as three public, mutable doubles, which the constructor
 * sets from progress, elapsed time and speed.
 */
using System.Runtime.CompilerServices;

namespace FreeAllDownload
{
    public class DownloadProgressData
    {
        public double dProgress, dElapsedTime, dSpeed;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DownloadProgressData(double progress, double elapsedTime, double speed)
        {
            dProgress = progress;
            dElapsedTime = elapsedTime;
            dSpeed = speed;
        }
    }
}
