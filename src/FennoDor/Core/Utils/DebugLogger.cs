/*
 * Base for log back ends: Init and Uninit forward to the subclass hooks, and Log takes a type, a
 * category and the text.
 */
namespace FennoDor.Core.Utils
{
    public abstract class DebugLogger
    {
        protected bool ConsoleInitialized = false;
        public abstract void Log(OutputTypes outputType, OutputCategory outputCat, string outputText);
        protected abstract void OnInit();
        protected abstract void OnUninit();

        public void Init()
        {
            OnInit();
        }

        public void Uninit()
        {
            OnUninit();
        }
    }
}
