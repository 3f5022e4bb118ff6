/*
 * Declares one delegate type with no parameters and no return value.
 */
namespace TALRORO.ADAgent.Windows
{
    /// <summary>
    /// Callers must capture any inputs in the lambda or target method.
    /// </summary>
    public delegate void DelegateDispatcher();

}
