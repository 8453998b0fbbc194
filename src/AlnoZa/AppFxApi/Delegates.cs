/*
 * Declares void callback signatures taking nothing, a string, a double or an int.
 */
namespace AlnoZa.AppFxApi
{
    public delegate void VoidDelegate();

    public delegate void VoidStringDelegate(string value);

    public delegate void VoidDoubleDelegate(double value);

    public delegate void VoidIntDelegate(int value);
}
