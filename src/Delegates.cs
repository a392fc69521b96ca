/// <summary>
/// Call-back signatures passed between managers.
/// </summary>
public class Delegates
{
    public delegate void FunctionCallBackBenchmark(bool _bSuccess);
}
