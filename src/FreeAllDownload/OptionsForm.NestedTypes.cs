/*
 * Holds the options form's nested enums and delegates, a layout adjuster that records control
 * geometry once and shifts it when the screen DPI is above 96, and static wrappers that cast an
 * object to a Windows Forms type before setting a property, attaching an event handler or running
 * a layout call. The adjuster reads controls through its Owner field, so Owner must hold the
 * OptionsForm before Init runs. AdjustOnDpiChange rebuilds sizes from the values stored by Init
 * rather than from current ones, so calling it again does not stack the offsets.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.DialogForms;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        private enum VideoSite
        {
            NicoVideo,
            DailyMotion
        }

        /// <summary>
        /// Private callback shape that receives an ActivationResult; only code inside OptionsForm
        /// can name this type.
        /// </summary>
        private delegate void AfterRegistrationHandler(ActivationResult res);

        /// <summary>
        /// Public so outside code can supply the step that turns ActivationData into an
        /// ActivationResult.
        /// </summary>
        public delegate ActivationResult PerformRegistrationDelegate(ActivationData data);

        public enum TabType
        {
            Premium,
            General,
            Output,
            Filename,
            Tags,
            Advanced,
            Proxy,
            Accounts
        }

        public enum LinkType
        {
            BuySubscription,
            InstallToolbar
        }

        public enum NamePart
        {
            Numbering,
            Title,
            DownloadDate,
            UploadDate,
            Author,
            ResolutionStandard
        }

        /// <summary>
        /// Init must run before AdjustOnDpiChange, because the adjust step adds fixed pixel offsets
        /// to the baseline fields that Init fills.
        /// </summary>
        private class DpiLayoutAdjuster : LayoutAdjusterBase
        {
            /// <summary>
            /// Typed as object and cast to OptionsForm on every use. A null Owner makes the first
            /// control access throw NullReferenceException, and any other form type throws
            /// InvalidCastException.
            /// </summary>
            public object Owner;

            /// <summary>
            /// This and the following fields hold the geometry as it was when Init ran, and serve
            /// as the fixed baseline for every DPI adjustment.
            /// </summary>
            private int itemsListViewHeight;

            private int listRightLineHeight;

            private int listLeftLineHeight;

            private Point listBottomLineLocation;

            private Point activateButtonLocation;

            private Point browseButtonLocation;

            private Size exampleNameLabelMaximumSize;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void Init(Form e = null)
            {
                // The base initialisation runs first, then the current heights, locations and
                // maximum size are captured from the owner's controls.
                base.Init(e);
                itemsListViewHeight = GetControlHeight(((OptionsForm)Owner).itemsListView);
                listRightLineHeight = GetControlHeight(((OptionsForm)Owner).listRightLine);
                listLeftLineHeight = GetControlHeight(((OptionsForm)Owner).listLeftLine);
                listBottomLineLocation = GetControlLocation(((OptionsForm)Owner).listBottomLine);
                activateButtonLocation = GetControlLocation(((OptionsForm)Owner).activateButton);
                browseButtonLocation = GetControlLocation(((OptionsForm)Owner).browseButton);
                exampleNameLabelMaximumSize = GetControlMaximumSize(((OptionsForm)Owner).exampleNameLabel);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void AdjustOnDpiChange()
            {
                // 96 DPI is the Windows 100% scale. At 120 DPI e is true and the list view becomes
                // scrollable. At exactly 96 it is false, scrolling is turned off, and the method
                // stops there.
                bool e = ((LocalizableForm)Owner).dpiX > 96f;
                SetListViewScrollable(((OptionsForm)Owner).itemsListView, e);
                // At 96 DPI or below none of the offsets below are applied, so the controls keep
                // whatever size and position they already have.
                if (!e)
                {
                    return;
                }
                // The list and the lines framing it grow by the same 9 pixels so the frame stays
                // aligned. A stored list height of 200 becomes 209, whatever the height was before
                // this call.
                SetControlHeight(((OptionsForm)Owner).itemsListView, itemsListViewHeight + 9);
                SetControlHeight(((OptionsForm)Owner).listRightLine, listRightLineHeight + 9);
                SetControlHeight(((OptionsForm)Owner).listLeftLine, listLeftLineHeight + 9);
                // The bottom line moves down 9 pixels to match the taller list and side lines, and
                // its X is kept from the baseline.
                SetControlLocation(((OptionsForm)Owner).listBottomLine, new Point(listBottomLineLocation.X, listBottomLineLocation.Y + 9));
                // Both buttons move down only slightly, the activate button 1 pixel and the browse
                // button 2, with their X unchanged.
                SetControlLocation(((OptionsForm)Owner).activateButton, new Point(activateButtonLocation.X, activateButtonLocation.Y + 1));
                SetControlLocation(((OptionsForm)Owner).browseButton, new Point(browseButtonLocation.X, browseButtonLocation.Y + 2));
                // Only the maximum height grows, by 4 pixels, so a stored 300x40 limit becomes
                // 300x44 and the width cap stays the same.
                SetControlMaximumSize(((OptionsForm)Owner).exampleNameLabel, new Size(exampleNameLabelMaximumSize.Width, exampleNameLabelMaximumSize.Height + 4));
            }

            /// <summary>
            /// Each helper here casts its object argument to the control type it needs, so a
            /// mismatched argument throws InvalidCastException.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetControlHeight(object e)
            {
                return ((Control)e).Height;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Point GetControlLocation(object e)
            {
                return ((Control)e).Location;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Size GetControlMaximumSize(object e)
            {
                return ((Control)e).MaximumSize;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetListViewScrollable(object e, bool m)
            {
                ((ListView)e).Scrollable = m;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetControlHeight(object e, int m)
            {
                ((Control)e).Height = m;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetControlLocation(object e, Point m)
            {
                ((Control)e).Location = m;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetControlMaximumSize(object e, Size m)
            {
                ((Control)e).MaximumSize = m;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureBoxTabStop(object e, bool m)
        {
            ((PictureBox)e).TabStop = m;
        }

        /// <summary>
        /// Adds the handler with += without removing anything first, so calling this twice with the
        /// same handler makes it run twice per value change.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddValueChangedHandler(object e, object m)
        {
            ((NumericUpDown)e).ValueChanged += (EventHandler)m;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTabHotTrack(object e, bool m)
        {
            ((TabControl)e).HotTrack = m;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTabSelectedIndex(object e, int m)
        {
            ((TabControl)e).SelectedIndex = m;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAcceptButton(object e, object m)
        {
            ((Form)e).AcceptButton = (IButtonControl)m;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoScaleMode(object e, AutoScaleMode m)
        {
            ((ContainerControl)e).AutoScaleMode = m;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCancelButton(object e, object m)
        {
            ((Form)e).CancelButton = (IButtonControl)m;
        }

        /// <summary>
        /// Returns the control's child collection typed as object, and callers must cast it back
        /// before adding or removing children.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetControls(object e)
        {
            return ((Control)e).Controls;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetKeyPreview(object e, bool m)
        {
            ((Form)e).KeyPreview = m;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMinimizeBox(object e, bool m)
        {
            ((Form)e).MinimizeBox = m;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlName(object e, object m)
        {
            ((Control)e).Name = (string)m;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShowInTaskbar(object e, bool m)
        {
            ((Form)e).ShowInTaskbar = m;
        }

        /// <summary>
        /// Like the other Add...Handler wrappers, this casts m to the exact delegate type the event
        /// expects, so a delegate of another type throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddActivatedHandler(object e, object m)
        {
            ((Form)e).Activated += (EventHandler)m;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddFormClosingHandler(object e, object m)
        {
            ((Form)e).FormClosing += (FormClosingEventHandler)m;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddLoadHandler(object e, object m)
        {
            ((Form)e).Load += (EventHandler)m;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddShownHandler(object e, object m)
        {
            ((Form)e).Shown += (EventHandler)m;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddKeyUpHandler(object e, object m)
        {
            ((Control)e).KeyUp += (KeyEventHandler)m;
        }

        /// <summary>
        /// Passing true makes any layout that was held back by SuspendLayout run immediately.
        /// Passing false only lifts the suspension.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumeControlLayout(object e, bool m)
        {
            ((Control)e).ResumeLayout(m);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PerformControlLayout(object e)
        {
            ((Control)e).PerformLayout();
        }

        /// <summary>
        /// Closes a BeginInit/EndInit pair on a component that supports batched initialisation, so
        /// its pending settings are applied now.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EndComponentInit(object e)
        {
            ((ISupportInitialize)e).EndInit();
        }

        /// <summary>
        /// Behaves the same as ResumeControlLayout: the flag is passed straight to ResumeLayout.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumeLayoutWithArg(object e, bool m)
        {
            ((Control)e).ResumeLayout(m);
        }

        /// <summary>
        /// Forces an immediate layout pass on the control, as PerformControlLayout does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PerformLayoutPass(object e)
        {
            ((Control)e).PerformLayout();
        }
    }
}
