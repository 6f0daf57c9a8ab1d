/*
 * Defines logging severity levels, each occupying its own single bit value.
 */
namespace BkLogger
{
    public enum LOG_LEVEL
    {
        DEBUG = 0x01,
        INFO = 0x02,
        WARN = 0x04,
        ERROR = 0x08
    }
}
