/*
 * Serializable leaf of a TreeViewKey: one value string with its own selection flag, stored in a
 * plain backing field.
 */
namespace RalmeNo.Export
{
    [System.Serializable]
    public class TreeViewValue
    {
        private bool mIsSelectedValue;

        public string Value { get; set; }

        public bool IsSelectedValue
        {
            get { return mIsSelectedValue; }
            set
            {
                mIsSelectedValue = value;
            }
        }
    }
}
