/// <summary>
/// Pairs a primary error code with a secondary subcode.
/// </summary>
public struct ErrCode
{
    public int Code;
    public int SubCode;
}
