/*
 * A recycler adapter that displays a list of strings using the row_choice layout. It reports each
 * row tap as a position through ItemClick, so a caller holding the same list can map the position
 * back to its own data.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace DalveLix.Droid.Adapters
{
    public class StringListAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;

        private readonly IList<string> _items;

        public StringListAdapter(IList<string> items)
        {
            // The list is stored by reference, and ItemCount and binding read it on each call.
            _items = items;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            if (viewHolder is StringListAdapterViewHolder holder)
                holder.Text.Text = _items[position];
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_choice, parent, false);
            // Each holder gets OnClick, which forwards the position to whoever subscribed to
            // ItemClick.
            return new StringListAdapterViewHolder(itemView, OnClick);
        }

        public override int ItemCount => _items.Count;

        void OnClick(int position) => ItemClick?.Invoke(this, position);
    }

    public class StringListAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView Text { get; private set; }

        public StringListAdapterViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            Text = itemView.FindViewById<TextView>(Resource.Id.choiceText);

            // AdapterPosition is read when the tap happens, not when the holder is created, so a
            // recycled holder reports the row it currently shows.
            itemView.Click += (sender, e) => listener(AdapterPosition);
        }
    }
}
