/*
 * Adds a static helper that builds the key and program pair used by the map's insert calls.
 */
using Microsoft.VisualC.StlClr;
using OutStickies_DLL;

namespace cliext.impl
{
    internal class PgPairMap : PgPairCollection
    {
        public PgPairMap()
        {
        }
        public PgPairMap(PgPairMap right) : base(right)
        {
        }

        public static GenericPair<string, OutStickiesPG> make_value(string key, OutStickiesPG mapped)
        {
            return new GenericPair<string, OutStickiesPG>(key, mapped);
        }
    }
}
