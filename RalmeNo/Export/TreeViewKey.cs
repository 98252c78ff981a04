/*
 * Serializable tree entry: a key string, a selection flag and a list of child TreeViewValue items,
 * which the constructor starts as an empty list rather than null.
 */
using System.Collections.Generic;

namespace RalmeNo.Export
{
    [System.Serializable]
    public class TreeViewKey
    {
        private bool mIsSelectedKey;

        public TreeViewKey()
        {
            Values = new List<TreeViewValue>();
        }

        public bool IsSelectedKey
        {
            get { return mIsSelectedKey; }
            set
            {
                mIsSelectedKey = value;
            }
        }

        public string Key { get; set; }

        public List<TreeViewValue> Values { get; set; }
    }
}
