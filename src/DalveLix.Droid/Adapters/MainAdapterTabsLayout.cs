/*
 * Backs a tabbed pager with two parallel lists, one of fragments and one of titles. AddFragment
 * fills them in step, so the same index gives a page and its tab label.
 */
using System.Collections.Generic;
using Android.Support.V4.App;
using Java.Lang;

namespace DalveLix.Droid.Adapters
{
    public class MainAdapterTabsLayout : FragmentPagerAdapter
    {
        private List<Android.Support.V4.App.Fragment> _fragmentList;
        private List<string> _fragmentTitleList;

        public override int Count { get { return _fragmentTitleList.Count; } }

        public MainAdapterTabsLayout(FragmentManager manager)
          : base(manager)
        {
            _fragmentList = new List<Android.Support.V4.App.Fragment>();
            _fragmentTitleList = new List<string>();
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            // Titles are shown lowercased and wrapped in a Java string because the pager expects
            // an ICharSequence; "Menu" becomes "menu".
            return new String((_fragmentTitleList[position].ToLower()));
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            return _fragmentList[position];
        }

        public void AddFragment(Android.Support.V4.App.Fragment fragment, string title)
        {
            _fragmentList.Add(fragment);
            _fragmentTitleList.Add(title);
        }
    }
}
