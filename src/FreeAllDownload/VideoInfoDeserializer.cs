/*
 * Parses a JSON description of a video and records its top-level values in the supplied property
 * cache under their JSON key names. Each entry of "adaptiveFormats" becomes a StreamDef appended
 * to the public m_vStreams list. parse returns 0 on success, 1 when any exception is caught
 * (message kept for getLastError) and 2 for empty input. The list is created only in the
 * constructor, so streams from repeated parse calls accumulate.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace FreeAllDownload
{
   public class VideoInfoDeserializer
   {
      private AlnoZa.Utils.IPropsCache m_propsCache;
      /// <summary>
      /// Cleared at the start of every parse call, so it holds text only after a parse that
      /// returned 1.
      /// </summary>
      private string m_lastError;

      public string getLastError()
      {
         return m_lastError;
      }

      public VideoInfoDeserializer(AlnoZa.Utils.IPropsCache propsCache)
      {
         m_propsCache = propsCache;
         m_vStreams = new List<AlnoZa.Utils.VssHelpers.StreamDef>();
      }

      static VideoInfoDeserializer()
      {
         s_sQuot = new char[]{'"'};
      }

      private string unquote(string s)
      {
         var unquoted = s.Trim(s_sQuot);
         return unquoted.Replace(@"\u002F", @"/");
      }

      public uint parse(string sIn)
      {
         m_lastError = null;
         if (sIn.Length == 0)
         {
            return 2;
         }      
         try
         {
            sIn = sIn.Replace(@"\u0026", @"&");
            var root = JObject.Parse(sIn);


            string key;
            key = "id";
            if (root[key] != null)
            {
               m_propsCache.set(key, unquote(root[key].ToString()));
            }

            // A missing "adaptiveFormats" gives null here, and the loop then throws, so parse
            // returns 1 with "id" already cached.
            var value = (JArray)(root["adaptiveFormats"]);
            foreach (var jsonLines in value.Children())
            {
               uint br;
               uint len;
               long cl;
               int format;
               AlnoZa.Utils.VssHelpers.StreamDef streamDef;

               string strUrl = "";
               key = "url";
               if (jsonLines[key] != null)
               {
                  strUrl = unquote(jsonLines[key].ToString());
               }

               key = "itag";
               // A missing itag becomes -1; an itag of 0 is changed to 2 further down.
               format = jsonLines[key] != null ? (int)jsonLines[key] : -1;

               key = "approxDurationMs";
               int formatId;
               // The duration value is kept as the stream's FormatId, or 0 when absent.
               formatId = jsonLines[key] != null ? (int)jsonLines[key] : 0;

               key = "contentLength";
               var strContentLength = jsonLines[key];
               // A missing length stays -1, which the ulong cast below turns into ulong.MaxValue;
               // a negative length is raised to 0.
               if (strContentLength == null)
               {
                  cl = -1;
               }
               else
               {                        
                  cl = (long)strContentLength;
                  if (cl < 0)
                  {
                     cl = 0;
                  }
               }

               key = "width";
               // The stream's width is passed as the len argument.
               len = jsonLines[key] != null ? (uint)jsonLines[key] : 0;

               key = "bitrate";
               br = jsonLines[key] != null ? (uint)jsonLines[key] : 0;

               if (format == 0)
               {
                  format = 2;
               }

               // An empty or marker-free URL makes the stream a non-video one.
               bool isVideoStream = strUrl.Contains("VIDEO_MARKER_1")
                  || strUrl.Contains("VIDEO_MARKER_2")
                  || strUrl.Contains("VIDEO_MARKER_3")
                  || strUrl.Contains("VIDEO_MARKER_4")
                  || strUrl.Contains("VIDEO_MARKER_5")
                  || strUrl.Contains("VIDEO_MARKER_6")
                  || strUrl.Contains("VIDEO_MARKER_7");

               streamDef = new AlnoZa.Utils.VssHelpers.StreamDef(strUrl, len, br, 0, (ulong)cl, (AlnoZa.dlhpr_extern.WebMediaFormatType)format, isVideoStream);
               streamDef.FormatId = formatId;
               m_vStreams.Add(streamDef);
            }

            key = "author";
            if (root[key] != null)
            {
               m_propsCache.set(key, unquote(root[key].ToString()));
            }

            key = "ownerChannelName";
            if (root[key] != null)
            {
               m_propsCache.set(key, unquote(root[key].ToString()));
            }

            key = "viewCount";
            if (root[key] != null)
            {
               // Clamped to int.MaxValue, e.g. 3000000000 is stored as 2147483647.
               m_propsCache.set(key, (int)Math.Min((long)root[key], int.MaxValue));
            }

            key = "lengthSeconds";
            if (root[key] != null)
            {
               m_propsCache.set(key, unquote(root[key].ToString()));
            }

            key = "thumbnail";
            if (root[key] != null)
            {
               m_propsCache.set(key, unquote(root[key].ToString()));
            }

            key = "thumbnailUrl";
            if (root[key] != null)
            {
               m_propsCache.set(key, unquote(root[key].ToString()));
            }

            key = "likes";
            if (root[key] != null)
            {
               // Cast without the clamp used for viewCount.
               m_propsCache.set(key, (int)root[key]);
            }

            // The other top-level values (title, duration, owner, upload date, ...) are kept under
            // their own names for the readers of those keys.
            foreach (var property in root.Properties())
            {
               // Sets keys handled above again with the same conversions; values that are neither
               // integers nor strings (floats, booleans, objects, arrays) are skipped.
               if (property.Value.Type == JTokenType.Integer)
                  m_propsCache.set(property.Name, (int)Math.Min((long)property.Value, int.MaxValue));
               else if (property.Value.Type == JTokenType.String)
                  m_propsCache.set(property.Name, unquote(property.Value.ToString()));
            }
         }

         catch(Exception e)
         {
            // The inner exception's message is appended directly, with no separator.
            m_lastError = e.Message + ((e.InnerException == null) ? "" : "" + e.InnerException.Message);            
            return 1;
         }

         return 0;
      }

      /// <summary>
      /// Filled by parse in JSON order and never cleared by this class.
      /// </summary>
      public List <AlnoZa.Utils.VssHelpers.StreamDef> m_vStreams;
      private static char[] s_sQuot;
   }
}
