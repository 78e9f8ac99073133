/*
 * Shared text constants for inspector header labels, plus bracket pieces for building more.
 */
namespace LegacyOfSinRefactor
{
    public static class HeaderTitles
    {
        public const string Debug = "[Debug]";
        public const string Events = "[Events]";
        public const string Injections = "[Injections]";
        public const string Prefix = "[";
        public const string Suffix = "]";
    }
}
