/*
 * Declares a plugin lifecycle of four parameterless calls: Start, Stop, Pause and Resume.
 */
namespace Zalvazo.Profiler.Plugins
{
    public interface IPlugin
    {
        void                    Start();
        void                    Stop();
        void                    Pause();
        void                    Resume();
    }
}
