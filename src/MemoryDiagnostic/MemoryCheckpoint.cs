/*
 * Read-only pair of a label and a memory-usage reading; the internal constructor limits creation
 * to this assembly.
 */
namespace MemoryDiagnostic
{
    public class MemoryCheckpoint
    {
        internal MemoryCheckpoint(string text, long memoryUsage)
        {
            Text = text;
            MemoryUsage = memoryUsage;
        }

        public string Text
        {
            get;
            private set;
        }

        public long MemoryUsage
        {
            get;
            private set;
        }
    }
}
