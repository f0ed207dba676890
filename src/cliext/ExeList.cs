/*
 * Map from extension name to program entry; Clone copies through the copy constructor.
 */
namespace cliext
{
    internal class ExeList : cliext.impl.PgPairMap
    {
        public ExeList()
        {
        }
        public ExeList(ExeList right) : base(right)
        {
        }

        public override object Clone()
        {
            return new ExeList(this);
        }
    }
}
