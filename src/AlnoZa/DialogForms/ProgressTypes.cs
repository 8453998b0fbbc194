using System.Drawing;

namespace AlnoZa.DialogForms
{
    /// <summary>What the time label of a progress window shows.</summary>
    public enum ProgressDisplayMode
    {
        /// <summary>The estimated time left.</summary>
        REMAIN_TIME,
        /// <summary>The percentage done.</summary>
        dmShowProgress
    }

    /// <summary>The kinds of lines a progress window colours differently.</summary>
    public enum ProgressColorKind
    {
        pckNormalString,
        pckWarningString,
        pckSuccess,
        pckError
    }

    /// <summary>A line of a progress window's log: its text, colour and whether it names the step now running.</summary>
    public class ProcessingString
    {
        public ProcessingString(string text, Color color)
            : this(text, color, false)
        {
        }

        public ProcessingString(string text, Color color, bool isRunningStep)
        {
            Text = text;
            Color = color;
            IsRunningStep = isRunningStep;
        }

        public string Text { get; private set; }
        public Color Color { get; private set; }
        public bool IsRunningStep { get; private set; }
    }

    /// <summary>
    /// What a background worker reports its progress to (see <see cref="FormProgress"/>). All
    /// members may be called from the worker's thread.
    /// </summary>
    public interface IProgress
    {
        /// <summary>The display is up and can take reports.</summary>
        bool Ready { get; }
        ProgressDisplayMode DisplayMode { get; set; }
        /// <summary>Progress of the running step, in percent.</summary>
        void SetProgress(double percent);
        /// <summary>Progress of the whole job, in percent.</summary>
        void SetTotalProgress(int percent);
        void AddProcessString(ProcessingString line, bool replaceLast);
        void AddProcessString(string text);
        void RemoveLastProcessString();
        Color GetColor(ProgressColorKind kind);
        void HideAndClear();
    }
}
