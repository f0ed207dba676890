/*
 * Declares types shared with the tree view: event delegates that report a comment list or error
 * text, option enums for comment display, list view style and search matching, and IIdList, which
 * exposes a node's path and its shell ID lists.
 */
namespace OutStickies_DLL
{
    public delegate void AddCommentHandler(object sender, global::cliext.FileItemList commentlist);

    public delegate void AddErrorHandler(object sender, string error);

    public enum COMMENTVIEW_OPTION
    {
        LIST = 0,
        NUMBER = 1,
        OMIT = 2,
    }

    public interface IIdList
    {
        string GetFilePath();
        unsafe _ITEMIDLIST* GetIdList();
        /// <summary>
        /// RMDirectory compares this value with a full item ID list using ILIsEqual.
        /// </summary>
        unsafe _ITEMIDLIST* GetIdListAll();
        unsafe char* CreateSavePath();
    }

    public enum LISTVIEW_OPTION
    {
        LARGEICON = 0,
        DETAILS = 1,
        SMALLICON = 2,
        LIST = 3,
        TILE = 4,
        COMMENTICON = 5,
    }

    public enum SEARCH_OPTION
    {
        PERFECT_MATCHING = 0,
        BEGINS_WITH_MATCHING = 1,
        ENDS_WITH_MATCHING = 2,
        PARTIAL_MATCHING = 3,
        ALL = 4,
    }
}
