/*
 * Shows a mixed list of favourites, drawing Outfit entries with the shared outfit card and every
 * other entry as a product card. The view type chosen from the entry at a position decides which
 * holder is made, and binding repeats the same type test, so each holder meets the kind of entry
 * it was built for.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Views;
using BribeVia.Repository;
using BribeVia.Service;

namespace BribeVia.Droid.Adapters
{
    // A user's favourites: outfit cards and product cards, each with its heart.
    public class FavoriteRecycleAdapter : RecyclerView.Adapter
    {
        const int OutfitCard = 0;
        const int ProductCard = 1;
        readonly FavoriteLoader _loader;

        public FavoriteRecycleAdapter(FavoriteLoader loader)
        {
            _loader = loader;
        }

        public override int ItemCount => _loader.ItemCards.Count;

        public override int GetItemViewType(int position)
        {
            // Any entry that is not an Outfit is treated as a product and later cast to
            // ProductItem.
            return _loader.ItemCards[position] is Outfit ? OutfitCard : ProductCard;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == OutfitCard)
                return OutfitRecycleAdapter.CreateHolder(parent, position => (Outfit)_loader.ItemCards[position]);

            var context = parent.Context;
            var view = LayoutInflater.From(context).Inflate(Resource.Layout.product_card, parent, false);
            var holder = new ProductItemViewHolder(view)
            {
                Image = view.FindViewById<ImageViewAsync>(Resource.Id.productImage),
                Title = view.FindViewById<TextView>(Resource.Id.productTitle),
                Favorite = view.FindViewById<ImageButton>(Resource.Id.favoriteButton)
            };
            // Reads the entry at the holder's current position when clicked, so a recycled holder
            // toggles the card it now shows.
            holder.Favorite.Click += (sender, e) => AndroidUtils.ToggleFavorite(context, _loader.ItemCards[holder.AdapterPosition], holder.Favorite);
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (_loader.ItemCards[position] is Outfit outfit)
            {
                OutfitRecycleAdapter.Bind((OutfitViewHolder)holder, outfit);
                return;
            }
            var product = (ProductItem)_loader.ItemCards[position];
            var productHolder = (ProductItemViewHolder)holder;
            productHolder.Title.Text = product.Title;
            // The heart is set from the profile on each bind, since a recycled holder keeps its
            // last state.
            productHolder.Favorite.Selected = AndroidUtils.IsFavorited(product);
            ImageService.Instance.LoadUrl(AndroidUtils.ImageOf(product)).Into(productHolder.Image);
        }
    }
}
