// Stand-in for the support library's RecyclerView, LinearLayoutManager and ItemTouchHelper, and for XamarinItemTouchHelper's swipe callback.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.StandIn;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;

namespace Android.Support.V7.Widget
{
    public class RecyclerView : ViewGroup
    {
        internal readonly List<ViewHolder> Holders = new List<ViewHolder>();
        internal ItemTouchHelper TouchHelper;
        private Adapter _adapter;

        public RecyclerView(Context context)
            : base(context)
        {
        }

        public bool HasFixedSize { get; set; }

        /// <summary>
        /// The layout manager is ignored in this stub, unlike Android, where a RecyclerView without
        /// one lays out no items.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout)
        {
        }

        public void SetAdapter(Adapter adapter)
        {
            _adapter?.Recyclers.Remove(this);
            lock (Device.Gate)
                Holders.Clear();
            _adapter = adapter;
            adapter?.Recyclers.Add(this);
            Bind();
        }

        /// <summary>
        /// Item views are reached through Holders and not as children, unlike Android, where bound
        /// item views are children of the RecyclerView.
        /// </summary>
        internal override IEnumerable<View> Shown => Enumerable.Empty<View>();

        internal void Bind()
        {
            lock (Device.Gate)
            {
                var old = Holders.ToArray();
                Holders.Clear();
                // Every item gets a bound holder at once in this stub, unlike Android, which
                // creates and binds holders only for items on screen.
                for (var i = 0; i < (_adapter?.ItemCount ?? 0); i++)
                {
                    var type = _adapter.GetItemViewType(i);
                    var holder = i < old.Length && old[i].ItemViewType == type ? old[i] : _adapter.OnCreateViewHolder(this, type);
                    holder.ItemViewType = type;
                    holder.AdapterPosition = i;
                    Holders.Add(holder);
                    _adapter.OnBindViewHolder(holder, i);
                }
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Recyclers = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public virtual int GetItemViewType(int position) => 0;

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public void NotifyDataSetChanged()
            {
                foreach (var view in Recyclers.ToArray())
                    view.Bind();
            }

            /// <summary>
            /// One changed item rebinds the whole list here, unlike Android, which rebinds only
            /// that position.
            /// </summary>
            public void NotifyItemChanged(int position) => NotifyDataSetChanged();

        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }

            public int AdapterPosition { get; internal set; } = -1;

            public int ItemViewType { get; internal set; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
        }
    }
}

namespace Android.Support.V7.Widget.Helper
{
    public class ItemTouchHelper : Java.Lang.Object
    {
        public const int Up = 1;
        public const int Down = 2;
        public const int Left = 4;
        public const int Right = 8;
        public const int Start = 16;
        public const int End = 32;

        internal readonly Callback Handler;

        public ItemTouchHelper(Callback callback)
        {
            Handler = callback;
        }

        public void AttachToRecyclerView(RecyclerView recyclerView) => recyclerView.TouchHelper = this;

        public abstract class Callback : Java.Lang.Object
        {
            public virtual bool IsLongPressDragEnabled => true;

            public virtual bool IsItemViewSwipeEnabled => true;

            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => dragFlags | swipeFlags | (swipeFlags << 8) | (dragFlags << 16);

            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);

            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);

            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
        }
    }
}

namespace XamarinItemTouchHelper
{
    public interface IItemTouchHelperAdapter
    {
        bool OnItemMove(int fromPosition, int toPosition);

        void OnItemDismiss(int position);
    }

    public interface IItemTouchHelperViewHolder
    {
        void OnItemSelected();

        void OnItemClear();
    }

    public class SimpleItemTouchHelperCallback : ItemTouchHelper.Callback
    {
        private readonly IItemTouchHelperAdapter _adapter;

        public SimpleItemTouchHelperCallback(IItemTouchHelperAdapter adapter)
        {
            _adapter = adapter;
        }

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) =>
            MakeMovementFlags(ItemTouchHelper.Up | ItemTouchHelper.Down, ItemTouchHelper.Start | ItemTouchHelper.End);

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target) =>
            viewHolder.ItemViewType == target.ItemViewType && _adapter.OnItemMove(viewHolder.AdapterPosition, target.AdapterPosition);

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction) => _adapter.OnItemDismiss(viewHolder.AdapterPosition);
    }
}
