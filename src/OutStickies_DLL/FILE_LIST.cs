/*
 * Pairs an extension string with its list of file items.
 */
using stdcli = cliext ;

namespace OutStickies_DLL
{
    public class FILE_LIST
    {
        public string m_hExtName;
      public stdcli.FileItemList m_hItemList;
      public FILE_LIST()
      {
      }
    }
}
