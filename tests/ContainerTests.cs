/*
 * Checks the map and vector containers through their own STL-style calls and through IDictionary.
 * The map test builds three extensions, then traces duplicate inserts, lookups of a missing key,
 * cloning, erasing and clearing on one FileListMap; the vector test inserts and erases by position
 * and checks that disposing leaves the items intact.
 */
using System.Collections.Generic;
using System.Linq;
using cliext;
using cliext.impl;
using Microsoft.VisualC.StlClr;
using OutStickies_DLL;
using Xunit;

namespace OutStickies.Tests
{
    public class ContainerTests
    {
        private static FILE_LIST List(string name)
        {
            return new FILE_LIST { m_hExtName = name };
        }

        [Fact]
        public void MapsHoldUniqueKeysInOrder()
        {
            FileListMap map = new FileListMap();
            IDictionary<string, FILE_LIST> dictionary = map;
            FILE_LIST txt = List("txt");
            dictionary.Add("txt", txt);
            dictionary.Add("gz", List("gz"));
            dictionary.Add("md", List("md"));
            // Adding an existing key neither throws nor replaces: "txt" keeps its first list.
            dictionary.Add("txt", List("other"));
            // Keys come back in ordinal order, not insertion order.
            Assert.Equal(new[] { "gz", "md", "txt" }, dictionary.Keys);
            Assert.Equal(new[] { "gz", "md", "txt" }, dictionary.Select(pair => pair.Value.m_hExtName));
            Assert.Same(txt, dictionary["txt"]);

            GenericPair<FileTreeIterator, bool> inserted = null;
            // Inserting an existing key reports false and hands back the node already stored.
            map.insert(ref inserted, FileMap.make_value("md", List("again")));
            Assert.False(inserted.second);
            Assert.Equal("md", inserted.first._Mynode._Value.second.m_hExtName);

            FileTreeIterator end = map.end();
            Assert.True(map.find("zip").equal_to(ref end));
            Assert.Equal("gz", map.find("gz")._Mynode._Value.second.m_hExtName);

            // Indexing a missing key returns null but adds "zip", which is why the size is 4
            // afterwards.
            Assert.Null(map["zip"]);
            Assert.Equal(4, map.size());

            // The clone is taken with zip present and is unaffected by the erases and the clear
            // below.
            FileListMap copy = (FileListMap)map.Clone();
            Assert.Equal(1, map.erase("zip"));
            Assert.Equal(0, map.erase("zip"));
            // Removing by pair needs the stored value; a different list with the same name is not
            // removed.
            Assert.False(dictionary.Remove(new KeyValuePair<string, FILE_LIST>("txt", List("txt"))));
            Assert.True(dictionary.Remove(new KeyValuePair<string, FILE_LIST>("txt", txt)));
            Assert.Equal(new[] { "gz", "md" }, dictionary.Keys);
            Assert.Equal(new[] { "gz", "md", "txt", "zip" }, ((IDictionary<string, FILE_LIST>)copy).Keys);
            map.clear();
            Assert.Empty(dictionary);
        }

        [Fact]
        public void VectorsInsertAndEraseByPosition()
        {
            FileItemList vector = new FileItemList();
            ListViewItemEx a = new ListViewItemEx { Text = "a" }, b = new ListViewItemEx { Text = "b" }, c = new ListViewItemEx { Text = "c" };
            vector.insert_n(0, 1, c);
            vector.insert_n(0, 2, a);
            vector.insert_n(2, 1, b);
            Assert.Equal("aabc", Texts(vector));
            Assert.Same(b, vector.at(2));

            ListViewItemIterator first = vector.begin(), last = vector.end();
            // first is at offset 1 and last at 4 - 1 = 3, so erase drops positions 1 and 2, the
            // second "a" and "b".
            first.move(1);
            last.move(-1);
            vector.erase(first, last);
            Assert.Equal("ac", Texts(vector));
            vector.erase_n(0, 1);
            Assert.Equal("c", Texts(vector));
            ((System.IDisposable)vector).Dispose();
            Assert.Equal(0, vector.size());
            Assert.Equal("c", c.Text);
        }

        private static string Texts(FileItemList vector)
        {
            string texts = "";
            ListViewItemIterator end = vector.end();
            for (ListViewItemIterator it = vector.begin(); !it.equal_to(ref end); it.next())
                texts += it.get_ref().Text;
            return texts;
        }
    }
}
