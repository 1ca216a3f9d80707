/*
 * Lists variation groups, each as a cell with the group name above a horizontal list of its
 * variations. Every bind builds a new VariationsAdapter for the group and tells it whether the
 * group allows multiple selection. The nested list therefore takes on the settings of whatever
 * group the recycled cell now shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using DalveLix.Dtos;

namespace DalveLix.Droid.Adapters
{
    public class VariationGroupsAdapter : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        private readonly ICollection<VariationGroupDto> _variationsGroups;

        Android.Content.Context _context;

        public event EventHandler<int> ItemClick;

        public VariationGroupsAdapter(Android.Content.Context context, ICollection<VariationGroupDto> variationsGroups)
            : base()
        {
            _context = context;
            _variationsGroups = variationsGroups;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // ElementAt on an ICollection walks the sequence when it is not an indexable list, so
            // binding position n may step through n items.
            var item = _variationsGroups.ElementAt(position);

            var holder = viewHolder as VariationGroupsAdapterViewHolder;
            if (holder == null) return;

            holder.VariationGroupName.Text = item.Name;

            VariationsAdapter variationAdapter = new VariationsAdapter(item.Variations);
            variationAdapter.SetMultiselection(item.AllowMultipleSelection);
            LinearLayoutManager variationRecyclerViewLayoutManager = new LinearLayoutManager(_context, LinearLayoutManager.Horizontal, false);
            holder.Variations.SetLayoutManager(variationRecyclerViewLayoutManager);
            // HasFixedSize tells the nested list that its size does not change with its content,
            // letting it skip relayout when items change.
            holder.Variations.HasFixedSize = true;
            holder.Variations.SetAdapter(variationAdapter);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var layoutId = Resource.Layout.variationgroup_cell;
            var itemView = LayoutInflater.From(parent.Context).Inflate(layoutId, parent, false);
            return new VariationGroupsAdapterViewHolder(itemView, OnClick);           
        }
        public override int ItemCount
        {
            get { return _variationsGroups.Count; }
        }

        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }
    }
}
