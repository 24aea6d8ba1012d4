/*
 * Lists the outfits of an OutfitLoader as cards, and holds the card building and binding that the
 * discover and favourites adapters also use. CreateHolder wires a card's clicks through a
 * position-to-outfit function given by the caller, and Bind fills the card's title, author, heart
 * and image from one outfit.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Views;
using BribeVia.Repository;
using BribeVia.Service;

namespace BribeVia.Droid.Adapters
{
    // Outfit cards: image, title, author and heart.
    public class OutfitRecycleAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Settable, so the adapter can be pointed at another loader; ItemCount and the lookups
        /// read it on each call.
        /// </summary>
        public OutfitLoader OutfitLoader { get; set; }

        public OutfitRecycleAdapter(OutfitLoader outfitLoader)
        {
            OutfitLoader = outfitLoader;
            // Cards drawn before the profile's favourites arrive are drawn again with their hearts.
            Constants.OsApi.UserProfileChanged += (sender, e) => NotifyDataSetChanged();
        }

        public override int ItemCount => OutfitLoader.Outfits.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return CreateHolder(parent, position => OutfitLoader.Outfits[position]);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            Bind((OutfitViewHolder)holder, OutfitLoader.Outfits[position]);
        }

        // Shared by every grid of outfits: the card opens the outfit, the author opens the author's profile.
        public static OutfitViewHolder CreateHolder(ViewGroup parent, Func<int, Outfit> outfitAt)
        {
            var context = parent.Context;
            var view = LayoutInflater.From(context).Inflate(Resource.Layout.outfit_card, parent, false);
            var holder = new OutfitViewHolder(view)
            {
                Image = view.FindViewById<ImageViewAsync>(Resource.Id.outfitImage),
                Title = view.FindViewById<TextView>(Resource.Id.outfitTitle),
                Author = view.FindViewById<TextView>(Resource.Id.outfitAuthor),
                Favorite = view.FindViewById<ImageButton>(Resource.Id.favoriteButton)
            };
            // Each handler resolves the outfit from holder.AdapterPosition at click time, not at
            // creation, so a recycled card opens the outfit it currently shows. The outfit or its
            // user travels to the next activity as a JSON extra.
            view.Click += (sender, e) => AndroidUtils.Open(context, typeof(OutfitActivity), "Outfit", outfitAt(holder.AdapterPosition));
            holder.Author.Click += (sender, e) => AndroidUtils.Open(context, typeof(ProfileActivity), "User", outfitAt(holder.AdapterPosition).User);
            holder.Favorite.Click += (sender, e) => AndroidUtils.ToggleFavorite(context, outfitAt(holder.AdapterPosition), holder.Favorite);
            return holder;
        }

        public static void Bind(OutfitViewHolder holder, Outfit outfit)
        {
            holder.Title.Text = outfit.Title;
            // A card whose outfit has no user shows no author.
            holder.Author.Text = outfit.User?.Username;
            holder.Favorite.Selected = AndroidUtils.IsFavorited(outfit);
            ImageService.Instance.LoadUrl(outfit.ImageUrl()).Into(holder.Image);
        }
    }
}
