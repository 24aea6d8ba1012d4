/*
 * Shows the discover loader's cards as outfit cards, reusing OutfitRecycleAdapter's holder
 * creation and binding. Each card is converted to an Outfit with ToObject whenever a position is
 * bound or clicked.
 */
using Android.Support.V7.Widget;
using Android.Views;
using BribeVia.Repository;
using BribeVia.Service;

namespace BribeVia.Droid.Adapters
{
    // Discover cards, which are outfits, shown as outfit cards.
    public class DiscoverRecycleAdapter : RecyclerView.Adapter
    {
        readonly DiscoverLoader _loader;

        public DiscoverRecycleAdapter(DiscoverLoader loader)
        {
            _loader = loader;
            // Redraws every card when the profile changes, so each heart reflects the new
            // favourites.
            Constants.OsApi.UserProfileChanged += (sender, e) => NotifyDataSetChanged();
        }

        Outfit OutfitAt(int position) => _loader.ItemCards[position].ToObject<Outfit>();

        public override int ItemCount => _loader.ItemCards.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return OutfitRecycleAdapter.CreateHolder(parent, OutfitAt);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            OutfitRecycleAdapter.Bind((OutfitViewHolder)holder, OutfitAt(position));
        }
    }
}
