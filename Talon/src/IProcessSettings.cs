/*
 * Exposes two read-write boolean settings that concern trace collection.
 */
namespace Talon
{
    public interface IProcessSettings
    {
        public bool ApplyFiltersDuringTraceCollect { get; set; }
        public bool ShowTracesDuringCollect { get; set; }
    }
}
