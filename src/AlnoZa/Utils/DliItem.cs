using System;
using System.Drawing;

namespace AlnoZa.Utils
{
    /// <summary>
    /// One row of the download list: a video or a playlist, with what the list shows of it. The
    /// engine's own data about the item is kept in <see cref="UserData"/>. A change of a shown
    /// field raises <see cref="FieldUpdatedEventHandler"/>.
    /// </summary>
    public class DliItem
    {
        public enum ItemState
        {
            Ready,
            PreReady,
            Opening,
            Enqueued,
            Downloading,
            Paused,
            Converting,
            Processing,
            Completed,
            Failed,
            Cancelled,
            Pending = Enqueued
        }

        public enum ItemKind
        {
            Simple,
            Video,
            Playlist
        }

        /// <summary>
        /// The shown fields, as reported by FieldUpdatedEventHandler. Progress is shown as part of
        /// the state, so a progress change is reported as State.
        /// </summary>
        public enum FieldType
        {
            Url,
            Title,
            User,
            Duration,
            EstimatedSize,
            SelectedFormat,
            State,
            Status,
            Thumbnail,
            Checked,
            Enabled,
            VideoCount,
            CheckedVideoCount
        }

        private string url;
        private string title;
        private string user;
        private int duration;
        private string estimatedSize;
        private string selectedFormat;
        private ItemState state;
        private string status = "";
        private float progress;
        private Image thumbnail;
        private bool isChecked;
        private bool enabled = true;
        private int videoCount;
        private int checkedVideoCount;

        public event EventHandler<FieldUpdatedEventArgs> FieldUpdatedEventHandler;

        /// <summary>
        /// Raised by EditTitle: the list showing the item lets the user edit its title.
        /// </summary>
        public event EventHandler EditTitleRequested;

        public DliItem(string url)
        {
            this.url = url;
        }

        public DliItem(ItemKind kind)
        {
            Kind = kind;
        }

        public ItemKind Kind { get; set; }

        public bool IsMultiItem
        {
            get { return Kind == ItemKind.Playlist; }
        }

        public object UserData { get; set; }

        public string Url
        {
            get { return url; }
            set { Change(ref url, value, FieldType.Url); }
        }

        public string Title
        {
            get { return title; }
            set { Change(ref title, value, FieldType.Title); }
        }

        /// <summary>
        /// The author or channel of the video.
        /// </summary>
        public string User
        {
            get { return user; }
            set { Change(ref user, value, FieldType.User); }
        }

        /// <summary>
        /// Length in seconds.
        /// </summary>
        public int Duration
        {
            get { return duration; }
            set { Change(ref duration, value, FieldType.Duration); }
        }

        public string EstimatedSize
        {
            get { return estimatedSize; }
            set { Change(ref estimatedSize, value, FieldType.EstimatedSize); }
        }

        /// <summary>
        /// The text describing the chosen stream.
        /// </summary>
        public string SelectedFormat
        {
            get { return selectedFormat; }
            set { Change(ref selectedFormat, value, FieldType.SelectedFormat); }
        }

        public ItemState State
        {
            get { return state; }
            set { Change(ref state, value, FieldType.State); }
        }

        /// <summary>
        /// The status line shown under the item; never null.
        /// </summary>
        public string Status
        {
            get { return status; }
            set { Change(ref status, value ?? "", FieldType.Status); }
        }

        /// <summary>
        /// Percent done of the current step.
        /// </summary>
        public float Progress
        {
            get { return progress; }
            set { Change(ref progress, value, FieldType.State); }
        }

        public Image Thumbnail
        {
            get { return thumbnail; }
            set { Change(ref thumbnail, value, FieldType.Thumbnail); }
        }

        public string ThumbnailUrl { get; set; }

        /// <summary>
        /// The cover picture fetched from the video site, on disk.
        /// </summary>
        public string YTArtworkPath { get; set; }

        /// <summary>
        /// Where the thumbnail was saved with the download list.
        /// </summary>
        public string ImagePath { get; set; }

        public bool Checked
        {
            get { return isChecked; }
            set { Change(ref isChecked, value, FieldType.Checked); }
        }

        public bool IsChecked
        {
            get { return isChecked; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { Change(ref enabled, value, FieldType.Enabled); }
        }

        /// <summary>
        /// Number of videos of a playlist, and how many of them are checked.
        /// </summary>
        public int VideoCount
        {
            get { return videoCount; }
            set { Change(ref videoCount, value, FieldType.VideoCount); }
        }

        public int CheckedVideoCount
        {
            get { return checkedVideoCount; }
            set { Change(ref checkedVideoCount, value, FieldType.CheckedVideoCount); }
        }

        public bool Selected { get; set; }

        /// <summary>
        /// Set once the download failed for good, as opposed to being stopped.
        /// </summary>
        public bool IsFailedFatally { get; set; }

        public bool CaptchaDlgIsShown { get; set; }

        public bool IsInProgress
        {
            get
            {
                return state == ItemState.Opening || state == ItemState.Enqueued || state == ItemState.Downloading ||
                       state == ItemState.Paused || state == ItemState.Converting || state == ItemState.Processing;
            }
        }

        /// <summary>
        /// Stops an item that is in progress: it becomes Cancelled. A finished or waiting item
        /// keeps its state.
        /// </summary>
        public void Stop()
        {
            if (IsInProgress)
                State = ItemState.Cancelled;
        }

        /// <summary>
        /// Releases what the item shows: the thumbnail picture, the progress and the status.
        /// </summary>
        public void Clear()
        {
            Image image = thumbnail;
            Thumbnail = null;
            if (image != null)
                image.Dispose();
            Progress = 0;
            Status = "";
        }

        /// <summary>
        /// Forgets the item's cover pictures, so they are neither shown nor saved.
        /// </summary>
        public void ClearInfo()
        {
            Thumbnail = null;
            ImagePath = null;
            YTArtworkPath = null;
        }

        public void EditTitle()
        {
            EventHandler handler = EditTitleRequested;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void Change<T>(ref T field, T value, FieldType type)
        {
            if (Equals(field, value))
                return;
            field = value;
            EventHandler<FieldUpdatedEventArgs> handler = FieldUpdatedEventHandler;
            if (handler != null)
                handler(this, new FieldUpdatedEventArgs(type));
        }
    }

    public class FieldUpdatedEventArgs : EventArgs
    {
        public FieldUpdatedEventArgs(DliItem.FieldType fieldType)
        {
            FieldType = fieldType;
        }

        public DliItem.FieldType FieldType { get; private set; }
    }
}
