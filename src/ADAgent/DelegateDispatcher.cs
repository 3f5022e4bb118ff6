/*
 * Declares a parameterless, void-returning delegate type in this namespace.
 */
namespace TALRORO.ADAgent
{
    public delegate void DelegateDispatcher();
}
