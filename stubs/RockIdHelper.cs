// Stands in for the online track recognizer (RockId): it would identify a downloaded song and fill
// in its artist, title, album, genre, year, track number and cover. The service is not reachable
// from these machines, so every request ends as it does when the service is absent: code 1287
// (recognition unavailable) and no fields found.
using AlnoZa.Utils;

namespace AlnoZa.RockIdHelper
{
    public class RockIdHelper
    {
        /// <summary>Result code: the recognition service can't be reached.</summary>
        public const int RecognitionUnavailable = 1287;

        /// <summary>
        /// Recognizes the track in file and puts the fields found into result. Returns 0 on
        /// success, otherwise an error code.
        /// </summary>
        public int Analyze(string file, DictHelper result)
        {
            return RecognitionUnavailable;
        }
    }
}
