/*
 * Holds fixed English captions for the graphics-card encoding option and its speed notes; each
 * property returns a constant literal, not a translated resource.
 */
namespace AlnoZa.Resources
{
    /// <summary>
    /// Captions of the encoding options.
    /// </summary>
    public static class LocalizedStrings
    {
        public static class Header
        {
            public static string AccelerateEncoding => "Accelerate encoding with the graphics card";
            public static string Option1_GPU_SPEED => "up to 2x faster";
            public static string Option2_GPU_SPEED => "faster";
            public static string Option3_GPU_SPEED => "up to 4x faster";
        }
    }
}
