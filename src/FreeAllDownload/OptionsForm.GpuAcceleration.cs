/*
 * Sets up the GPU acceleration section of the options form from values stored in provider.
 * InitializeAccelerationOptions raises both connection limits for activated copies and decides
 * whether GPU encoding can be offered. It then calls UpdateGpuLogo and ShowEncoderStatus to draw
 * the matching pictures and label. Both methods read the same stored GPU settings rather than
 * passing them along. Pictures are embedded resources whose names are built from fixed prefixes
 * and suffixes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using AlnoZa.Resources;
using static AlnoZa.AppFxApi.Defs;
using AlnoZa.DialogForms;
using AlnoZa.VideoUtils;
using FreeAllDownload.Properties;
using AlnoZa.VideoFileToIPOD_EXTERN;

namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        private void InitializeAccelerationOptions()
        {
            // Activated copies get the acceleration limit on both the acceleration and proxy
            // counters; otherwise the counters keep their current values.
            if (provider.get<bool>(Defs.PN.IsActivated.ToString(), false))
            {
            accelerationConnectionsUpDown.Value = Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;
            proxyConnectionsUpDown.Value = Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;
            }

            EGpuTranscoder gpu = (EGpuTranscoder)provider.get<int>(Defs.PN.TranscoderAvailableType.ToString(), 0);
            // A missing availability setting defaults to -1, so it never passes the zero check
            // below.
            var cipo = (SystemHelper.ETranscoderAvailability)provider.get<int>(Defs.PN.TranscoderAvailability.ToString(), -1);

            bool bForbidAccelerateEncoding = provider.get<bool>(Defs.PN.ForbidAccelerateEncodingOption.ToString(), false);

            // Offering GPU encoding needs all three conditions: encoding is not forbidden,
            // availability equals zero, and the GPU type is not none. The saved preference alone
            // can't enable it.
            bool bTranscoderAval = !bForbidAccelerateEncoding && cipo == 0 && gpu != EGpuTranscoder.kGpu_None;
            accelerateEncodingCheckBox.Checked = (bTranscoderAval && provider.get<bool>(Defs.PN.AccelerateEncoding.ToString()));
            accelerateEncodingCheckBox.Enabled = bTranscoderAval;

            // The help link is shown exactly when the checkbox is disabled.
            accelerationHelpLink.Visible = !bTranscoderAval;

            UpdateGpuLogo();
            ShowEncoderStatus(true);
        }

        private void UpdateGpuLogo()
        {
            var cipo = (SystemHelper.ETranscoderAvailability)provider.get<int>(Defs.PN.TranscoderAvailability.ToString(), -1);
            EGpuTranscoder gpu = (EGpuTranscoder)provider.get<int>(Defs.PN.TranscoderAvailableType.ToString(), 0);

            string imageName = "FreeAllDownload.images.info_gpu";
            // Example: an ATI GPU with nonzero availability loads info_gpu_ATI_problem.png, while
            // any type other than CUDA or ATI hides the picture.
            if (gpu == EGpuTranscoder.kGpu_CUDA)
                imageName += "_NV";
            else if (gpu == EGpuTranscoder.kGpu_ATI)
                imageName += "_ATI";
            else
                imageName = null;

            gpuLogoPicture.SizeMode = PictureBoxSizeMode.AutoSize;
            if (string.IsNullOrEmpty(imageName))
                gpuLogoPicture.Visible = false;
            else
                gpuLogoPicture.Image = new Bitmap(typeof(AlnoZa.Resources.CommonData).Assembly.GetManifestResourceStream(string.Concat(imageName, cipo == 0 ? "" : "_problem", ".png")));

            // The bracketed speed text depends on GPU type, and every type besides ATI and CUDA,
            // including none, uses the second option's text.
            if (gpu == EGpuTranscoder.kGpu_ATI)
                accelerateEncodingCheckBox.Text = String.Format("{0} [{1}]", LocalizedStrings.Header.AccelerateEncoding, LocalizedStrings.Header.Option1_GPU_SPEED);
            else if (gpu == EGpuTranscoder.kGpu_CUDA)
                accelerateEncodingCheckBox.Text = String.Format("{0} [{1}]", LocalizedStrings.Header.AccelerateEncoding, LocalizedStrings.Header.Option3_GPU_SPEED);
            else
                accelerateEncodingCheckBox.Text = String.Format("{0} [{1}]", LocalizedStrings.Header.AccelerateEncoding, LocalizedStrings.Header.Option2_GPU_SPEED);
        }

        private void ShowEncoderStatus(bool accelerated)
        {
            encoderStatusPicture.SizeMode = PictureBoxSizeMode.AutoSize;
            // Passing false selects encoder_status_off.png instead of encoder_status.png.
            encoderStatusPicture.Image = new Bitmap(typeof(AlnoZa.Resources.CommonData).Assembly.GetManifestResourceStream(string.Concat("FreeAllDownload.images.encoder_status", accelerated ? "" : "_off", ".png")));
        }
    }
}
