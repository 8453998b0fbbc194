/*
 * Tests for the engine's data handling. VideoInfoDeserializer turns video info JSON into a list of
 * streams and writes its top-level values into a props cache. VssErrCodes maps component error
 * codes to the program's codes. StreamSorting.StreamComparer orders streams so the largest frame,
 * or for sound the largest size, comes first.
 */
using System.Collections.Generic;
using AlnoZa.dlhpr_extern;
using AlnoZa.Utils;
using FreeAllDownload;
using Xunit;

public class EngineDataTests
{
    /// <summary>
    /// Records every value the deserializer sets so the tests can read it back. Both overloads
    /// write into one dictionary, so a key keeps the type of its last set: viewCount is compared as
    /// an int.
    /// </summary>
    class PropsCache : IPropsCache
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public void set(string key, string value) { Values[key] = value; }
        public void set(string key, int value) { Values[key] = value; }
    }

    [Fact]
    public void InfoJsonGivesStreamsAndProperties()
    {
        var cache = new PropsCache();
        var vid = new VideoInfoDeserializer(cache);
        string json = "{\"id\":\"vid1\",\"author\":\"Ann\",\"viewCount\":7,\"adaptiveFormats\":[" +
            "{\"url\":\"http://127.0.0.1/m/v.mp4?a=1\\u0026b=2\",\"itag\":2,\"contentLength\":\"1000\",\"width\":640,\"bitrate\":300}," +
            "{\"url\":\"http://127.0.0.1/m/a.m4a\",\"itag\":5,\"contentLength\":\"200\"}," +
            "{\"url\":\"http://127.0.0.1/m/x\",\"itag\":0}]}";

        // Zero means the parse succeeded.
        Assert.Equal(0u, vid.parse(json));
        Assert.Equal(3, vid.m_vStreams.Count);
        Assert.Equal("http://127.0.0.1/m/v.mp4?a=1&b=2", vid.m_vStreams[0].StreamUrl);
        Assert.Equal(1000ul, vid.m_vStreams[0].Size);
        Assert.Equal(640, vid.m_vStreams[0].FrameWidth);
        // Itag 5 gives a sound stream, while itag 0 gives an MP4 stream whose missing length
        // becomes ulong.MaxValue.
        Assert.Equal(WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO, vid.m_vStreams[1].VideoFormat);
        Assert.Equal(WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4, vid.m_vStreams[2].VideoFormat);
        Assert.Equal(ulong.MaxValue, vid.m_vStreams[2].Size);
        Assert.Equal("vid1", cache.Values["id"]);
        Assert.Equal("Ann", cache.Values["author"]);
        Assert.Equal(7, cache.Values["viewCount"]);

        // A view count past the int range is kept at its top, and the values after it are still read.
        Assert.Equal(0u, vid.parse(json.Replace("\"viewCount\":7", "\"viewCount\":3000000000,\"likes\":5")));
        Assert.Equal(int.MaxValue, cache.Values["viewCount"]);
        Assert.Equal(5, cache.Values["likes"]);
    }

    [Fact]
    public void InfoJsonWithoutStreamsOrEmptyIsRejected()
    {
        var vid = new VideoInfoDeserializer(new PropsCache());
        // A document without streams, or text that isn't JSON, returns 1 with an error message
        // set; empty input returns 2.
        Assert.Equal(1u, vid.parse("{\"id\":\"x\"}"));
        Assert.NotNull(vid.getLastError());
        Assert.Equal(2u, vid.parse(""));
        Assert.Equal(1u, vid.parse("not json"));
    }

    /// <summary>
    /// Most codes pass through unchanged; 4003 and 50 both become 1.
    /// </summary>
    [Theory]
    [InlineData(0u, 0u)]
    [InlineData(404u, 404u)]
    [InlineData(12002u, 12002u)]
    [InlineData(103006u, 103006u)]
    [InlineData(1008u, 1008u)]
    [InlineData(4001u, 4001u)]
    [InlineData(3000u, 3000u)]
    [InlineData(4003u, 1u)]
    [InlineData(50u, 1u)]
    public void ComponentErrorsMapToTheProgramsCodes(uint component, uint expected)
    {
        Assert.Equal(expected, VssErrCodes.ComponentErrorToInternalError(component));
    }

    static VssHelpers.StreamDef Stream(int height, int width, ulong size, WebMediaFormatType format)
    {
        return new VssHelpers.StreamDef("u", (uint)width, 0, height, size, format, true);
    }

    [Fact]
    public void StreamsSortLargestFrameFirst()
    {
        var streams = new List<VssHelpers.StreamDef>
        {
            Stream(360, 640, 10, WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4),
            Stream(1080, 1920, 30, WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4),
            Stream(720, 1280, 20, WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4),
            Stream(720, 960, 25, WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4),
        };
        // The two 720-high streams are ordered by width, 1280 before 960, so width decides between
        // equal heights.
        streams.Sort(new StreamSorting.StreamComparer());
        Assert.Equal(new[] { 1920, 1280, 960, 640 }, streams.ConvertAll(s => s.FrameWidth).ToArray());
    }

    [Fact]
    public void AudioStreamsSortBySize()
    {
        var streams = new List<VssHelpers.StreamDef>
        {
            Stream(0, 0, 10, WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO),
            Stream(0, 0, 30, WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO),
        };
        // Sound streams have no frame, so the larger size (30 over 10) goes first.
        streams.Sort(new StreamSorting.StreamComparer());
        Assert.Equal(30ul, streams[0].Size);
    }
}
