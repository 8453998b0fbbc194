/*
 * Checks three accounts (an empty user name, an unknown one and a named one) with both account
 * queries and prints each code, message and user id. Then it builds upload object 1, gives it a
 * proxy, credentials, video options and speed limits, and reads back its result fields. Finally it
 * stops that upload and then all uploads, and queries pause, resume and the running count.
 */
using System;
using AlnoZa.Utils;
using AlnoZa.Utils.UploadTypes;
using YouTubeUploaderBridge;

/// <summary>
/// Calls the uploader bridge as its native caller does: the account checks (the sign-in service
/// can't be reached here, so they end in the bridge's refusal codes), then one upload object's
/// setters, getters and stop.
/// </summary>
static class Program
{
    static unsafe int Main()
    {
        foreach (string[] account in new[] { new[] { "", "secret" }, new[] { "no such user", "secret" }, new[] { "someone", "secret" } })
        {
            CheckCredentialsResult check = UploaderBridgeClr.checkYoutubeUserCredentials(account[0], account[1]);
            YotubeUserIdResult id = UploaderBridgeClr.queryYoutubeUserId(account[0], account[1]);
            // Split('\n')[0] keeps only the first line of each message, so a multi-line refusal
            // prints on one console line.
            Console.WriteLine("user \"{0}\": credentials {1} ({2}), user id \"{3}\" {4}",
                account[0], check.errorCode, check.message.Split('\n')[0].Trim(), id.yotubeUserId, id.errorCode);
        }

        using (var upload = new UploaderBridgeClr(1, new PropsProvider(), Logger.GetLogger("UploaderBridgeExample")))
        {
            upload.setProxy(new NetProxy { Address = "127.0.0.1", Port = 3128 });
            upload.setYoutubeCredentials(new YoutubeCredentials { UserName = "someone", UserPassword = "secret" });
            upload.setVideoOptions(new VideoOptions { Id = 1, FilePath = "clip.mp4", Title = "A clip", Category = "Music" });
            upload.setMaxUploadSpeed(512f);
            upload.setMaxUploadSpeedDelta(64f);
            var callback = new YTU_ItemUploadCallback();
            // The callback is a local, so its address is valid only while this method runs; it is
            // handed to the bridge here and cleared again at the end of the using block.
            UploaderBridgeClr.setCallback(&callback);
            Console.WriteLine("upload 1: result {0}, time {1}, link \"{2}\", error \"{3}\"",
                upload.getUploadResult(), upload.getUploadTime(), upload.getUploadVideoLink(), upload.getUploadErrorMessage());
            UploaderBridgeClr.stopUpload(1);
            UploaderBridgeClr.stopUploadAll();
            Console.WriteLine("pause {0}, resume {1}, uploads running {2}",
                UploaderBridgeClr.pauseUpload(1), UploaderBridgeClr.resumeUpload(1), UploaderBridgeClr.getUploaderCount());
            UploaderBridgeClr.setCallback(null);
        }
        return 0;
    }
}
